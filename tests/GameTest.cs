using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a fresh scene as the example does (PlayerPrefs in memory unless a file is named)
/// and drives it as a player does: frames of game time, keys, drags and clicks.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected GameController game;

    protected GameTest()
    {
        AndroidJavaObject.Paid.Clear();
        AndroidJavaObject.Owned.Clear();
        PlayGamesPlatform.SignInFails = false;
        Console.SetOut(output);
    }

    public void Dispose() { Console.SetOut(console); }

    /// <summary>What the stand-ins printed since the last call.</summary>
    protected string Printed()
    {
        string s = output.ToString();
        output.GetStringBuilder().Clear();
        return s;
    }

    protected void Start(string prefsPath = null)
    {
        Program.Build(prefsPath);
        Engine.Run(2);
        game = GameController.Instance;
    }

    protected void Play()
    {
        Start();
        Act("OnPlayClick");
    }

    protected static void Act(string line)
    {
        Program.Act(line);
        Engine.Run(2);
    }

    /// <summary>The key goes down for one frame; the slide it starts has not ended.</summary>
    protected static void Key(KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
    }

    /// <summary>Rows from the top, cells "." (empty) or a stage, apart by spaces.</summary>
    protected static void SetBoard(params string[] rows)
    {
        for (int y = 0; y < 4; y++)
        {
            string[] cells = (y < rows.Length ? rows[y] : ". . . .").Split(' ');
            for (int x = 0; x < 4; x++)
                Map.Instance.cells[y, x].SetVal(cells[x] == "." ? -1 : int.Parse(cells[x]));
        }
    }

    protected static string Row(int y)
    {
        return string.Join(" ", Enumerable.Range(0, 4).Select(x => Map.Instance.cells[y, x].val).Select(v => v < 0 ? "." : v.ToString()));
    }

    protected static int TileCount()
    {
        return Map.Instance.cells.Cast<Tile>().Count(t => t.val >= 0);
    }

    /// <summary>A value of the player's progress as last saved.</summary>
    protected static int Saved(string key)
    {
        return SimpleJSON.JSON.Parse(PlayerPrefs.GetString(GameConfig.PREF_USER))[key].AsInt;
    }

    protected static string Sprite(GameObject o) { return o.GetComponent<tk2dSprite>().CurrentSprite.name; }

    /// <summary>The round ends as when no move is left, and its result opens.</summary>
    protected static void EndRound()
    {
        Map.Instance.state = MAP_STATE.FAIL;
        Engine.Run(2);
    }
}
