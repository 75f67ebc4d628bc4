using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one program-wide state, as the engine is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program as its start does: a new run, then input lines as in example/session.txt.
/// </summary>
static class Session
{
    public static void Play(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
    }

    public static void Start() => Program.Begin();

    // Enters "Game", where no match is listed, so this program hosts; then remote players join.
    public static void Host(int remotePlayers)
    {
        Start();
        Play("mouse 512 384", "down 0", "up 0", "frames 2");
        for (int i = 0; i < remotePlayers; i++) Play("connect");
    }

    public static void InGame()
    {
        Host(3);
        Play("cmd 1 CmdSetName alice", "frames 31");
    }

    public static GameObject Obj(string name) => Engine.Active().First(o => o.name == name);

    public static T Find<T>(string name) where T : Component => Obj(name).GetComponent<T>();

    public static PlayerData Player(int id) => Match.instance.m_Players[id];

    public static Pattern Spells => Camera.main.GetComponent<Pattern>();

    public static bool[][] Grid => Camera.main.GetComponent<PatternInput>().GetMarksArray();

    public static int Marked => Grid.Sum(row => row.Count(m => m));

    // Spell k becomes two corners of its square and an inner cell: a drawn spell then fills no
    // window but its own.
    public static void FixedSpells()
    {
        var pattern = Spells;
        for (int k = 0; k < pattern.spellCount; k++)
            pattern.spellList[k] = Enumerable.Range(0, 5).Select(i => Enumerable.Range(0, 5).Select(j => i == j && (i == 0 || i == 4) || i == 1 + k / 3 && j == 1 + k % 3).ToArray()).ToArray();
    }

    // Runs frames up to the local player's next cooldown tick, in which it casts.
    public static void UntilTick()
    {
        do Play("frames 1");
        while (Match.instance.m_LocalPlayer.getCooldown() < 4.95f);
    }

    public static string Output(params string[] lines)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Play(lines);
        }
        finally
        {
            Console.SetOut(before);
        }
        return output.ToString();
    }
}
