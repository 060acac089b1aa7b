/*
 * Checks Level's folding rules and PlayerData's progress rules inside a started game, and sweeps
 * every level file to check it can be solved. Each test names a private static body. Said hands
 * that name to a fresh game domain, where Run starts the host, invokes the body by reflection and
 * stops the host. The test then compares only the lines the body printed through Say. Start builds
 * a level from text rows, and Board and Cells print the grid and a block's cells, so expected
 * values read as small pictures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules play rests on, through Level, ColoredBlock and PlayerData in a started game (Level.Init
// and the folds queue draw actions on GameDrawManager), and every level file.
public class LevelRulesTests
{
    // Runs the named static method of this class in a started game; gives back the lines it said.
    static string[] Said(string body)
    {
        // The body's name travels as the domain's script data, which Run reads back. Exceptions
        // and errors in the log fail the test here, before any line comparison.
        var log = GameRun.Play(Run, null, body);
        Assert.DoesNotContain("[Exception]", log);
        Assert.DoesNotContain("[Error]", log);
        // Only lines starting with "= " count, with the prefix and any trailing carriage return
        // stripped, so other logging never shifts the expected arrays.
        return log.Split('\n').Where(s => s.StartsWith("= ")).Select(s => s.Substring(2).TrimEnd('\r')).ToArray();
    }

    static void Run()
    {
        Host.Program.Start();
        // The bodies are private, static and parameterless, hence NonPublic | Static and no
        // arguments. A misspelt name makes GetMethod return null, and the failed Invoke then shows
        // in the log as an exception.
        typeof(LevelRulesTests).GetMethod((string)AppDomain.CurrentDomain.GetData("script"), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Host.Program.Stop();
    }

    static void Say(params object[] parts) { Console.WriteLine("= " + string.Join(" ", parts)); }

    // A level from rows, top row first: '.' empty, '#' hole, 'A'.. a starting cell of block 0..
    static Level Start(params string[] rows)
    {
        // Width is taken from the first row, so every row must be that long.
        int w = rows[0].Length, h = rows.Length;
        var c = ScriptableObject.CreateInstance<LevelConfig>();
        c.levelMapping = new Vector2(w, h);
        c.AllGridInfo = new int[w * h];
        for (int i = 0; i < w * h; i++)
        {
            // Cell i sits at x = i % w, y = i / w, with y counting up from the bottom, so its text
            // row is h - 1 - y. In Start("#.#.", "ABB.", "....") cell 4 is x 0, y 1, read from the
            // middle row as 'A'.
            char ch = rows[h - 1 - i / w][i % w];
            // Holes become -2, empty cells 0, and letters 16 plus their offset, so 'A' is block 0
            // and 'B' block 1. The expected boards show empty cells read back from LevelGridInfo
            // as -1, the value Board and Fill look for.
            c.AllGridInfo[i] = ch == '#' ? -2 : ch == '.' ? 0 : 16 + ch - 'A';
        }
        var l = new Level();
        l.StartLevel(c);
        return l;
    }

    // The board, top row first: starting cells as letters, folded cells as their block's digit.
    static string Board(Level l)
    {
        // LevelGridInfo is indexed by column, then row, so Board walks y from the top down and
        // takes each row's value from every column.
        var g = l.getData().LevelGridInfo;
        return string.Join("/", Enumerable.Range(0, g[0].Length).Reverse().Select(y => new string(g.Select(col =>
            col[y] >= 16 ? (char)('A' + col[y] - 16) : col[y] == -2 ? '#' : col[y] == -1 ? '.' : (char)('0' + col[y])).ToArray())));
    }

    /// <summary>
    /// Sorting the "x,y" strings keeps the output independent of the block's internal order while
    /// coordinates stay single-digit.
    /// </summary>
    static string Cells(ColoredBlock b) { return string.Join(" ", b.childBlockPositions.Select(p => p.x + "," + p.y).OrderBy(s => s)); }

    /// <summary>
    /// Block 0 is an L on (2,3), (2,2) and (3,2). A fold mirrors it across that side of its
    /// bounding box, so Up adds (2,4), (2,5) and (3,5).
    /// </summary>
    static readonly string[] L = { ".......", ".......", ".......", "..A....", "..AA...", ".......", "......." };

    static void FoldEachWay()
    {
        foreach (var d in new[] { CopyDirection.Up, CopyDirection.Down, CopyDirection.Left, CopyDirection.Right })
        {
            // Each direction gets a fresh level, so every fold starts from the same board at
            // action index 0.
            var l = Start(L);
            var a = l.GetColoredBlockByIndex(0);
            l.CopyBlocks(d, a);
            Say(d, Board(l), Cells(a), l.CurrentActionIndex);
        }
    }

    [Fact]
    public void FoldMirrorsTheBlockAcrossItsEdgeInEachDirection()
    {
        Assert.Equal(new[] {
            "Up ......./..00.../..0..../..A..../..AA.../......./....... 2,2 2,3 2,4 2,5 3,2 3,5 1",
            "Down ......./......./......./..A..../..AA.../..00.../..0.... 2,0 2,1 2,2 2,3 3,1 3,2 1",
            "Left ......./......./......./.0A..../00AA.../......./....... 0,2 1,2 1,3 2,2 2,3 3,2 1",
            "Right ......./......./......./..A..0./..AA00./......./....... 2,2 2,3 3,2 4,2 5,2 5,3 1",
        }, Said(nameof(FoldEachWay)));
    }

    static void BlockedFolds()
    {
        // Block 0 is the single cell (0,1) and block 1 covers (1,1) and (2,1) on a 4-by-3 board
        // with holes at (0,2) and (2,2).
        var l = Start("#.#.", "ABB.", "....");
        ColoredBlock a = l.GetColoredBlockByIndex(0), b = l.GetColoredBlockByIndex(1);
        // off the board; onto a hole; onto another block; partly off the board; partly onto a hole
        foreach (var f in new[] { Tuple.Create(a, CopyDirection.Left), Tuple.Create(a, CopyDirection.Up), Tuple.Create(a, CopyDirection.Right),
            Tuple.Create(b, CopyDirection.Right), Tuple.Create(b, CopyDirection.Up) })
        {
            // Every one of these folds must be refused, so the one level is reused and each line
            // still shows the starting board, index 0 and nothing to undo.
            l.CopyBlocks(f.Item2, f.Item1);
            Say(Board(l), Cells(a), "|", Cells(b), l.CurrentActionIndex, l.CanBackStep());
        }
    }

    [Fact]
    public void BlockedFoldChangesNothing()
    {
        Assert.Equal(Enumerable.Repeat("#.#./ABB./.... 0,1 | 1,1 2,1 0 False", 5), Said(nameof(BlockedFolds)));
    }

    /// <summary>
    /// NoMoveBlockList of the latest action lists the blocks that this fold left with no legal
    /// move.
    /// </summary>
    static string Stuck(Level l) { return string.Join(",", l.GetLatestCopyAction().NoMoveBlockList); }

    static void NoMoveAndFull()
    {
        var l = Start("AB#", "...");
        ColoredBlock a = l.GetColoredBlockByIndex(0), b = l.GetColoredBlockByIndex(1);
        Say(l.IsNoMove(), l.IsFull(), a.IsCopyable, b.IsCopyable);
        l.CopyBlocks(CopyDirection.Down, a);
        // After A folds down, B can still move, so only 0 is listed.
        Say(Stuck(l), a.IsCopyable, b.IsCopyable, l.IsNoMove(), l.IsFull());
        l.CopyBlocks(CopyDirection.Down, b);
        // Only 1 is listed, though A is stuck too. IsNoMove turns true while IsFull stays false
        // because (2,0) is still empty.
        Say(Stuck(l), a.IsCopyable, b.IsCopyable, l.IsNoMove(), l.IsFull());
        var f = Start("A.#");
        Say(f.IsFull());
        f.CopyBlocks(CopyDirection.Right, f.GetColoredBlockByIndex(0));
        // The fold filled the one empty cell, and IsFull reports true although a hole remains.
        Say(f.IsFull());
    }

    [Fact]
    public void NoMoveMarksOnlyNewlyStuckBlocksAndFullIgnoresHoles()
    {
        Assert.Equal(new[] { "False False True True", "0 False True False False", "1 False False True False", "False", "True" },
            Said(nameof(NoMoveAndFull)));
    }

    static void Undo()
    {
        var l = Start("AB#", "...");
        ColoredBlock a = l.GetColoredBlockByIndex(0), b = l.GetColoredBlockByIndex(1);
        Action say = () => Say(Board(l), Cells(a), "|", Cells(b), a.IsCopyable, b.IsCopyable, l.CanBackStep());
        l.CopyBlocks(CopyDirection.Down, a); say();
        l.BackOneStep(); say();
        l.CopyBlocks(CopyDirection.Down, b); say();
        l.CopyBlocks(CopyDirection.Down, a); say();
        l.BackOneStep(); say();
        // The third undo has nothing left to take back, so the board, copyability and CanBackStep
        // must stay as they were.
        l.BackOneStep(); say();
        l.BackOneStep(); say();
    }

    [Fact]
    public void UndoRestoresTheBoardAndCopyabilityOfTheLatestFold()
    {
        Assert.Equal(new[] {
            "AB#/0.. 0,0 0,1 | 1,1 False True True",
            "AB#/... 0,1 | 1,1 True True False",
            "AB#/.1. 0,1 | 1,0 1,1 True False True",
            "AB#/01. 0,0 0,1 | 1,0 1,1 False False True",
            "AB#/.1. 0,1 | 1,0 1,1 True False True",
            "AB#/... 0,1 | 1,1 True True False",
            "AB#/... 0,1 | 1,1 True True False",
        }, Said(nameof(Undo)));
    }

    // The star bands themselves are RulesTests.StarsFollowTheLevelsTargetTime.
    static void PassLevels()
    {
        var p = MonoSingleton<PlayerData>.Instance;
        foreach (var run in new[] { Tuple.Create(20, 60f), Tuple.Create(20, 70f), Tuple.Create(20, 30f), Tuple.Create(30, 200f) })
        {
            p.PassLevel(run.Item1, run.Item2);
            var d = p.GetLevelData(run.Item1);
            // Level 20 at 60 and then a slower 70 keeps 60 and 2 stars. A faster 30 gives 3 stars,
            // and the total rises by one to 3. Level 30 at 200 adds 1 star, for 4.
            Say(run.Item1, d.passTime, d.stars, p.GetPlayerGetStarNum());
        }
    }

    [Fact]
    public void PassLevelKeepsOnlyAFasterTimeAndAdjustsTheStarTotal()
    {
        Assert.Equal(new[] { "20 60 2 2", "20 60 2 2", "20 30 3 3", "30 200 1 4" }, Said(nameof(PassLevels)));
    }

    static void LastAndLockedLevels()
    {
        var p = MonoSingleton<PlayerData>.Instance;
        // Each save now prints a "= saved" line with the entered level, so saves show up among the
        // expected lines.
        p.SaveDataMsg = () => Console.WriteLine("= saved " + PlayerPrefs.GetInt("_currentEnterLv"));
        Say(p.CurrentEnterLv, p.CurrentUnlockLevel);
        // Level 2 is beyond CurrentUnlockLevel 1, and the expected lines show neither a save nor a
        // change.
        p.ManualLevel(2);
        Say(p.CurrentEnterLv, p.CurrentUnlockLevel);
        p.CurrentUnlockLevel = PlayerData.MAX_LEVEL_NUM;
        p.ManualLevel(PlayerData.MAX_LEVEL_NUM);
        // From the last level, NextLevel must keep CurrentEnterLv at MAX_LEVEL_NUM. Only one save
        // appears in the expected lines, with 237 as that constant.
        p.NextLevel();
        Say(p.CurrentEnterLv, p.CurrentUnlockLevel);
    }

    [Fact]
    public void NextLevelStopsAtTheLastAndManualLevelRefusesALockedOne()
    {
        Assert.Equal(new[] { "1 1", "1 1", "saved 237", "237 237" }, Said(nameof(LastAndLockedLevels)));
    }

    // Fills the cells of solution colour k by folding block k onto cells of that colour only, undoing dead ends.
    static bool Fill(Level l, int[] sol, int w, int k)
    {
        var g = l.getData().LevelGridInfo;
        // Colour k is done once none of its solution cells is still empty (-1). sol is row-major
        // (i = y * w + x), while the grid is read as [x][y].
        if (!Enumerable.Range(0, sol.Length).Any(i => sol[i] == k && g[i % w][i / w] == -1)) return true;
        var b = l.GetColoredBlockByIndex(k);
        // Directions 1 to 4 are cast to CopyDirection. A null block ends the search with false.
        for (int d = 1; b != null && d <= 4; d++)
        {
            int n = l.CurrentActionIndex;
            l.CopyBlocks((CopyDirection)d, b);
            // An unchanged action index means the fold was refused, so there is nothing to undo.
            if (l.CurrentActionIndex == n) continue;
            // A fold is kept only if all its new cells have colour k and the rest of k can then be
            // filled recursively. Otherwise it is undone and the next direction is tried, a
            // depth-first search.
            if (l.GetLatestCopyAction().AddChildBlockList.All(p => sol[p.y * w + p.x] == k) && Fill(l, sol, w, k)) return true;
            l.BackOneStep();
        }
        return false;
    }

    static void EveryLevel()
    {
        var bad = new List<string>();
        for (int n = 1; n <= PlayerData.MAX_LEVEL_NUM; n++)
        {
            // Each level has its own try, so an exception is recorded against that level and the
            // sweep goes on.
            try
            {
                var c = Resources.Load<LevelConfig>("Levels/" + n);
                int w = c == null ? 0 : (int)c.levelMapping.x, h = c == null ? 0 : (int)c.levelMapping.y;
                if (c == null) bad.Add(n + " missing");
                else if (c.AllGridInfo == null || c.AllGridInfo.Length != w * h || w < 1) bad.Add(n + " has " + c.AllGridInfo?.Length + " cells for " + w + "x" + h);
                else
                {
                    var l = new Level();
                    l.StartLevel(c);
                    // Values below 16, other than holes, are the cells' solution colours. They are
                    // solved in turn on one level, so earlier folds stay while later colours
                    // search, and IsFull then confirms nothing is left empty.
                    var stuck = c.AllGridInfo.Where(v => v < 16 && v != -2).Distinct().Where(k => !Fill(l, c.AllGridInfo, w, k)).ToList();
                    if (stuck.Count > 0 || !l.IsFull()) bad.Add(n + " does not fill: block(s) " + string.Join(",", stuck) + " cannot reach their solution cells");
                }
            }
            catch (Exception e) { bad.Add(n + " " + e.GetType().Name + " " + e.Message); }
        }
        // With nothing bad this prints "bad: " with a trailing space, since Say joins "bad:" and
        // the empty string with a space.
        Say("bad:", string.Join("; ", bad));
    }

    [Fact]
    public void EveryLevelLoadsAndFillsByItsSolutionColours()
    {
        var said = Said(nameof(EveryLevel));
        // Passing the lines as the message lists every failing level when the sweep finds any.
        Assert.True(said.SequenceEqual(new[] { "bad: " }), string.Join("\n", said));
    }
}
