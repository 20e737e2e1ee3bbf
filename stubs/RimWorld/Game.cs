// Stand-in for the game's own assembly: only the types and members the mod calls, each doing its plain work.
using System;
using System.Collections.Generic;
using Verse;

namespace Verse
{
    /// <summary>
    /// Imitates only the game types the mod and its tests touch, keeping hediffs and traits in
    /// plain lists.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute { }

    public class Def { public string defName; }

    public class HediffDef : Def { }

    public class Hediff { public HediffDef def; public Pawn pawn; }

    public class BodyPartRecord { }

    public static class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn, BodyPartRecord partRecord = null) => new Hediff { def = def, pawn = pawn };
    }

    public class HediffSet
    {
        public List<Hediff> hediffs = new List<Hediff>();
        /// <summary>
        /// mustBeVisible is ignored here, so hidden hediffs count too, unlike the game, which skips
        /// invisible ones when it is true.
        /// </summary>
        public bool HasHediff(HediffDef def, bool mustBeVisible = false) => GetFirstHediffOfDef(def) != null;
        public Hediff GetFirstHediffOfDef(HediffDef def, bool mustBeVisible = false) => hediffs.Find(h => h.def == def);
    }

    public class Pawn_HealthTracker
    {
        public HediffSet hediffSet = new HediffSet();
        public void AddHediff(Hediff hediff) => hediffSet.hediffs.Add(hediff);
        public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);
    }

    public class Thing { public bool Destroyed { get; set; } }

    public class Pawn : Thing
    {
        public bool Dead { get; set; }
        public Pawn_HealthTracker health = new Pawn_HealthTracker();
    }

    public static class Log
    {
        public static void Error(string text) => Console.Error.WriteLine(text);
    }
}

namespace RimWorld
{
    public class TraitDegreeData { public int degree; }

    public class TraitDef : Def
    {
        public List<TraitDegreeData> degreeDatas = new List<TraitDegreeData>();
        public TraitDegreeData DataAtDegree(int degree) => degreeDatas.Find(d => d.degree == degree);
    }

    public class Trait
    {
        public TraitDef def;
        public int degree;
        public Trait(TraitDef def, int degree = 0) { this.def = def; this.degree = degree; }
        public TraitDegreeData CurrentData => def.DataAtDegree(degree);
    }

    public class TraitSet
    {
        private Pawn pawn;
        public List<Trait> allTraits = new List<Trait>();
        public TraitSet(Pawn pawn) { this.pawn = pawn; }
        public void GainTrait(Trait trait) => allTraits.Add(trait);
        public void RemoveTrait(Trait trait) => allTraits.Remove(trait);
    }
}
