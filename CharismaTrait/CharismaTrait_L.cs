/*
 * Gives the pawn in bearer each hediff listed in hediffApplications, and records for each hediff
 * def which pawns received it. CheckHediffGive is the entry point for giving hediffs. It first
 * strips the hediffs from tracked pawns that are dead or destroyed, then adds any listed hediff
 * the bearer lacks. OnTraitRemoved takes the listed hediffs back off the bearer. Both calls do
 * nothing until bearer and hediffApplications are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace CharismaTrait
{
    /// <summary>
    /// Trait state shared by every bearer. Each configured hediff is given to the bearer at most once, and the
    /// pawns that received it are tracked per hediff.
    /// </summary>
    public class CharismaTrait_L : TraitDegreeData
    {
        // 存储受影响pawns的字典
        private readonly Dictionary<HediffDef, HashSet<Pawn>> affectedPawns = new Dictionary<HediffDef, HashSet<Pawn>>();
        
        // 添加持有特性的pawn引用
        public Pawn bearer;

        public List<HediffApplication> hediffApplications;

        public void CheckHediffGive(int baseCheckInterval) 
        {
            try
            {
                // A dead or destroyed bearer, or an empty list, stops the whole call, so cleanup
                // is skipped too.
                if (bearer == null || bearer.Dead || bearer.Destroyed || hediffApplications == null || !hediffApplications.Any())
                {
                    return;
                }

                // 清理死亡或销毁的pawns
                CleanupAffectedPawns();

                // 对持有者应用效果
                foreach (var app in hediffApplications)
                {
                    if (app.hediffDef != null && bearer.health != null && bearer.health.hediffSet != null)
                    {
                        ApplyToPawn(bearer, app);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged here instead of reaching the caller, including the
                // ArgumentNullException a null hediffDef raises in the dictionary lookup during
                // cleanup.
                Log.Error($"特性执行出错: {e}");
            }
        }

        private void ApplyToPawn(Pawn target, HediffApplication app)
        {
            // This check keeps at most one instance per def. If the hediff is removed elsewhere,
            // the next check adds it again.
            if (target.health.hediffSet.HasHediff(app.hediffDef, false)) return;
            
            Hediff hediff = HediffMaker.MakeHediff(app.hediffDef, target, null);
            target.health.AddHediff(hediff);
            
            // Re-adding an already tracked pawn changes nothing, because HashSet ignores
            // duplicates.
            GetAffectedPawnsSet(app.hediffDef).Add(target);
        }

        private void CleanupAffectedPawns()
        {
            if (hediffApplications == null || bearer == null) return;

            foreach (var app in hediffApplications)
            {
                var pawnsSet = GetAffectedPawnsSet(app.hediffDef);
                
                // Iterating over a copy lets the loop remove entries from the set without
                // invalidating its enumerator.
                foreach (var pawn in pawnsSet.ToList())
                {
                    if (pawn == null || pawn.Dead || pawn.Destroyed)
                    {
                        RemoveHediffFromPawn(pawn, app.hediffDef);
                        pawnsSet.Remove(pawn);
                    }
                }
            }
        }

        public void OnTraitRemoved()
        {
            if (hediffApplications == null || bearer == null) return;

            foreach (var app in hediffApplications)
            {
                RemoveHediffFromPawn(bearer, app.hediffDef);
                GetAffectedPawnsSet(app.hediffDef).Remove(bearer);
            }
        }

        private HashSet<Pawn> GetAffectedPawnsSet(HediffDef hediffDef)
        {
            // Missing entries get an empty set, so callers never receive null.
            if (!affectedPawns.TryGetValue(hediffDef, out var set))
            {
                set = new HashSet<Pawn>();
                affectedPawns[hediffDef] = set;
            }
            return set;
        }

        private void RemoveHediffFromPawn(Pawn pawn, HediffDef hediffDef)
        {
            if (pawn?.health?.hediffSet != null)
            {
                // Only the first hediff of this def is removed. If a pawn has two, one stays.
                var hediff = pawn.health.hediffSet.GetFirstHediffOfDef(hediffDef);
                if (hediff != null)
                {
                    pawn.health.RemoveHediff(hediff);
                }
            }
        }

        public class HediffApplication
        {
            public HediffDef hediffDef;
            public float mtbDays = 0.0f;
        }
    }
}
