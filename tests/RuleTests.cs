/*
 * Checks the rules the jobs depend on. Reflection calls Pattern's non-public shape generators
 * directly on the live camera component. Other tests drive server commands, match listing,
 * connection errors, health bars, effect timing and trail geometry through the Session helpers.
 * Most expected values are traced from the Host(3) or InGame setups, where players 0 to 3 start at
 * 100 health.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Finds a non-public instance method of Pattern that takes one bool[][] and runs it on the
    /// camera's Pattern with a fresh all-false 5x5 grid. A match must exist first, so callers start
    /// with Host.
    /// </summary>
    static bool[][] Generate(string method)
    {
        var element = Enumerable.Range(0, 5).Select(_ => new bool[5]).ToArray();
        return (bool[][])typeof(Pattern).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(bool[][]) })
                                        .Invoke(Spells, new object[] { element });
    }

    /// <summary>
    /// Counts the true cells in a spell grid.
    /// </summary>
    static int Cells(bool[][] spell) => spell.Sum(row => row.Count(c => c));

    [Fact]
    public void SpellShapesStayInTheirSquareAndAreNeverEmpty()
    {
        Host(0);
        // Over 300 draws, the element generator always sets exactly spellComplexity cells. The
        // randomizer keeps between 1 and 25 cells, so a shape is never empty and never leaves its
        // 5x5 square.
        for (int i = 0; i < 300; i++)
        {
            Assert.Equal(Spells.spellComplexity, Cells(Generate("GenerateRandomElement")));
            Assert.InRange(Cells(Generate("RandomizeSpellElement")), 1, 25);
        }
    }

    [Fact]
    public void RecognitionNeedsTheWholeWindowExactly()
    {
        Host(0);
        FixedSpells();
        // Cells (10,10) and (14,14) bound a 5x5 window but form no spell, so nothing is
        // recognized.
        Play("cell 10 10", "down 0", "up 0", "cell 14 14", "down 0", "up 0");
        Assert.Empty(Spells.GetSpells());

        // Spell 2 plus an extra cell at (12,12) inside its window fails, so the window must match
        // exactly.
        Play("draw 2 10 10", "cell 12 12", "down 0", "up 0");
        Assert.Empty(Spells.GetSpells());

        // Two copies of spell 1 in separate windows are each recognized.
        Play("draw 1 2 2", "draw 1 15 15");
        Assert.Equal(new[] { ClientComandEnum.HealRandomOpponent, ClientComandEnum.HealRandomOpponent }, Spells.GetSpells());
    }

    [Fact]
    public void ServerAppliesEachKindOfSpellOncePerCooldown()
    {
        Host(3);
        float[] Health() => Enumerable.Range(0, 4).Select(id => Player(id).m_Health).ToArray();
        void Cast(string command) => Play("cmd 1 CmdSend " + command, "wait 5");
        Cast("HealMyself 0");
        Cast("HealOpponent 2");
        Cast("DoOpponentDamage 3");
        // Player 1 heals itself to 101, heals player 2 to 101 and hits player 3 to 98.
        Assert.Equal(new float[] { 100, 101, 101, 98 }, Health());
        Cast("TakeDamage 0");
        Cast("DoDamageAllOpponents 0");
        // Hurting itself takes player 1 to 99, and the all-opponents hit takes 1 from each other
        // player.
        Assert.Equal(new float[] { 99, 99, 100, 97 }, Health());

        // There is no player 9, so neither command changes anything.
        Play("cmd 1 CmdSend DoOpponentDamage 9", "cmd 1 CmdSend HealOpponent 9");
        Assert.Equal(new float[] { 99, 99, 100, 97 }, Health());

        Play("cmd 1 CmdSend HealMyself 0", "cmd 1 CmdSend HealMyself 0", "wait 5");
        // Two self-heals with no wait between them add only 1, because the second falls within the
        // cooldown.
        Assert.Equal(100, Player(1).m_Health);

        for (int i = 0; i < 20; i++)
        {
            Cast("DoRandomOpponentDamage 0");
            Cast("HealRandomOpponent 0");
        }
        Assert.Equal(100, Player(1).m_Health);
        // Player 1 stays at 100. Each round nets -1 on the opponents' total, so 20 rounds take 20
        // off 99 + 100 + 97.
        Assert.Equal(99 + 100 + 97 - 20, Health().Sum() - 100);

        // Ids stay those of the connections once a player has left.
        float others = Player(0).m_Health + Player(3).m_Health;
        Play("disconnect 2");
        Cast("DoDamageAllOpponents 0");
        for (int i = 0; i < 10; i++)
        {
            Cast("DoRandomOpponentDamage 0");
            Cast("HealRandomOpponent 0");
        }
        // The all-opponents hit costs players 0 and 3 one each. The 10 rounds then cost 10 more,
        // so no random cast landed on the departed id 2.
        Assert.Equal(others - 2 - 10, Player(0).m_Health + Player(3).m_Health);
    }

    [Fact]
    public void JoiningAListedMatchAndFailingToJoinAFullOne()
    {
        Start();
        // With a listed match of 2, clicking joins as a client instead of hosting.
        Play("listed 2", "mouse 512 384", "down 0", "up 0", "frames 1");
        Assert.False(Match.instance.m_IsServer);
        Assert.Equal("Joined, waiting for players (0/4)", Find<Text>("LobbyText").text);

        Start();
        // A listed match of 4 cannot be joined, and the program stays on the title scene.
        Play("listed 4", "mouse 512 384", "down 0", "up 0");
        Assert.Equal("Welcome", Engine.scene);
    }

    [Fact]
    public void AConnectionErrorDropsThePlayer()
    {
        Host(2);
        Play("error 2");
        // An error on connection 2 removes only that player.
        Assert.Equal(new[] { 0, 1 }, Match.instance.m_Players.Keys.OrderBy(id => id));
    }

    [Fact]
    public void HealthBarsFillAndDeathBelowZero()
    {
        InGame();
        var bars = new[] { Find<Image>("Blood0"), Find<Image>("BonusBlood0") };
        // Blood is health/100 and bonus is (health - 100)/100, each clamped to 0 to 1; for
        // example, 150 gives 1 and 0.5.
        foreach (var (health, blood, bonus) in new[] { (-5f, 0f, 0f), (50f, 0.5f, 0f), (150f, 1f, 0.5f), (250f, 1f, 1f) })
        {
            Player(1).m_Health = health;
            Play("frames 1");
            Assert.Equal(blood, bars[0].fillAmount, 3);
            Assert.Equal(bonus, bars[1].fillAmount, 3);
        }

        var slot = PlayerSpellCasterDrawer.instance.playerSlots[2].myAnimator;
        Player(2).m_Health = 0;
        Play("frames 1");
        // Zero health still counts as alive, and only below zero sets Dead.
        Assert.False(slot.GetBool("Dead"));
        Player(2).m_Health = -1;
        Play("frames 1");
        Assert.True(slot.GetBool("Dead"));
    }

    [Fact]
    public void EffectsEmitThenGoAndCastsWithinTwoSecondsAreDropped()
    {
        InGame();
        var slot1 = PlayerSpellCasterDrawer.instance.playerSlots[1].myAnimator;
        Play("cmd 1 CmdSend DoOpponentDamage 2");
        var effect = Find<ParticleSystem>("DirectDamageEffect(Clone)");
        Play("cmd 2 CmdSend DoOpponentDamage 1");
        // Player 2's reply comes straight after player 1's cast, within two seconds, so it is
        // dropped and player 1 never plays UseSpell.
        Assert.False(slot1.GetBool("UseSpell"));

        // Fired 1 frame ago; 1.75 s is 52.5 frames and 4.5 s is 135.
        Play("frames 50");
        Assert.True(effect.isPlaying);
        Play("frames 3");
        Assert.False(effect.isPlaying);
        Play("frames 80");
        // A destroyed Unity object converts to false, so this tests whether the effect still
        // exists.
        Assert.True(effect.gameObject);
        Play("frames 3");
        Assert.False(effect.gameObject);

        Play("cmd 3 CmdSend DoOpponentDamage 1");
        // Long after the last cast, player 3's cast at player 1 gets through.
        Assert.True(slot1.GetBool("UseSpell"));
    }

    [Fact]
    public void LocalDebugModeCastsWithoutTheNetwork()
    {
        Start();
        Play("mouse 512 384", "down 0", "up 0", "debug", "button StartLocalMatch", "button Spew Blood");
        Assert.True(Find<ParticleSystem>("DirectDamageEffect(Clone)").isPlaying);
    }

    [Fact]
    public void TrailPairsLieAcrossTheMotionAndStillnessAddsNone()
    {
        Host(0);
        Play("mouse 300 300", "down 0", "mouse 340 300");
        var mesh = Find<MeshFilter>("Stroke(Clone)").mesh;
        Play("frames 3");
        // Frames with the mouse still add no vertices.
        Assert.Equal(2, mesh.vertices.Length);
        Play("mouse 340 340");
        var pair = mesh.vertices.Skip(mesh.vertices.Length - 2).ToArray();
        // Moving straight up leaves the newest pair level in y, so each pair lies across the
        // direction of motion.
        Assert.Equal(pair[0].y, pair[1].y, 3);
    }
}
