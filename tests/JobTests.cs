/*
 * Each test plays one job of the program end to end through the Session helpers. Start, Host or
 * InGame first resets the single shared engine state. Play then feeds input lines, and the asserts
 * read components, scenes and match state looked up by object name. The expected numbers come from
 * those fixed setups: the host is player 0, each connect adds a remote player, and InGame names
 * player 1 "alice" and runs 31 frames into the match.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>
/// One test a job of the program, each played through the start's scenes and input lines.
/// </summary>
public class JobTests
{
    [Fact]
    public void TitleScreenPlaysIntroHoversAndLoadsGame()
    {
        Start();
        // Host clicks this same point to enter Game. Hovering it sets ClickSection on the menu,
        // and moving to 100 100 clears it again.
        Play("mouse 512 384");
        var music = Find<AudioSource>("Music");
        Assert.True(music.isPlaying);
        Assert.Equal("intro", music.clip.name);
        Assert.True(Find<Animator>("Menu").GetBool("ClickSection"));
        Play("mouse 100 100");
        Assert.False(Find<Animator>("Menu").GetBool("ClickSection"));
        // Pressing button 0 while over that point is what loads the Game scene.
        Play("mouse 512 384", "down 0");
        Assert.Equal("Game", Engine.scene);
    }

    [Fact]
    public void MatchmakingHostsWhenNoMatchIsListed()
    {
        // Even with no remote players the program hosts, because no match is listed. Its own
        // player takes id 0 and is the same object stored in the player table.
        Host(0);
        var local = Match.instance.m_LocalPlayer;
        Assert.True(Match.instance.m_IsServer);
        Assert.True(local.isLocalPlayer);
        Assert.Equal(0, local.m_ID);
        Assert.Same(local, Player(0));
    }

    [Fact]
    public void LobbyCountsPlayersAndNamesTheLocalOne()
    {
        Host(1);
        // One connect makes two of four players. The host's name is taken from the OS user name.
        Assert.Equal("Hosted, waiting for players (2/4)", Find<Text>("LobbyText").text);
        Assert.Equal(Environment.UserName, Player(0).m_PlayerName);
        Play("disconnect 1");
        Assert.Equal("Hosted, waiting for players (1/4)", Find<Text>("LobbyText").text);
    }

    [Fact]
    public void GameStartsThirtyFramesAfterTheFourthPlayer()
    {
        Host(3);
        // Host(3) has already run its frames when the fourth player joined, so 29 more frames
        // still leave the lobby and the 30th switches to Game.
        Play("frames 29");
        Assert.Equal(Game.State.Lobby, Match.instance.GetComponent<Game>().M_State);
        Play("frames 1");
        Assert.Equal(Game.State.Game, Match.instance.GetComponent<Game>().M_State);
        Assert.Equal("game", Find<AudioSource>("Music").clip.name);
        Assert.True(Obj("HUD").activeInHierarchy);
        Assert.DoesNotContain(Engine.Active(), o => o.name == "Lobby");
        // Slot 0 belongs to the local player. Remote slots 1 to 3 use health-bar slots 0 to 2 and
        // keep their owner's id as localID.
        var slots = PlayerSpellCasterDrawer.instance.playerSlots;
        Assert.Same(Match.instance.m_LocalPlayer, slots[0].owner);
        for (int i = 1; i < 4; i++)
        {
            Assert.Equal(i - 1, slots[i].healthBarSlot);
            Assert.Equal(slots[i].owner.m_ID, slots[i].localID);
            Assert.False(slots[i].owner.isLocalPlayer);
        }
    }

    [Fact]
    public void DrawingMarksEveryCellOnTheWay()
    {
        Host(0);
        // Dragging from column 4 to column 9 of row 3 marks six cells. The second stroke crosses
        // the same cells and ends at a pixel point, yet the count stays 6, so a cell is never
        // counted twice.
        Play("cell 3 4", "down 0", "cell 3 9", "up 0");
        Assert.Equal(6, Marked);
        Play("cell 3 4", "down 0", "mouse 300 100", "up 0");
        Assert.Equal(6, Marked);
        // Grid is indexed row first, then column, so these are columns 4 to 9 of row 3.
        Assert.All(Enumerable.Range(4, 6), column => Assert.True(Grid[3][column]));
        var cells = Engine.Active().Select(o => o.GetComponent<BoxColliderDetect>()).Where(c => c != null).ToList();
        Assert.All(cells, c => Assert.Equal(c.isMarked(), c.GetComponent<MeshRenderer>().enabled));
        var marked = cells.First(c => c.isMarked());
        Assert.Contains(marked.GetComponent<Renderer>().material.mainTexture, marked.textures);
    }

    [Fact]
    public void SpellBookHoldsOneSpellPerCommandAndPrintsIt()
    {
        Host(0);
        var spells = Spells.spellList;
        // There is one spell for each ClientComandEnum value, and every spell has at least one
        // true cell in some row.
        Assert.Equal(Enum.GetNames(typeof(ClientComandEnum)).Length, spells.Length);
        Assert.All(spells, spell => Assert.Contains(spell, row => row.Contains(true)));
        var printed = Output("down 2");
        Assert.Contains("Spell #6", printed);
        // Each printed row is five booleans. With 35 such rows, the output holds five rows for
        // each of seven spells.
        Assert.Equal(7 * 5, Regex.Matches(printed, "^( (True|False)){5}$", RegexOptions.Multiline).Count);
    }

    [Fact]
    public void RightButtonRecognizesADrawnSpellAndClearsTheGrid()
    {
        Host(0);
        // FixedSpells gives every spell exactly three true cells, so one drawn spell marks 3
        // cells. Button 1 then names it and empties the grid.
        FixedSpells();
        Play("draw 2 10 10");
        Assert.Equal(3, Marked);
        Assert.Contains(ClientComandEnum.HealOpponent.ToString(), Output("down 1"));
        Assert.Equal(0, Marked);
    }

    [Fact]
    public void ARecognizedSpellIsCastAtARandomOpponentAtTheTick()
    {
        InGame();
        FixedSpells();
        // The first UntilTick lines up with a tick so the drawing is cast at the next one.
        UntilTick();
        Play("draw 5 0 0");
        UntilTick();
        Assert.Equal(100, Player(0).m_Health);
        // The host keeps 100, while the three opponents together lose 2: one random opponent took
        // the damage.
        Assert.Equal(3 * 100 - 2, Player(1).m_Health + Player(2).m_Health + Player(3).m_Health);
        Assert.True(PlayerSpellCasterDrawer.instance.myRepr.myAnimator.GetBool("Cast"));

        // Alone, the spells that need no opponent still go: heal +1, hurt self -2.
        Play("disconnect 1", "disconnect 2", "disconnect 3");
        UntilTick();
        // Spell 1 heals a random opponent and none remains, so only the other two count: 100 + 1 -
        // 2 = 99.
        Play("draw 0 0 0", "draw 1 0 10", "draw 3 10 0");
        UntilTick();
        Assert.Equal(99, Player(0).m_Health);
    }

    [Fact]
    public void SpellEffectFliesFromCasterToTarget()
    {
        InGame();
        // A raw command makes player 1 cast at player 2 without any drawing. The effect starts at
        // the caster's x and points mostly along +x.
        Play("cmd 1 CmdSend DoOpponentDamage 2");
        var slots = PlayerSpellCasterDrawer.instance.playerSlots;
        Assert.True(slots[1].myAnimator.GetBool("Cast"));
        Assert.True(slots[2].myAnimator.GetBool("UseSpell"));
        var effect = Find<ParticleSystem>("DirectDamageEffect(Clone)");
        Assert.True(effect.isPlaying);
        Assert.Equal(slots[1].transform.position.x, effect.transform.position.x);
        Assert.True(effect.transform.forward.x > 0.5f);
    }

    [Fact]
    public void HealthDisplaysShowBarsHudAndLabels()
    {
        InGame();
        // Player 1 hits player 2 and player 3 hits the host, so both drop to 98.
        Play("cmd 1 CmdSend DoOpponentDamage 2", "cmd 3 CmdSend DoOpponentDamage 0", "frames 1");
        Assert.Equal(0.98f, Find<Image>("Blood1").fillAmount, 3);
        Assert.Equal(0, Find<Image>("BonusBlood1").fillAmount);
        Assert.Equal("alice", Find<Text>("Name0").text);
        Assert.Equal("98", Find<Text>("Health").text);
        // The Health animator parameter is 100 divided by health, here 100/98.
        Assert.Equal(100f / 98, Find<Animator>("Health").GetFloat("Health"), 3);
        var cooldown = Find<Text>("Cooldown").text;
        Assert.Matches(@"^\d\.\d\d$", cooldown);
        // The cooldown is shown with two decimals, and the animator's Time is that value over 5.
        Assert.Equal(float.Parse(cooldown) / 5, Find<Animator>("Cooldown").GetFloat("Time"), 2);
        Assert.Equal("98", Find<Text>("GuiHealth").text);
        Assert.Contains("Health: 98", GUILayout.shown);
        Assert.Contains("1 - alice", GUILayout.shown);
        // After this toggle, the id-and-name labels are no longer drawn.
        Play("button Toggle show network IDs");
        Assert.DoesNotContain("1 - alice", GUILayout.shown);
    }

    [Fact]
    public void StrokeLeavesATrailThatFades()
    {
        Host(0);
        Play("mouse 300 300", "down 0", "mouse 340 300", "mouse 340 340");
        // Three held mouse positions give a four-vertex trail mesh.
        Assert.Equal(4, Find<MeshFilter>("Stroke(Clone)").mesh.vertices.Length);
        Play("up 0", "wait 2");
        Assert.DoesNotContain(Engine.Active(), o => o.name == "Stroke(Clone)");
    }

    [Fact]
    public void CameraMakesOneWorldUnitAPixel()
    {
        Start();
        Play("frames 1");
        // Half-height size with the camera at the screen centre makes the view span 0 to width by
        // 0 to height, so one world unit is one pixel.
        Assert.Equal(Screen.height / 2f, Camera.main.orthographicSize);
        Assert.Equal(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), Camera.main.transform.position);
    }

    [Fact]
    public void SplatBlackensAPixelEveryTenthOfASecond()
    {
        Host(0);
        var texture = (Texture2D)Find<Renderer>("Splat").material.GetTexture("_Control");
        // Counts black pixels in the 32x32 control texture, reading index i as column i % 32 and
        // row i / 32.
        int Black() => Enumerable.Range(0, 32 * 32).Count(i => texture.GetPixel(i % 32, i / 32).Equals(Color.black));
        int before = Black();
        Play("wait 1");
        // One second at one pixel per tenth gives about ten. The 8 to 11 range allows for frame
        // timing.
        Assert.InRange(Black() - before, 8, 11);
    }

    [Theory]
    [InlineData("quit")]
    [InlineData("pause")]
    public void LeavingEndsTheGameAndGoesBackToTheTitle(string line)
    {
        InGame();
        // The HUD is fetched before leaving because Obj searches only active objects and could not
        // find it once it is hidden.
        var hud = Obj("HUD");
        Play(line);
        Assert.Equal("Welcome", Engine.scene);
        Assert.Equal("intro", Find<AudioSource>("Music").clip.name);
        Assert.False(hud.activeSelf);
    }
}
