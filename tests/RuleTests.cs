/*
 * Checks sliding and merging on the 4 by 4 board, and the option defaults. Vertical moves reuse
 * the row strings: the board is transposed before the key and again after it.
 */
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// A merged tile does not merge again in the same move: four 1s give two 2s, and a new 2 stays
    /// beside the old one.
    /// </summary>
    [Theory]
    [InlineData("1 1 1 1", "2 2 . .")]
    [InlineData("1 1 2 .", "2 2 . .")]
    public void ATileMergesOnceAMove(string row, string merged)
    {
        Play();
        SetBoard(row);
        Key(KeyCode.LeftArrow);
        Assert.Equal(merged, Row(0));
    }

    [Theory]
    [InlineData(KeyCode.LeftArrow, 1, "1 1 1 .", "2 1 . .")]
    [InlineData(KeyCode.RightArrow, 1, ". 1 1 1", ". . 1 2")]
    [InlineData(KeyCode.UpArrow, 0, "1 1 1 .", "2 1 . .")]
    [InlineData(KeyCode.DownArrow, 0, ". 1 1 1", ". . 1 2")]
    public void EachDirectionMergesFromItsLeadingEdge(KeyCode key, int row, string line, string moved)
    {
        Play();
        SetBoard(". . . .", line);
        if (row == 0)
            Transpose();
        Key(key);
        if (row == 0)
            Transpose();
        Assert.Equal(moved, Row(1));
    }

    static void Transpose()
    {
        // Values are copied out first, so that writing [r, c] from [c, r] overwrites nothing still
        // unread; i = 6 sets vals[1, 2] from cells[2, 1].
        Tile[,] cells = Map.Instance.cells;
        int[,] vals = new int[4, 4];
        for (int i = 0; i < 16; i++)
            vals[i / 4, i % 4] = cells[i % 4, i / 4].val;
        for (int i = 0; i < 16; i++)
            cells[i / 4, i % 4].SetVal(vals[i / 4, i % 4]);
    }

    [Theory]
    [InlineData(". 2 3 4", "4 6 7 8", KeyCode.LeftArrow, MAP_STATE.WAIT)]
    [InlineData(". 2 3 4", "4 6 7 8", KeyCode.UpArrow, MAP_STATE.WAIT)]
    [InlineData("11 11 3 4", "5 6 7 8", KeyCode.LeftArrow, MAP_STATE.SUCCESS)]
    public void AFullBoardWithAPairGoesOnAndStageTwelveWinsFirst(string top, string bottom, KeyCode key, MAP_STATE state)
    {
        Play();
        // The two 4s stacked in column 0 of rows 2 and 3 keep the filled board playable, while 11
        // 11 merging into 12 wins.
        SetBoard(top, "3 4 5 6", "4 5 6 7", bottom);
        if (key == KeyCode.UpArrow)
            Transpose();
        Key(key);
        Engine.Run(2);
        Assert.Equal(0, Map.Instance.cells.Length - TileCount());
        Assert.Equal(state, Map.Instance.state);
    }

    [Fact]
    public void OptionsStartFromTheirDefaults()
    {
        Start();
        Assert.Equal(1, RuntimeUtil.Instance.Get(RuntimeUtil.OPT_SOUND));
        Assert.Equal(0, RuntimeUtil.Instance.Get(RuntimeUtil.OPT_VIBRATION));
        Assert.Equal(0, RuntimeUtil.Instance.Get(RuntimeUtil.OPT_LANG));
        Assert.Contains("[music] bg0 on", Printed());
    }
}
