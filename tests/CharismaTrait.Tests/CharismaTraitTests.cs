/*
 * Drives the mod's trait hooks against the stubbed game: calling GainTrait or RemoveTrait on a
 * TraitSet should add or remove the hediffs listed in the trait's CharismaTrait_L degree data.
 * Each test builds fresh pawns and reads their hediffs back as a comma-joined string of def names.
 * The tests also check that dead or destroyed bearers are cleaned up when another pawn gains the
 * trait, and that an error inside the check only reaches Log.Error.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CharismaTrait;
using RimWorld;
using Verse;
using Xunit;

public class CharismaTraitTests
{
    // Starts the mod as the game does: its static constructor applies the Harmony patches.
    static CharismaTraitTests() => RuntimeHelpers.RunClassConstructor(typeof(CharismaTraitPatch).TypeHandle);

    readonly CharismaTrait_L data = new CharismaTrait_L
    {
        hediffApplications = new[] { "A", "B" }
            .Select(name => new CharismaTrait_L.HediffApplication { hediffDef = new HediffDef { defName = name } }).ToList()
    };
    readonly Trait trait;

    /// <summary>
    /// Trait defaults to degree 0, and data's degree is also 0, so CurrentData finds data through
    /// DataAtDegree(0). xUnit builds a new instance for each test, so every test gets its own data
    /// and trait.
    /// </summary>
    public CharismaTraitTests() => trait = new Trait(new TraitDef { degreeDatas = { data } });

    TraitSet Gain(Pawn pawn, Trait gained = null)
    {
        var set = new TraitSet(pawn);
        set.GainTrait(gained ?? trait);
        return set;
    }

    /// <summary>
    /// Def names are joined in the order the hediffs were added, so "A,B" means A and B each appear
    /// once in that order, and an empty list gives "".
    /// </summary>
    static string Hediffs(Pawn pawn) => string.Join(",", pawn.health.hediffSet.hediffs.Select(h => h.def.defName));

    [Fact]
    public void GainGivesEachHediffOnce()
    {
        var pawn = new Pawn();
        Gain(pawn);
        data.CheckHediffGive(0);
        Assert.Equal("A,B", Hediffs(pawn));
    }

    [Fact]
    public void RemoveTakesHediffsOff()
    {
        Pawn pawn = new Pawn(), other = new Pawn();
        var set = Gain(pawn);
        Gain(other);
        set.RemoveTrait(trait);
        Assert.Equal("", Hediffs(pawn));
        Assert.Equal("A,B", Hediffs(other));

        // Only a later gain, here on an unrelated fresh pawn, is expected to strip the now-dead
        // bearer.
        other.Dead = true;
        Gain(new Pawn());
        Assert.Equal("", Hediffs(other));
    }

    [Fact]
    public void DeadOrDestroyedBearersLoseHediffsWhenNextPawnGains()
    {
        Pawn dead = new Pawn(), destroyed = new Pawn(), next = new Pawn();
        Gain(dead);
        Gain(destroyed);
        dead.Dead = true;
        destroyed.Destroyed = true;
        Gain(next);
        Assert.Equal("", Hediffs(dead));
        Assert.Equal("", Hediffs(destroyed));
        Assert.Equal("A,B", Hediffs(next));
    }

    [Fact]
    public void OtherTraitDataChangesNothing()
    {
        var other = new Trait(new TraitDef { degreeDatas = { new TraitDegreeData() } });
        var pawn = new Pawn();
        Gain(pawn);
        Gain(pawn, other).RemoveTrait(other);
        Assert.Equal("A,B", Hediffs(pawn));
    }

    [Fact]
    public void NothingGivenWhenBearerDeadOrNothingConfigured()
    {
        var dead = new Pawn { Dead = true };
        Gain(dead);
        Assert.Equal("", Hediffs(dead));

        data.hediffApplications.Clear();
        var pawn = new Pawn();
        Gain(pawn);
        Assert.Equal("", Hediffs(pawn));
    }

    [Fact]
    public void ErrorInCheckIsLoggedNotThrown()
    {
        // This entry has no hediffDef. The expected ArgumentNullException text is read from
        // stderr, where the stub's Log.Error writes. Gain must return normally for the assertion
        // to be reached.
        data.hediffApplications.Add(new CharismaTrait_L.HediffApplication());
        var error = new StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(error);
        try { Gain(new Pawn()); }
        finally { System.Console.SetError(stderr); }
        Assert.Contains("ArgumentNullException", error.ToString());
    }
}
