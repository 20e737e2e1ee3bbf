// Does the game's part: loads the mod, makes the defs it would read, and gives and removes the trait.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using CharismaTrait;
using RimWorld;
using Verse;

// Running the startup static constructors is what applies the Harmony patches, so this has to come
// before any trait is gained or removed.
foreach (var type in typeof(CharismaTrait_L).Assembly.GetTypes().Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
    RuntimeHelpers.RunClassConstructor(type.TypeHandle);

var data = new CharismaTrait_L
{
    hediffApplications = args.Select(name => new CharismaTrait_L.HediffApplication { hediffDef = new HediffDef { defName = name } }).ToList()
};
// Both pawns get this one Trait and so share one CharismaTrait_L, which is why the patches set
// bearer on each call.
var trait = new Trait(new TraitDef { degreeDatas = { data } });
var pawns = new[] { new Pawn(), new Pawn() };
var traitSets = pawns.Select(pawn => new TraitSet(pawn)).ToArray();

foreach (var traitSet in traitSets) traitSet.GainTrait(trait);
Print();
// Only the first pawn loses the trait; the second keeps it.
traitSets[0].RemoveTrait(trait);
Print();

void Print()
{
    for (int i = 0; i < pawns.Length; i++)
        Console.WriteLine($"pawn{i + 1}: {string.Join(", ", pawns[i].health.hediffSet.hediffs.Select(h => h.def.defName))}");
}
