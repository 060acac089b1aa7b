/*
 * Drives the game host with typed scripts of taps, swipes, waits and dumps, then asserts on the
 * captured log, the object dumps and PlayerPrefs. The nested Board reads a shipped level file and
 * models the fold rule, so tests can work out real moves: Solve finds a winning sequence and Stuck
 * finds one that ends with no fold left. Do captures what each script printed, and SwipeAt turns a
 * (colour, direction) move into a drag from where that block appears in a dump. Most tests follow
 * one pattern: a static scenario starts the host, plays, prints tagged lines such as FOLD, UNDO or
 * PREF, and stops the host. The matching [Fact] then runs that scenario through GameRun.Play and
 * checks those lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Play through the host as a player does it: typed taps and swipes on the shipped
// levels, asserting on what the log and dumps show and on PlayerPrefs.
public class PlayTests
{
    /// <summary>
    /// Script that waits, taps the menu's enter button and waits again; many scenarios prepend it
    /// to reach the board.
    /// </summary>
    const string Enter = "wait 1\nclick /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/EnterGameBtn\nwait 1\n";
    const string Game = "/UIRoot/MiddleCanvas/GameUI/FadeObj/";
    const string List = "/UIRoot/MiddleCanvas/LevelsUI/FadeObj/";
    /// <summary>
    /// Parent of the level list's ItemN entries, where N is the level number minus one.
    /// </summary>
    const string Items = List + "MiddleObj/ScrollView/Viewport/Content/";

    // A level file and the folding rule (Level.CopyBlocks) over it, to find the swipes a player would make.
    class Board
    {
        /// <summary>
        /// Filled by the JSON reader: 16+k marks a starting cell of block k and -2 a hole; any
        /// other value is the colour that cell must end with, which Solve checks.
        /// </summary>
        public int[] AllGridInfo;
        public Dictionary<string, float> levelMapping;
        public int W, H;
        public int[] Cells;   // -2 hole, -1 empty, k block k

        /// <summary>
        /// Load must run before the board is used, since W, H and Cells are derived here and not
        /// read from the file.
        /// </summary>
        public static Board Load(int n)
        {
            var b = JsonConvert.DeserializeObject<Board>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/Levels/" + n + ".json")));
            b.W = (int)b.levelMapping["x"];
            b.H = (int)b.levelMapping["y"];
            // For example 18 becomes block 2, -2 stays a hole, and 5 becomes -1: an empty cell
            // whose solution colour is 5.
            b.Cells = b.AllGridInfo.Select(v => v >= 16 ? v - 16 : v == -2 ? -2 : -1).ToArray();
            return b;
        }

        /// <summary>
        /// Counted from the file rather than Cells, so folds never change it.
        /// </summary>
        public int Holes { get { return AllGridInfo.Count(v => v == -2); } }
        public bool Full { get { return !Cells.Contains(-1); } }
        public IEnumerable<int> Blocks { get { return Cells.Where(c => c >= 0).Distinct().OrderBy(c => c); } }

        // The cells block k's copy lands on (dir 1 up, 2 down, 3 left, 4 right), or null when blocked.
        public List<int> Fold(int k, int dir)
        {
            // Cells are indexed row-major, i = y*W + x.
            var own = Enumerable.Range(0, Cells.Length).Where(i => Cells[i] == k).ToList();
            // The bounding box covers every current cell of colour k, earlier copies included, so
            // each fold mirrors the whole grown block.
            int maxX = own.Max(i => i % W), minX = own.Min(i => i % W), maxY = own.Max(i => i / W), minY = own.Min(i => i / W);
            var to = new List<int>();
            foreach (var i in own)
            {
                int x = i % W, y = i / W;
                // The copy is mirrored across one edge of the box. Going up with maxY = 2, row 2
                // lands on 3 and row 0 on 5; going left with minX = 1, column 2 lands on -1, so
                // the fold is refused.
                if (dir == 1) y = 2 * maxY + 1 - y; else if (dir == 2) y = 2 * minY - 1 - y;
                else if (dir == 3) x = 2 * minX - 1 - x; else x = 2 * maxX + 1 - x;
                // One target off the board or on a non-empty cell rejects the whole fold.
                if (x < 0 || y < 0 || x >= W || y >= H || Cells[y * W + x] != -1) return null;
                to.Add(y * W + x);
            }
            return to;
        }

        // Folds (block, dir) that fill the board, each copy landing on cells of its own solution colour.
        HashSet<string> dead = new HashSet<string>();

        /// <summary>
        /// Depth-first search that returns moves in play order, an empty list when the board is
        /// already full, or null when it cannot be solved. Cells is back in its starting state when
        /// Solve returns.
        /// </summary>
        public List<int[]> Solve()
        {
            if (Full) return new List<int[]>();
            var key = string.Join(",", Cells);
            if (dead.Contains(key)) return null;
            foreach (var k in Blocks.ToList())
                for (int dir = 1; dir <= 4; dir++)
                {
                    var to = Fold(k, dir);
                    // Only folds whose every landing cell has colour k in the level file are
                    // tried, which prunes copies a solution could never keep.
                    if (to == null || to.Any(i => AllGridInfo[i] != k)) continue;
                    foreach (var i in to) Cells[i] = k;
                    var rest = Solve();
                    // Undone before looking at the result, so a successful return also leaves
                    // Cells as it was.
                    foreach (var i in to) Cells[i] = -1;
                    // Each level prepends its own move, so the list reads from the first swipe to
                    // the last.
                    if (rest != null) { rest.Insert(0, new[] { k, dir }); return rest; }
                }
            dead.Add(key);
            return null;
        }

        // Folds that leave the board not full with no fold left, within depth moves.
        public List<int[]> Stuck(int depth)
        {
            // Unlike Solve, any legal fold is allowed here, whatever colour the target cells need.
            var moves = Blocks.SelectMany(k => Enumerable.Range(1, 4).Select(d => new[] { k, d })).Where(m => Fold(m[0], m[1]) != null).ToList();
            // With no move left, an empty list means stuck now; a full board counts as won, so
            // null is returned.
            if (moves.Count == 0) return Full ? null : new List<int[]>();
            // Five levels of depth can still find a path of five moves, because the no-move check
            // above runs before this depth test.
            if (depth == 0) return null;
            foreach (var m in moves)
            {
                var to = Fold(m[0], m[1]);
                foreach (var i in to) Cells[i] = m[0];
                var rest = Stuck(depth - 1);
                foreach (var i in to) Cells[i] = -1;
                if (rest != null) { rest.Insert(0, m); return rest; }
            }
            return null;
        }
    }

    // Types lines into the running game and gives back what they printed (still printed to the log).
    static string Do(string lines)
    {
        // Output is swapped to a StringWriter for the call, then restored and replayed, so both
        // the caller and the overall log see it.
        var log = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        GameRun.Type(lines);
        Console.SetOut(log);
        log.Write(w.ToString());
        return w.ToString();
    }

    // What each dump command printed.
    static string[] Dumps(string log) { return Regex.Split(log, @"\n> ").Where(s => s.StartsWith("dump")).ToArray(); }

    static int CountOf(string text, string pattern) { return Regex.Matches(text, pattern).Count; }

    // Touches a block of colour k where the dump shows it and swipes in dir, then lets the fold settle.
    static void Swipe(int k, int dir, string wait = "0.7") { SwipeAt(Do("dump"), k, dir, wait); }

    // The same swipe from where block k stood in the given dump.
    static void SwipeAt(string dump, int k, int dir, string wait = "0.7")
    {
        // The first cell of colour k listed in the dump is used; coordinates may be negative.
        var m = Regex.Match(dump, "block " + k + @" at \((-?\d+),(-?\d+)\)");
        int x = int.Parse(m.Groups[1].Value), y = int.Parse(m.Groups[2].Value);
        // A 150-unit drag: up is +y and down is -y. For dir 3 from (10,20), the drag goes to
        // (-140,20).
        int dx = dir == 3 ? -150 : dir == 4 ? 150 : 0, dy = dir == 1 ? 150 : dir == 2 ? -150 : 0;
        Do(string.Format("down {0} {1}\nmove {2} {3}\nup\nwait {4}", x, y, x + dx, y + dy, wait));
    }

    /// <summary>
    /// Each swipe dumps again, because block positions change after every fold.
    /// </summary>
    static void Play(List<int[]> moves) { foreach (var m in moves) Swipe(m[0], m[1]); }

    // The block lines of a dump: where every block is on screen.
    static string Blocks(string dump) { return string.Join("\n", Regex.Matches(dump, @"block \d+ at .*").Cast<Match>().Select(m => m.Value)); }

    // A fold that leaves the board not yet full.
    static int[] AFold(Board b)
    {
        // Takes the first legal fold that covers fewer cells than are empty, so the level is not
        // completed. First throws if no block can fold that way.
        return b.Blocks.SelectMany(k => Enumerable.Range(1, 4).Select(d => new[] { k, d }))
            .First(m => b.Fold(m[0], m[1]) != null && b.Fold(m[0], m[1]).Count < b.Cells.Count(c => c == -1));
    }

    // Starts the game and enters level n (unlocked through PlayerData, as progress would).
    static Board StartAt(int n)
    {
        // Progress is set before the enter tap, so the tap opens level n. The returned Board is
        // read from the same file and never mutated, so its moves stay valid after undo or replay.
        Host.Program.Start();
        var p = MonoSingleton<PlayerData>.Instance;
        p.CurrentUnlockLevel = n;
        p.ManualLevel(n);
        Do(Enter);
        return Board.Load(n);
    }

    /// <summary>
    /// Parses the AppDomain data named script as a level number.
    /// </summary>
    static int Arg() { return int.Parse((string)AppDomain.CurrentDomain.GetData("script")); }

    static void Prefs(params string[] keys)
    {
        // Prints both the string and the int read of each key, separated by "|", so assertions can
        // match whichever form the key holds.
        foreach (var key in keys) Console.WriteLine("PREF " + key + "=" + PlayerPrefs.GetString(key) + "|" + PlayerPrefs.GetInt(key));
    }

    [Fact]
    public void EnteringLevel1DrawsItsBoardTaggedBlocksTitleAndGuide()
    {
        var level = Board.Load(1);
        var log = GameRun.Play(Enter + "dump");
        // Each cell that is not a hole draws one GridSprite; a 5x5 board with 2 holes gives 23.
        Assert.Equal(level.W * level.H - level.Holes, CountOf(log, @"\n\s*GridSprite\(Clone\)"));
        foreach (var k in level.Blocks)
            Assert.Equal(level.AllGridInfo.Count(v => v == 16 + k), CountOf(log, "block " + k + " at"));
        Assert.Contains("Title text=\"Level 1\"", log);
        Assert.Matches(@"\n\s*guide\r?\n", log);
        GameRun.AssertClean(log);
    }

    // The first level where each of the four folds is open at the start.
    static int FourWayLevel()
    {
        // Scans levels 1 to 237; First throws if none has every direction open.
        return Enumerable.Range(1, 237).First(n => { var b = Board.Load(n); return Enumerable.Range(1, 4).All(d => b.Blocks.Any(k => b.Fold(k, d) != null)); });
    }

    static void FoldEachWay()
    {
        var board = StartAt(Arg());
        for (int dir = 1; dir <= 4; dir++)
        {
            // The first block that can fold in this direction, taken from the unchanged starting
            // Board.
            var k = board.Blocks.First(b => board.Fold(b, dir) != null);
            int before = CountOf(Do("dump"), "block " + k + " at");
            // A wait of 0 returns straight after the drag, so the fold animation object can still
            // be caught.
            Swipe(k, dir, "0");
            bool anim = GameObject.Find("newMovie") != null;
            // The shake is checked 0.55 s in and the block count 0.5 s later, after the fold has
            // settled.
            Do("wait 0.55");
            bool shake = GameObject.Find("CameraShaker").transform.localPosition != Vector3.zero;
            Do("wait 0.5");
            Console.WriteLine("FOLD " + dir + " anim " + anim + " shake " + shake + " new " + (CountOf(Do("dump"), "block " + k + " at") - before));
            // Undo returns to the starting board, so the Board model holds for the next direction.
            Do("click " + Game + "BottomObj/UndoBtn\nwait 0.7");
        }
        // Picks a direction that is closed for a block that does have an open one, so the later
        // press lands on a movable block.
        var blocked = board.Blocks.SelectMany(b => Enumerable.Range(1, 4).Select(d => new[] { b, d }))
            .First(m => board.Fold(m[0], m[1]) == null && Enumerable.Range(1, 4).Any(d => board.Fold(m[0], d) != null));
        var start = Blocks(Do("dump"));
        Swipe(blocked[0], blocked[1], "0");
        Console.WriteLine("BLOCKED anim " + (GameObject.Find("newMovie") != null));
        Do("wait 0.7");
        Console.WriteLine("BLOCKED same " + (Blocks(Do("dump")) == start) + " moves " + MonoSingleton<MyGameManager>.Instance.GetCurrentLevel().CurrentActionIndex);
        // A press on a collider that is no block's, then the swipe that would fold the block pressed before.
        foreach (var c in UnityEngine.Object.FindObjectsOfType<BoxCollider>()) c.gameObject.tag = "Untagged";
        // The untagged press uses block positions from the starting dump, which the blocked swipe
        // left unchanged.
        SwipeAt(start, blocked[0], Enumerable.Range(1, 4).First(d => board.Fold(blocked[0], d) != null));
        Console.WriteLine("UNTAGGED moves " + MonoSingleton<MyGameManager>.Instance.GetCurrentLevel().CurrentActionIndex);
        Host.Program.Stop();
    }

    [Fact]
    public void SwipesFoldABlockEachWayAndABlockedFoldOrAPressOffTheBlocksChangesNothing()
    {
        // FourWayLevel's number goes in as the third argument, as text.
        var log = GameRun.Play(FoldEachWay, null, FourWayLevel().ToString());
        // The count difference must start with a digit from 1 to 9, so each fold must add cells.
        for (int dir = 1; dir <= 4; dir++) Assert.Matches("FOLD " + dir + " anim True shake True new [1-9]", log);
        Assert.Contains("BLOCKED anim True", log);
        Assert.Contains("BLOCKED same True moves 0", log);
        Assert.Contains("UNTAGGED moves 0", log);
        GameRun.AssertClean(log);
    }

    static void SolveLevel1()
    {
        // Plays Solve's winning moves swipe by swipe.
        Play(StartAt(1).Solve());
        Console.WriteLine("STATE " + MonoSingleton<MyGameManager>.Instance.GameState);
        // The 4 s wait lets the game-over panel come up before it is dumped.
        Do("wait 4\ndump /UIRoot/TopCanvas");
        Prefs("level1", "_currentUnLockedLevel", "getstars");
        Do("click /UIRoot/TopCanvas/GameOverUI/boxbg/OK\nwait 1\ndump");
        Host.Program.Stop();
    }

    [Fact]
    public void SolvingLevel1SavesThreeStarsUnlocksLevel2AndOkEntersIt()
    {
        var log = GameRun.Play(SolveLevel1);
        Assert.Contains("STATE LevelSuccess", log);
        var over = log.Substring(log.IndexOf("> dump /UIRoot/TopCanvas"));
        Assert.Contains("Broken", over);
        // Only lit lines between the panel dump and the PREF lines are counted; three stars must
        // be lit.
        Assert.Equal(3, CountOf(over.Substring(0, over.IndexOf("PREF")), @"\n\s*lit\r?\n"));
        Assert.Matches(@"PREF level1=\{""passTime"":[0-9.]+,""stars"":3\}", log);
        Assert.Contains("PREF _currentUnLockedLevel=|2", log);
        Assert.Contains("PREF getstars=|3", log);
        var next = log.Substring(log.IndexOf("> click /UIRoot/TopCanvas/GameOverUI/boxbg/OK"));
        Assert.Contains("Title text=\"Level 2\"", next);
        // GameOverUI must be gone from the dump taken after OK.
        Assert.DoesNotContain("GameOverUI", next.Substring(next.IndexOf("> dump")));
        var level2 = Board.Load(2);
        Assert.Equal(level2.W * level2.H - level2.Holes, CountOf(next, @"\n\s*GridSprite\(Clone\)"));
        // Block lines must match the cells marked 16 or above in level 2's file.
        Assert.Equal(level2.AllGridInfo.Count(v => v >= 16), CountOf(next, @"block \d+ at"));
        GameRun.AssertClean(log);
    }

    // The first level (and its folds) where a player can get stuck.
    static void GetStuck()
    {
        // The board in the scan is thrown away; the search is deterministic, so the fresh Board
        // from StartAt yields the same path.
        int n = Enumerable.Range(1, 237).First(i => Board.Load(i).Stuck(5) != null);
        Play(StartAt(n).Stuck(5));
        Console.WriteLine("STATE " + MonoSingleton<MyGameManager>.Instance.GameState);
        Do("wait 0.3");
        // After 0.3 s a scale above 1 shows the replay button pulsing.
        Console.WriteLine("REPLAY scale " + GameObject.Find(Game + "ReplayBtn").transform.localScale.x);
        // Read from the string table, so the test compares against text rather than a fixed
        // literal.
        Console.WriteLine("STRING1 " + CommonFunction.GetConstString(1, EAppLanguage.English));
        Do("dump /UIRoot/TopCanvas/HintUI");
        Host.Program.Stop();
    }

    [Fact]
    public void NoMoveLeftShowsString1AndPulsesReplay()
    {
        var log = GameRun.Play(GetStuck);
        Assert.Contains("STATE NoMove", log);
        Assert.True(float.Parse(Regex.Match(log, @"REPLAY scale ([0-9.]+)").Groups[1].Value) > 1.001f);
        var text = Regex.Match(log, "STRING1 (.+)").Groups[1].Value.TrimEnd();
        Assert.Contains("Info text=\"" + text + "\"", log);
        GameRun.AssertClean(log);
    }

    // Fold and undo four times with ads on: three free undos counted down, then one through the video.
    static void FoldAndUndo()
    {
        var board = StartAt(1);
        var fold = AFold(board);
        var start = Blocks(Do("dump"));
        for (int i = 1; i <= 4; i++)
        {
            Swipe(fold[0], fold[1]);
            // Checks that the swipe changed the board before undoing it.
            bool folded = Blocks(Do("dump")) != start;
            // Dumps the undo button right after the undo to read its remaining-count text and any
            // Video child.
            var after = Do("click " + Game + "BottomObj/UndoBtn\nwait 0.7\ndump " + Game + "BottomObj/UndoBtn");
            Console.WriteLine("UNDO " + i + " folded " + folded + " back " + (Blocks(Do("dump")) == start) + " count "
                + Regex.Match(after, "Text text=\"(\\d+)\"").Groups[1].Value + " video " + Regex.IsMatch(after, @"\n\s*Video"));
        }
        Host.Program.Stop();
    }

    [Fact]
    public void UndoPutsTheFoldBackCountsDownFreeUndosThenGoesThroughTheVideo()
    {
        var log = GameRun.Play(FoldAndUndo);
        // The free count goes 2, 1, then empty with Video shown; the fourth undo goes through the
        // video and the count returns to 3.
        Assert.Contains("UNDO 1 folded True back True count 2 video False", log);
        Assert.Contains("UNDO 2 folded True back True count 1 video False", log);
        Assert.Contains("UNDO 3 folded True back True count  video True", log);
        Assert.Contains("UNDO 4 folded True back True count 3 video False", log);
        Assert.Equal(1, CountOf(log, @"openAwardVideoAD\(back\)"));
        Assert.Contains("CustomEventMap(undo_reward, level, 1)", log);
        GameRun.AssertClean(log);
    }

    static void FoldAndReplay()
    {
        var board = StartAt(1);
        var start = Blocks(Do("dump"));
        var fold = AFold(board);
        for (int i = 1; i <= 4; i++)
        {
            Swipe(fold[0], fold[1]);
            Do("click " + Game + "ReplayBtn\nwait 1");
            // Replay must restore the starting blocks and reset the action index to 0.
            Console.WriteLine("REPLAY " + i + " back " + (Blocks(Do("dump")) == start) + " moves " + MonoSingleton<MyGameManager>.Instance.GetCurrentLevel().CurrentActionIndex);
        }
        Host.Program.Stop();
    }

    [Fact]
    public void ReplayRestartsTheLevelThroughTheVideoAndTellsFirstAndTooManyRestarts()
    {
        var log = GameRun.Play(FoldAndReplay);
        for (int i = 1; i <= 4; i++) Assert.Contains("REPLAY " + i + " back True moves 0", log);
        Assert.Equal(4, CountOf(log, @"openAwardVideoAD\(reset\)"));
        Assert.Equal(4, CountOf(log, "restart_reward"));
        // The first-restart message must come before the first replay line, and the too-many
        // message after the third.
        Assert.True(log.IndexOf("[Log] first restart") < log.IndexOf("REPLAY 1"));
        Assert.True(log.IndexOf("[Log] too many restart") > log.IndexOf("REPLAY 3"));
        GameRun.AssertClean(log);
    }

    [Fact]
    public void HintRestartsWithTheSolutionColoursOnTheEmptyCells()
    {
        var level = Board.Load(1);
        var log = GameRun.Play(Enter + "click " + Game + "BottomObj/HintBtn\nwait 1\ndump /UIRoot/BGCamera");
        Assert.Contains("openAwardVideoAD(tips)", log);
        Assert.Contains("CustomEventMap(hint_reward, level, 1)", log);
        // For colours 0 to 7, the hint must draw one sprite of each colour for every cell of that
        // solution colour in the file.
        for (int k = 0; k < 8; k++)
            Assert.Equal(level.AllGridInfo.Count(v => v == k), CountOf(log, @"GridSprite" + k + @"\(Clone\)"));
        GameRun.AssertClean(log);
    }

    static void Skip()
    {
        StartAt(1);
        Do("click " + Game + "BottomObj/SkipBtn\nwait 1\ndump /UIRoot/MiddleCanvas");
        Prefs("level1", "_currentEnterLv", "_currentUnLockedLevel");
        Host.Program.Stop();
    }

    [Fact]
    public void SkipPassesTheLevelThroughTheVideoAndEntersTheNext()
    {
        var log = GameRun.Play(Skip);
        Assert.Contains("openAwardVideoAD(skip)", log);
        Assert.Contains("CustomEventMap(skip_reward, level, 1)", log);
        Assert.Contains("startLevel(level_2)", log);
        Assert.Contains("Title text=\"Level 2\"", log);
        // Skipping records a pass time of 1.0 and three stars.
        Assert.Contains("PREF level1={\"passTime\":1.0,\"stars\":3}", log);
        Assert.Contains("PREF _currentEnterLv=|2", log);
        Assert.Contains("PREF _currentUnLockedLevel=|2", log);
        GameRun.AssertClean(log);
    }

    [Fact]
    public void GoHomeClearsTheBoardAndShowsTheMenu()
    {
        var log = GameRun.Play(Enter + "click " + Game + "GoHomeBtn\nwait 1\ndump");
        // Only the last dump, after going home, is checked.
        var home = log.Substring(log.LastIndexOf("> dump"));
        Assert.Contains("EnterGameBtn [Button]", home);
        Assert.DoesNotContain("GameUI", home);
        Assert.DoesNotContain("GridSprite", home);
        Assert.DoesNotContain("block ", home);
        GameRun.AssertClean(log);
    }

    static void PassLevel1()
    {
        Play(StartAt(1).Solve());
        Do("wait 4\nclick /UIRoot/TopCanvas/GameOverUI/bg\nwait 1");
        Host.Program.Stop();
    }

    [Fact]
    public void ProgressSurvivesARestartAndLevel1HasNoGuideOncePassed()
    {
        // Both runs share one data directory, so the second sees the PlayerPrefs saved by the
        // first.
        var dir = GameRun.NewDataDir();
        var first = GameRun.Play(PassLevel1, dir);
        // Entering continues at level 2 once level 1 is passed. The script then goes home and
        // picks Item0, which is level 1, to check its guide.
        var log = GameRun.Play(Enter + "dump " + Game + "\nclick " + Game + "GoHomeBtn\nwait 1\n"
            + "click /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/SelectLevelBtn\nwait 1\nclick " + Items + "Item0/Btn\nwait 1\ndump " + Game, dir);
        var dumps = Dumps(log);
        Assert.Contains("Title text=\"Level 2\"", dumps[0]);
        Assert.Contains("Title text=\"Level 1\"", dumps[1]);
        Assert.DoesNotMatch(@"\n\s*guide", log);
        GameRun.AssertClean(first);
        GameRun.AssertClean(log);
    }

    static void LastLevel()
    {
        Play(StartAt(237).Solve());
        Do("wait 4\ndump /UIRoot/TopCanvas/GameOverUI");
        Prefs("level237");
        // Strings 8, 9 and 10 in the player's language are matched against the message box's
        // title, info and Yes texts.
        foreach (uint id in new uint[] { 8, 9, 10 })
            Console.WriteLine("STRING " + CommonFunction.GetConstString(id, MonoSingleton<PlayerData>.Instance.CurrentLanguage));
        Do("click /UIRoot/TopCanvas/GameOverUI/boxbg/OK\nwait 1\ndump /UIRoot/TopCanvas/HintMessageBoxUI\n"
            + "click /UIRoot/TopCanvas/HintMessageBoxUI/Root/Yes\nwait 1\ndump");
        Host.Program.Stop();
    }

    [Fact]
    public void LastLevelOkShowsTheAllDoneMessageWhoseButtonGoesHome()
    {
        var log = GameRun.Play(LastLevel);
        var stars = Regex.Match(log, @"PREF level237=\{""passTime"":[0-9.]+,""stars"":(\d)\}").Groups[1].Value;
        var over = log.Substring(log.IndexOf("> dump /UIRoot/TopCanvas/GameOverUI"));
        // Lit stars must equal the stars stored for level 237, which depend on pass time, so no
        // fixed count is assumed.
        Assert.Equal(int.Parse(stars), CountOf(over.Substring(0, over.IndexOf("PREF")), @"\n\s*lit\r?\n"));
        var texts = Regex.Matches(log, "STRING (.+)").Cast<Match>().Select(m => m.Groups[1].Value.TrimEnd()).ToArray();
        var box = log.Substring(log.IndexOf("> dump /UIRoot/TopCanvas/HintMessageBoxUI"));
        Assert.Contains("Title text=\"" + texts[0] + "\"", box);
        Assert.Contains("Info text=\"" + texts[1] + "\"", box);
        Assert.Contains("YesTxt text=\"" + texts[2] + "\"", box);
        var home = log.Substring(log.LastIndexOf("> dump"));
        Assert.Contains("EnterGameBtn [Button]", home);
        Assert.DoesNotContain("block ", home);
        Assert.DoesNotContain("HintMessageBoxUI", home);
        GameRun.AssertClean(log);
    }

    // Every level finished, level 236 played again: its OK goes on to level 237.
    static void Level236Again()
    {
        Host.Program.Start();
        var p = MonoSingleton<PlayerData>.Instance;
        // Marking 237 passed before replaying 236 sets up the case where OK must still go on to
        // 237.
        p.PassLevel(237, 100);
        p.CurrentUnlockLevel = 237;
        p.ManualLevel(236);
        Do(Enter);
        Play(Board.Load(236).Solve());
        Do("wait 4\nclick /UIRoot/TopCanvas/GameOverUI/boxbg/OK\nwait 1\ndump /UIRoot");
        Host.Program.Stop();
    }

    [Fact]
    public void Level236PlayedAgainAfterTheLastGoesOnTo237()
    {
        var log = GameRun.Play(Level236Again);
        var after = log.Substring(log.LastIndexOf("> dump"));
        Assert.Contains("Title text=\"Level 237\"", after);
        Assert.DoesNotContain("HintMessageBoxUI", after);
        GameRun.AssertClean(log);
    }

    // On a Chinese system the game reads its strings in Chinese.
    static void InChinese()
    {
        // Set before Start, so the game picks its language from it.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        Host.Program.Start();
        // String 6 formatted with 1 is the expected level-1 title in Chinese.
        Console.WriteLine("CN " + string.Format(CommonFunction.GetConstString(6, EAppLanguage.Chinese), 1));
        Do(Enter + "dump " + Game + "Title");
        Host.Program.Stop();
    }

    [Fact]
    public void OnAChineseSystemTheLevelTitleIsChinese()
    {
        var log = GameRun.Play(InChinese);
        Assert.Contains("Title text=\"" + Regex.Match(log, "CN (.+)").Groups[1].Value.TrimEnd() + "\"", log);
        Assert.DoesNotContain("Title text=\"Level 1\"", log);
        GameRun.AssertClean(log);
    }

    // Level 20 unlocked, levels 16 to 18 passed with 3, 1 and 2 stars.
    static void LevelList()
    {
        Host.Program.Start();
        var p = MonoSingleton<PlayerData>.Instance;
        p.PassLevel(16, 1);
        p.PassLevel(17, 200);
        p.PassLevel(18, 60);
        p.CurrentUnlockLevel = 20;
        // Saved before the list opens, so the list reads this progress.
        p.SaveData();
        var bar = "scroll " + List + "MiddleObj/ScrollView/ScrollbarVertical ";
        // Opens the list and dumps it, drags the scrollbar to 0 and dumps the items, then drags
        // back to 1 and taps locked Item20. It then dumps, goes home and dumps, and finally
        // reopens the list to tap Item2 and dump the game.
        Do("wait 1\nclick /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/SelectLevelBtn\nwait 1\ndump " + List + "\n"
            + bar + "0\ndump " + Items + "\n" + bar + "1\nclick " + Items + "Item20/Btn\nwait 1\ndump /UIRoot/MiddleCanvas\n"
            + "click " + List + "GoHomeBtn\nwait 1\ndump /UIRoot\n"
            + "click /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/SelectLevelBtn\nwait 1\n" + bar + "1\nclick " + Items + "Item2/Btn\nwait 1\ndump " + Game);
        Host.Program.Stop();
    }

    static string Item(string dump, int index)
    {
        // Finds the line "ItemN" and captures the following lines indented deeper than it, which
        // are its children. It returns null if that item is not drawn.
        var m = Regex.Match(dump, @"\n(\s*)Item" + index + @"\r?\n((\1\s.*\r?\n)*)");
        return m.Success ? m.Groups[2].Value : null;
    }

    [Fact]
    public void LevelListShowsProgressScrollsAndEntersOnlyUnlockedLevels()
    {
        var log = GameRun.Play(LevelList);
        // Dumps in order: the list, the items at scroll 0, the canvas after the locked tap, the
        // home screen, and the level-3 game.
        var dumps = Dumps(log);
        var list = dumps[0];
        Assert.Contains("LevelText text=\"020/237\"", list);
        Assert.Contains("StarText text=\"006/057\"", list);
        // Items are indexed from 0, so Item15 to Item17 are levels 16 to 18 with 3, 1 and 2 stars.
        // Item14 is not drawn at all.
        Assert.Null(Item(list, 14));
        Assert.Equal(3, CountOf(Item(list, 15), @"star\d"));
        Assert.Equal(1, CountOf(Item(list, 16), @"star\d"));
        Assert.Equal(2, CountOf(Item(list, 17), @"star\d"));
        // Item19 is level 20, the current unlocked level, and has its own tile sprite; Item20 is
        // locked.
        Assert.Contains("sprite=leveltile-3", Item(list, 19));
        Assert.Contains("sprite=leveltile ", Item(list, 18));
        Assert.Contains("Lock", Item(list, 20));
        Assert.Contains("sprite=leveltile-4", Item(list, 39));
        Assert.Equal(35, CountOf(list, @"\n\s*Item\d+\r?\n"));
        // At scrollbar 0 the list has moved to its end: Item236 shows 237, and Item19 is no longer
        // drawn.
        Assert.Contains("Name text=\"237\"", Item(dumps[1], 236));
        Assert.Null(Item(dumps[1], 19));
        Assert.True(CountOf(dumps[1], @"\n\s*Item\d+\r?\n") <= 35);
        Assert.Contains("Title text=\"Select Level\"", dumps[2]);
        // Tapping locked level 21 must not start it.
        Assert.DoesNotContain("startLevel(level_21)", log);
        Assert.Contains("EnterGameBtn [Button]", dumps[3]);
        Assert.DoesNotContain("LevelsUI", dumps[3]);
        Assert.Contains("startLevel(level_3)", log);
        Assert.Contains("Title text=\"Level 3\"", dumps[4]);
        GameRun.AssertClean(log);
    }
}
