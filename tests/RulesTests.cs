/*
 * Checks the game's rule classes, mostly without starting the game: the state machine, message
 * center, string config, colored block, star counting and hint parsing are driven directly and
 * their recorded effects compared. The UIManager and MonoSingleton checks instead run a scenario
 * through GameRun.Play and assert on the console log it returns. The state machine check shares
 * the static calls list and machine field with its nested state classes, so its steps must run in
 * the order written. Take reads and clears that list between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Common.StateMachine;
using UnityEngine;
using Xunit;

// The rules that need no started game.
public class RulesTests
{
    /// <summary>
    /// Shared by every Logged state and read through Take. Each lifecycle hook appends "Type.Hook"
    /// here, so a step's expected sequence shows the order in which the machine called the hooks.
    /// </summary>
    static readonly List<string> calls = new List<string>();
    /// <summary>
    /// Static so First.Enter can call back into the machine under test; the test sets it before any
    /// state is added.
    /// </summary>
    static StateMachine machine;

    /// <summary>
    /// Records each lifecycle hook the machine calls. The spelling Destory follows the State base
    /// these members override.
    /// </summary>
    class Logged : State
    {
        /// <summary>
        /// GetType gives the runtime subclass, so First, Second and Beside log under their own
        /// names although the overrides sit here.
        /// </summary>
        string Name { get { return GetType().Name; } }
        public override void Create() { calls.Add(Name + ".Create"); }
        public override void Destory() { calls.Add(Name + ".Destory"); }
        public override void Enter() { calls.Add(Name + ".Enter"); }
        public override void Exit() { calls.Add(Name + ".Exit"); }
        public override void Update() { calls.Add(Name + ".Update"); }
    }
    // Changes state from inside its Enter, as InitState does.
    class First : Logged { public override void Enter() { base.Enter(); machine.ChangeState("Second"); } }
    /// <summary>
    /// These add nothing to Logged and differ only in the name they log.
    /// </summary>
    class Second : Logged { }
    class Beside : Logged { }

    /// <summary>
    /// Copies the log and clears it, so each assertion sees only the calls made since the last
    /// Take.
    /// </summary>
    static List<string> Take() { var r = calls.ToList(); calls.Clear(); return r; }

    [Fact]
    public void StateMachineMakesTheNewStateCurrentBeforeItsEnter()
    {
        // The list is static and outlives earlier runs, so it is cleared before the first step.
        calls.Clear();
        machine = new StateMachine();
        machine.AddState<First>();
        machine.AddState<Second>();
        machine.AddState<Beside>();
        // Adding Beside a second time makes no second Create, as the next assertion shows: a type
        // already present is not added again.
        machine.AddState<Beside>();
        Assert.Equal(new[] { "First.Create", "Second.Create", "Beside.Create" }, Take());

        machine.ChangeState("First");
        // ChangeState logs First.Enter and, from inside it, the switch to Second. First is already
        // current when its Enter runs, so that switch exits First. ChangeState does not update
        // anything itself; only this Update call yields Second.Update.
        machine.Update();
        Assert.Equal(new[] { "First.Enter", "First.Exit", "Second.Enter", "Second.Update" }, Take());

        // Entering the current state again (GameOverUI's next level) exits and enters it.
        machine.ChangeState("Second");
        Assert.Equal(new[] { "Second.Exit", "Second.Enter" }, Take());

        // The global state runs beside the current one and is left alone by ChangeState.
        machine.SetGlobalStateState("Beside");
        machine.ChangeState("Second");
        machine.Update();
        // The global state is entered when it is set, so Beside.Enter comes first. ChangeState
        // exits and enters only Second, and Update runs the current state before the global one.
        Assert.Equal(new[] { "Beside.Enter", "Second.Exit", "Second.Enter", "Second.Update", "Beside.Update" }, Take());

        var log = new List<string>();
        // LogCallback passes condition, stack trace and type. Putting the type first makes an
        // error line start with "Error".
        Application.LogCallback onLog = (c, s, t) => log.Add(t + " " + c);
        Application.logMessageReceived += onLog;
        // The finally unhooks the handler even if ChangeState throws, so later code does not feed
        // this list.
        try { machine.ChangeState("Nowhere"); }
        finally { Application.logMessageReceived -= onLog; }
        Assert.Contains(log, l => l.StartsWith("Error") && l.Contains("Nowhere"));
        // After the failed change Second is still current, so Update runs it and then Beside.
        machine.Update();
        Assert.Equal(new[] { "Second.Update", "Beside.Update" }, Take());

        // Removing the current state calls its Destory. The next Update then runs only the global
        // state.
        machine.RemoveState<Second>();
        machine.Update();
        Assert.Equal(new[] { "Second.Destory", "Beside.Update" }, Take());
    }

    /// <summary>
    /// Records what the message center does to it: registration, removal, and each notification as
    /// "id:first content item".
    /// </summary>
    class Observer : IObserver
    {
        public readonly List<uint> ids;
        public readonly List<string> got = new List<string>();
        /// <summary>
        /// A null argument stays null instead of becoming an empty list, so NotificationRegister
        /// can return null.
        /// </summary>
        public Observer(params uint[] ids) { this.ids = ids == null ? null : ids.ToList(); }
        public List<uint> NotificationRegister() { return ids; }
        /// <summary>
        /// Only content[0] is read, so every send in these tests passes one item.
        /// </summary>
        public void NotificationHandle(uint msgID, params object[] content) { got.Add(msgID + ":" + content[0]); }
        public void OnRegister() { got.Add("registered"); }
        public void OnRemove() { got.Add("removed"); }
    }

    [Fact]
    public void MessageCenterReachesOnlyTheObserversOfAnId()
    {
        var center = new MessageCenter();
        center.Initialize();
        var a = new Observer(1, 2);
        var b = new Observer(2);
        // Observer(null) passes a null array to params, so ids is null. The assertions show that
        // such an observer gets neither OnRegister nor any message.
        var none = new Observer(null);
        center.RegisterObserver(a);
        center.RegisterObserver(b);
        center.RegisterObserver(none);
        center.SendNotification(1, "x");
        center.SendNotification(2, "y");
        // No observer asked for id 3, so this send reaches nobody.
        center.SendNotification(3, "z");
        Assert.Equal(new[] { "registered", "1:x", "2:y" }, a.got);
        Assert.Equal(new[] { "registered", "2:y" }, b.got);
        Assert.Empty(none.got);

        center.RemoveObserver(a);
        // Removing an observer that asked for no ids records nothing on it.
        center.RemoveObserver(none);
        center.SendNotification(1, "p");
        center.SendNotification(2, "q");
        Assert.Equal(new[] { "registered", "1:x", "2:y", "removed" }, a.got);
        Assert.Equal(new[] { "registered", "2:y", "2:q" }, b.got);
        Assert.Empty(none.got);
        // With a gone, no observer is left for id 1, and the key itself is removed from
        // _observers.
        Assert.False(center._observers.ContainsKey(1));

        // Registered twice it hears twice; one removal takes away one entry only.
        center.RegisterObserver(b);
        // b is now registered a second time for id 2.
        center.SendNotification(2, "r");
        center.RemoveObserver(b);
        center.SendNotification(2, "s");
        // Skip(4) passes over b's three earlier entries and the one the second registration adds.
        // Each of the two entries delivers r. One removal calls OnRemove once and leaves one
        // entry, which still hears s.
        Assert.Equal(new[] { "2:r", "2:r", "removed", "2:s" }, b.got.Skip(4));
        center.RemoveObserver(b);
        // The second removal takes the last entry for id 2 and leaves the map with no keys.
        Assert.Empty(center._observers);
    }

    /// <summary>
    /// Builds one config record from an id and its text.
    /// </summary>
    static ConstStringData Text(uint id, string text) { return new ConstStringData { id = id, text = text }; }

    [Fact]
    public void ConfigKeepsTheFirstOfAKeyAndLogsAMissingOne()
    {
        var config = new ConstStringDataConfig();
        config.AddData(Text(6, "Level {0}"));
        // Key 6 is added again; the assertion below shows the first text is kept.
        config.AddData(Text(6, "second"));
        // A null record is accepted without throwing and changes neither lookup nor list.
        config.AddData(null);
        Assert.Equal("Level {0}", config.GetData(6).text);

        // GetDataList returns the same instance on each call. Id 7, added after the list is taken,
        // does not appear in it, so the list holds only id 6.
        var list = config.GetDataList();
        config.AddData(Text(7, "Levels"));
        Assert.Same(list, config.GetDataList());
        Assert.Single(list);

        var log = new List<string>();
        Application.LogCallback onLog = (c, s, t) => log.Add(t + " " + c);
        Application.logMessageReceived += onLog;
        // An unknown id returns null and logs an error that names the id.
        try { Assert.Null(config.GetData(99)); }
        finally { Application.logMessageReceived -= onLog; }
        Assert.Contains(log, l => l.StartsWith("Error") && l.Contains("99"));
    }

    /// <summary>
    /// Makes a grid position; Lose matches cells by these x and y values.
    /// </summary>
    static PositionInfo At(int x, int y) { return new PositionInfo { x = x, y = y }; }

    [Fact]
    public void ColoredBlockLosesEveryCellAtTheGivenPositions()
    {
        var block = new ColoredBlock();
        // Five cells: a row of four at y 0 and one above the second.
        block.Grow(new List<PositionInfo> { At(0, 0), At(1, 0), At(2, 0), At(3, 0), At(1, 1) });
        // Neighbouring cells, matched by position, not by instance.
        block.Lose(new List<PositionInfo> { At(1, 0), At(2, 0), At(5, 5) });
        // (5,5) is not in the block and is ignored. The cells that remain keep their order.
        Assert.Equal(new[] { "0,0", "3,0", "1,1" }, block.childBlockPositions.Select(p => p.x + "," + p.y));
        // ToList hands Lose a separate copy, so the list it reads is not the one it removes from.
        // Losing every position leaves the block empty.
        block.Lose(block.childBlockPositions.ToList());
        Assert.Empty(block.childBlockPositions);
    }

    [Fact]
    public void StarsFollowTheLevelsTargetTime()
    {
        // PlayerData is a component and needs a GameObject; the finally destroys it even when an
        // assertion fails.
        var go = new GameObject("stars");
        var player = go.AddComponent<PlayerData>();
        try
        {
            // level, seconds, stars: levels to 5 always 3; the target is (level-10)*2+30 below 64,
            // (level-64)*3+40 from 64 on; under it 3, up to twice it 2, past that 1.
            var cases = new[,] { { 5, 9999, 3 }, { 6, 21, 3 }, { 6, 22, 2 }, { 6, 45, 1 }, { 20, 49, 3 }, { 20, 50, 2 },
                { 20, 100, 2 }, { 20, 101, 1 }, { 63, 135, 3 }, { 63, 136, 2 }, { 64, 39, 3 }, { 64, 40, 2 }, { 64, 81, 1 } };
            // Worked rows: level 20 has a target of (20-10)*2+30 = 50, so 49 s gives 3 stars, 50 s
            // gives 2, 100 s (twice 50) is still 2, and 101 s gives 1. Level 64 has (64-64)*3+40 =
            // 40, so 81 s, past 80, gives 1. The failure message calls CountLevelStars again to
            // show the actual result.
            for (int i = 0; i < cases.GetLength(0); i++)
                Assert.True(cases[i, 2] == player.CountLevelStars(cases[i, 0], cases[i, 1]),
                    "level " + cases[i, 0] + " in " + cases[i, 1] + " s gave " + player.CountLevelStars(cases[i, 0], cases[i, 1]));
        }
        finally { UnityEngine.Object.DestroyImmediate(go); }
    }

    [Fact]
    public void HintDataSplitsAtTheFirstAndLastHash()
    {
        // Joins the three fields with '|'. Concatenation prints a null field as nothing, so these
        // checks cannot tell null from empty.
        Func<string, string> parse = s => { var h = new HintData(s); return h.info + "|" + h.iconName + "|" + h.info2; };
        Assert.Equal("Got|coin|x5", parse("Got#coin#x5"));
        // Three hashes: info ends at the first, info2 starts after the last, and everything
        // between them, inner hash included, is iconName.
        Assert.Equal("a|b#c|d", parse("a#b#c#d"));
        Assert.Equal("a|b|", parse("a#b#"));
        // With one hash the first and last hash are the same, and the whole string is kept as
        // info.
        Assert.Equal("one#only||", parse("one#only"));
        Assert.Equal("plain||", parse("plain"));
        // A null source throws nothing and leaves all three fields printing as empty.
        Assert.Equal("||", parse(null));
    }

    // UIManager on a bare /UIRoot, with TestUI, whose close takes a 1 s tween.
    static void UIManagerOnABareCanvas()
    {
        // A minimal /UIRoot: three canvases with RectTransforms and a camera, nothing else.
        var root = new GameObject("UIRoot").transform;
        foreach (var name in new[] { "BottomCanvas", "MiddleCanvas", "TopCanvas" })
            new GameObject(name, typeof(RectTransform)).transform.SetParent(root, false);
        new GameObject("UICamera", typeof(Camera)).transform.SetParent(root, false);
        // MessageCenter is set up first. The title check below relies on the shown view hearing
        // Msg_ChangTitle through it.
        Singleton<MessageCenter>.Instance.Initialize();
        var ui = Singleton<UIManager>.Instance;
        ui.Initialize();
        var view = "/UIRoot/BottomCanvas/TestUI";
        // Prints whether TestUI counts as showing, the number of shown views, and whether the view
        // can be found. GameObject.Find skips inactive objects.
        Action<string> state = step => Console.WriteLine("STATE " + step + " " + ui.IsTheUIShowing("TestUI") + " "
            + ui.ShowingViewCount + " " + (GameObject.Find(view) != null));
        // Runs s*60 engine frames: wait(1.5f) runs 90 frames, longer than the 1 s close tween.
        Action<float> wait = s => { for (int i = 0; i < s * 60; i++) EngineHost.RunFrame(); };

        ui.ShowGameUI("TestUI", "a", "b");
        // A second show while the view is showing does not re-run OnShow (only "a b" is logged)
        // and does not add to the count.
        ui.ShowGameUI("TestUI", "c", "d");
        state("shown");
        Singleton<MessageCenter>.Instance.SendNotification(TestUI.Msg_ChangTitle, "heard");
        var title = ui.BottomCanvas.Find("TestUI/Title").GetComponent<UnityEngine.UI.Text>();
        Console.WriteLine("TITLE " + title.text);

        // The close starts the tween. The view stops counting as shown at once but stays active
        // until the tween ends.
        ui.CloseGameUI("TestUI", () => Console.WriteLine("CALLBACK first"));
        state("closing");
        // Showing again mid-close keeps the view up and logs OnShow e f. The expected log never
        // has "CALLBACK first", so the interrupted close drops its callback.
        ui.ShowGameUI("TestUI", "e", "f");
        wait(1.5f);
        state("reshown");

        ui.CloseGameUI("TestUI", () => Console.WriteLine("CALLBACK second"));
        wait(1.5f);
        state("closed");
        // A closed view no longer hears the message, so the title stays "heard".
        Singleton<MessageCenter>.Instance.SendNotification(TestUI.Msg_ChangTitle, "unheard");
        Console.WriteLine("TITLE " + title.text);
        // Closing a view that is not showing runs no callback.
        ui.CloseGameUI("TestUI", () => Console.WriteLine("CALLBACK third"));
        // An unknown name logs that it does not exist and changes no count.
        ui.ShowGameUI("NoSuchUI");
        state("unknown");
        ui.DestoryGameUI("TestUI");
        // Unity destroys objects at the end of the frame, so frames pass before the check.
        // Transform.Find also sees inactive children, so null here means the view is gone.
        wait(0.1f);
        Console.WriteLine("DESTROYED " + (ui.BottomCanvas.Find("TestUI") == null));
    }

    [Fact]
    public void UIManagerKeepsTrackOfShownViews()
    {
        // GameRun.Play runs the scenario and returns its console log. Only the marked lines and
        // the OnShow logs are kept for comparison.
        var log = GameRun.Play(UIManagerOnABareCanvas);
        var lines = log.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("STATE") || l.StartsWith("CALLBACK") || l.StartsWith("TITLE") || l.StartsWith("DESTROYED")
            || l.Contains("TestUI OnShow")).ToArray();
        // Passing the whole log as the message prints it when the sequence differs.
        Assert.True(new[] {
            "[Log] TestUI OnShow a b", "STATE shown True 1 True", "TITLE heard",
            "STATE closing False 0 True", "[Log] TestUI OnShow e f", "STATE reshown True 1 True",
            "CALLBACK second", "STATE closed False 0 False", "TITLE heard", "STATE unknown False 0 False", "DESTROYED True" }.SequenceEqual(lines), log);
        Assert.Contains("NoSuchUI ] is not exist", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    // A singleton the getter has to make: its Awake sets it up, and the getter must not again.
    class Counted : MonoSingleton<Counted> { public int inits; public override void Init() { inits++; } }

    static void MadeOnFirstUse()
    {
        // Created first; the expected output checks that the singleton made by the getter sits
        // under Main.
        new GameObject("Main");
        // Instance is read twice. "INITS 1" shows Init ran once and not again in the getter or on
        // the second read.
        Console.WriteLine("INITS " + Counted.Instance.inits + " " + Counted.Instance.transform.parent.name);
    }

    [Fact]
    public void MonoSingletonMadeOnFirstUseIsSetUpOnce()
    {
        Assert.Contains("INITS 1 Main", GameRun.Play(MadeOnFirstUse));
    }
}
