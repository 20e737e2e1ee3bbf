/*
 * Postfixes on TraitSet's GainTrait and RemoveTrait pass the owning pawn to the trait's
 * CharismaTrait_L data, then call its gain check or removal handler; the static constructor
 * applies them at startup.
 */
using HarmonyLib;
using CharismaTrait;
using Verse;
using RimWorld;

[HarmonyPatch]
[StaticConstructorOnStartup]
public static class CharismaTraitPatch
{
    static CharismaTraitPatch()
    {
        var harmony = new Harmony("Charisma.Trait.Patch");
        harmony.PatchAll();
    }

    [HarmonyPatch(typeof(TraitSet), "GainTrait")]
    [HarmonyPostfix]
    public static void GainTrait_Post(Trait trait, Pawn ___pawn)
    {

        // The three underscores make Harmony inject TraitSet's pawn field.
        if (___pawn == null) return;
        CharismaTrait_L data = trait.CurrentData as CharismaTrait_L;
        if (data == null) return;

        // Bearer is set before the check so that it runs against this pawn.
        data.bearer = ___pawn;
        data.CheckHediffGive(0);
    }

    [HarmonyPatch(typeof(TraitSet), "RemoveTrait")]
    [HarmonyPostfix]
    public static void RemoveTrait_Post(Trait trait, Pawn ___pawn)
    {
        if (___pawn == null) return;
        CharismaTrait_L data = trait.CurrentData as CharismaTrait_L;
        if (data == null) return;

        // The data is shared by every bearer, so point bearer at the pawn losing the trait first.
        data.bearer = ___pawn;
        data.OnTraitRemoved();
        // Clearing it leaves no stale pawn on the data.
        data.bearer = null;
    }
}
