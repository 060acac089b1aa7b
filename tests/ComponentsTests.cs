/*
 * Runs the game's components inside the engine player loop and checks what they print. Each test
 * hands a scenario method to GameRun.Play and searches the returned log for key=value lines
 * written by Out. Scenarios often build objects inactive through Node or Tween, so fields are in
 * place before a component's OnEnable runs, and then advance time with F, which gives every frame
 * a 1/60 s step: 15 frames are 0.25 s and 60 frames are one second. Most tests end with
 * GameRun.AssertClean; the two that expect [Error] lines only rule out [Exception] lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Config;
using BRARIRA.Tweens;
using DG.Tweening;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The components, ResourceManager, ScreenShotTool, ConfigBase, ByteArrayTool, Notifier and
// CommonUtils.CanPlaceBlock: each on objects in the player loop, then the rules they rest on.
public class ComponentsTests
{
    /// <summary>
    /// Calls EngineHost.RunFrame once per frame with 1/60 s, so every timing below is a frame count
    /// divided by 60; for example, F(90) is 1.5 s.
    /// </summary>
    static void F(int frames) { for (int i = 0; i < frames; i++) EngineHost.RunFrame(1f / 60); }
    /// <summary>
    /// The assertions search the log for exactly this key=value text, so changing the separator
    /// breaks every test.
    /// </summary>
    static void Out(string key, object value) { Console.WriteLine(key + "=" + value); }
    static GameObject Node(string name, bool active = true, Transform parent = null)
    {
        // The RectTransform is what Rt and the UI tweens cast transform to.
        var go = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the node's local position, rotation and scale instead of preserving
        // its world placement under the new parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }
    static T Tween<T>(string name, float duration = 0.5f) where T : TweenBase
    {
        // The node is inactive when the tween is added, so Unity runs none of its Awake or
        // OnEnable until the caller activates it, after Duration and the mode fields are set.
        var t = Node(name, false).AddComponent<T>();
        t.Duration = duration;
        return t;
    }
    static string Rt(Component c) { return ((RectTransform)c.transform).anchoredPosition.ToString(); }

    // ---- the Tween family: play modes, TweenActive, PlayInverse ----
    static void PlayModes()
    {
        // No play mode is set here; the assertions expect the scale to stay at 1 for 10 frames and
        // to reach End only after Play and 70 frames, about 1.17 s.
        var manual = Node("manual").AddComponent<TweenScale>();
        manual.End = new Vector3(2, 2, 2);
        F(10);
        Out("manual idle", manual.transform.localScale);
        manual.Play();
        F(70);
        Out("manual played", manual.transform.localScale);

        // With the 0.5 s duration, the assertions expect the scale still at 1 after 15 frames
        // (0.25 s), and at End with one completion after 35 frames (about 0.58 s).
        var now = Tween<TweenScale>("now");
        now.TweenWhen = EPlayWhen.RightNow;
        now.End = new Vector3(2, 2, 2);
        int done = 0;
        now.OnCompleted = () => done++;
        now.gameObject.SetActive(true);
        F(15);
        Out("rightnow half", now.transform.localScale + " done " + done);
        F(20);
        Out("rightnow end", now.transform.localScale + " done " + done);

        var off = Tween<TweenPositionOffset>("offset");
        off.End = new Vector2(100, 50);
        int inverted = 0;
        off.OnCompleted = () => inverted++;
        off.gameObject.SetActive(true);
        // PlayInverse is expected to put the offset at End (100, 50) at once and bring it back to
        // zero within 40 frames (about 0.67 s), calling OnCompleted once.
        off.PlayInverse();
        Out("inverse start", Rt(off));
        F(40);
        Out("inverse end", Rt(off) + " done " + inverted);

        var shown = new GameObject("shown");
        shown.SetActive(false);
        var show = new GameObject("show").AddComponent<TweenActive>();
        show.target = shown;
        // The target is read right after Play with no frame run, so without a delay the activation
        // must happen inside the call itself.
        show.Play();
        Out("active at once", shown.activeSelf);
        var late = new GameObject("late");
        late.SetActive(false);
        var delayed = new GameObject("delayed").AddComponent<TweenActive>();
        delayed.target = late;
        // With a 0.5 s delay, the target is still inactive at 20 frames (0.33 s) and active at 35
        // frames (about 0.58 s).
        delayed.delay = 0.5f;
        delayed.Play();
        F(20);
        Out("delayed before", late.activeSelf);
        F(15);
        Out("delayed after", late.activeSelf);

        var hidden = new GameObject("hidden");
        var hide = Node("hide", false).AddComponent<TweenActive>();
        hide.target = hidden;
        // With IsAppear false in OnEnable mode, activating the tween's node is expected to hide
        // the target and deactivating it to show the target again, both without a frame being run.
        hide.IsAppear = false;
        hide.TweenWhen = EPlayWhen.OnEnable;
        hide.gameObject.SetActive(true);
        Out("onenable hides", hidden.activeSelf);
        hide.gameObject.SetActive(false);
        Out("ondisable shows", hidden.activeSelf);

        var started = new GameObject("started");
        started.SetActive(false);
        var start = Node("start", false).AddComponent<TweenActive>();
        start.target = started;
        // In RightNow mode, one frame after activation is enough for the target to become active.
        start.TweenWhen = EPlayWhen.RightNow;
        start.gameObject.SetActive(true);
        F(1);
        Out("rightnow active", started.activeSelf);
    }

    [Fact]
    public void TweensPlayAsTheirModeSays()
    {
        var log = GameRun.Play(PlayModes);
        Assert.Contains("manual idle=(1.00, 1.00, 1.00)", log);
        Assert.Contains("manual played=(2.00, 2.00, 2.00)", log);
        Assert.Contains("rightnow half=(1.00, 1.00, 1.00) done 0", log);
        Assert.Contains("rightnow end=(2.00, 2.00, 2.00) done 1", log);
        Assert.Contains("inverse start=(100.00, 50.00)", log);
        Assert.Contains("inverse end=(0.00, 0.00) done 1", log);
        foreach (var line in new[] { "active at once=True", "delayed before=False", "delayed after=True", "onenable hides=False", "ondisable shows=True", "rightnow active=True" })
            Assert.Contains(line, log);
        GameRun.AssertClean(log);
    }

    // ---- each tween kind in OnEnable mode: halfway, back to Original and still while disabled, End once ----
    static void OnEnableRun(TweenBase t, Func<string> value)
    {
        int done = 0;
        t.TweenWhen = EPlayWhen.OnEnable;
        t.OnCompleted = () => done++;
        t.gameObject.SetActive(true);
        // 15 frames are 0.25 s, half of the 0.5 s duration that Tween sets, so the first reading
        // is the midpoint value.
        F(15);
        string half = value();
        // After 10 disabled frames the reading is expected to be Original again, so disabling
        // resets the value and nothing moves while inactive.
        t.gameObject.SetActive(false);
        F(10);
        string off = value();
        t.gameObject.SetActive(true);
        // 40 frames (about 0.67 s) run past the duration; the final count of 1 shows the
        // interrupted first run never fired OnCompleted.
        F(40);
        // The printed line is the type name followed by the half, disabled and final readings and
        // then the completion count, separated by vertical bars.
        Out(t.GetType().Name, half + " | " + off + " | " + value() + " | " + done);
    }

    static void EachKind()
    {
        var pos = Tween<TweenPosition>("pos");
        // End (2, 0, 0) from a zero start gives (1, 0, 0) at the midpoint; every kind below is
        // checked against the same halfway rule.
        pos.End = new Vector3(2, 0, 0);
        OnEnableRun(pos, () => pos.transform.localPosition.ToString());
        var rot = Tween<TweenRotation>("rot");
        rot.End = new Vector3(0, 0, 90);
        OnEnableRun(rot, () => rot.transform.eulerAngles.ToString());
        var turned = Tween<TweenRotation>("turned");
        turned.transform.SetParent(Node("turnedParent").transform, false);
        // The parent is turned 30 degrees about z after the tween is attached, and ResetTween is
        // expected to leave the tween's local angles at zero.
        turned.transform.parent.rotation = Quaternion.Euler(0, 0, 30);
        turned.ResetTween();
        Out("turned reset", turned.transform.localEulerAngles);
        var scale = Tween<TweenScale>("scale");
        scale.End = new Vector3(2, 2, 2);
        OnEnableRun(scale, () => scale.transform.localScale.ToString());
        var size = Tween<TweenAnchorScale>("size");
        size.End = new Vector2(200, 100);
        OnEnableRun(size, () => ((RectTransform)size.transform).sizeDelta.ToString());
        var offset = Tween<TweenPositionOffset>("offset");
        offset.End = new Vector2(100, 50);
        OnEnableRun(offset, () => Rt(offset));
        var color = Tween<TweenColor>("color");
        var image = color.gameObject.AddComponent<Image>();
        // From red to blue, each channel at the halfway point is the mean of the two, giving (0.5,
        // 0, 0.5); while disabled, the image is back to red.
        color.Original = Color.red;
        color.End = new Color(0, 0, 1);
        OnEnableRun(color, () => image.color.ToString());
        var alpha = Tween<TweenGroupAlpha>("alpha");
        // The test adds no CanvasGroup itself, so this reading needs one to be on the node already
        // when it runs.
        OnEnableRun(alpha, () => alpha.GetComponent<CanvasGroup>().alpha.ToString("0.00"));
        var byObj = Tween<TweenPositionByObj>("byObj");
        byObj.OriginalObj = new GameObject("from");
        // Positions come from the two objects: halfway from (-5, 0, 0) to (5, 5, 0) is (0, 2.5,
        // 0), and the disabled reading equals the start object's position.
        byObj.OriginalObj.transform.position = new Vector3(-5, 0, 0);
        byObj.EndObj = new GameObject("to");
        byObj.EndObj.transform.position = new Vector3(5, 5, 0);
        OnEnableRun(byObj, () => byObj.transform.position.ToString());
    }

    [Fact]
    public void EachTweenRunsFromOriginalToEndAndStopsWhenDisabled()
    {
        var log = GameRun.Play(EachKind);
        Assert.Contains("TweenPosition=(1.00, 0.00, 0.00) | (0.00, 0.00, 0.00) | (2.00, 0.00, 0.00) | 1", log);
        Assert.Contains("TweenRotation=(0.00, 0.00, 45.00) | (0.00, 0.00, 0.00) | (0.00, 0.00, 90.00) | 1", log);
        Assert.Contains("turned reset=(0.00, 0.00, 0.00)", log);
        Assert.Contains("TweenScale=(1.00, 1.00, 1.00) | (0.00, 0.00, 0.00) | (2.00, 2.00, 2.00) | 1", log);
        Assert.Contains("TweenAnchorScale=(100.00, 50.00) | (0.00, 0.00) | (200.00, 100.00) | 1", log);
        Assert.Contains("TweenPositionOffset=(50.00, 25.00) | (0.00, 0.00) | (100.00, 50.00) | 1", log);
        Assert.Contains("TweenColor=RGBA(0.500, 0.000, 0.500, 1.000) | RGBA(1.000, 0.000, 0.000, 1.000) | RGBA(0.000, 0.000, 1.000, 1.000) | 1", log);
        Assert.Contains("TweenGroupAlpha=0.50 | 0.00 | 1.00 | 1", log);
        Assert.Contains("TweenPositionByObj=(0.00, 2.50, 0.00) | (-5.00, 0.00, 0.00) | (5.00, 5.00, 0.00) | 1", log);
        GameRun.AssertClean(log);
    }

    // ---- TweenNumber ----
    static void CountNumbers()
    {
        var number = Node("number").AddComponent<TweenNumber>();
        // No Text is added here, so the reading needs the TweenNumber node to carry one already.
        var text = number.GetComponent<Text>();
        text.text = "10";
        // The text starts at 10; it is still 10 after 30 frames (0.5 s) and reads 20 after 100
        // frames in all (about 1.67 s).
        number.TweenTo(20, 1f, 0.5f);
        F(30);
        Out("in delay", text.text);
        F(70);
        Out("counted", text.text);
        // This four-argument call is expected to show 5 at once, before any frame runs, and 50
        // after 40 frames.
        number.TweenTo(5, 50, 0.5f, 0f);
        Out("from", text.text);
        F(40);
        Out("to", text.text);
        number.TweenTo(0, 100, 2f, 0f);
        F(30);
        // A new target, set 30 frames into a count toward 100, must replace that count: 60 frames
        // later the text reads 7.
        number.TweenTo(7, 0.5f, 0f);
        F(60);
        Out("retargeted", text.text);
    }

    [Fact]
    public void TweenNumberCountsFromTheShownOrGivenNumber()
    {
        var log = GameRun.Play(CountNumbers);
        foreach (var line in new[] { "in delay=10", "counted=20", "from=5", "to=50", "retargeted=7" }) Assert.Contains(line, log);
        GameRun.AssertClean(log);
    }

    // ---- TweenBG, AutoDestory, EmptyForRaycast ----
    static void SmallComponents()
    {
        var bg = Node("bg").AddComponent<TweenBG>();
        // At speed 0.5, the uv x offset after 90 frames (1.5 s) is 0.5 × 1.5 = 0.75; Time.time is
        // printed alongside to show the 1.5 s elapsed.
        bg.speed = 0.5f;
        F(90);
        Out("uv", bg.image.uvRect.x.ToString("0.00") + " at " + Time.time.ToString("0.00"));
        // Disabling the node is expected to put uv x back to 0.
        bg.gameObject.SetActive(false);
        Out("uv off", bg.image.uvRect.x);

        var gone = new GameObject("gone");
        // 29 frames (about 0.483 s) stay under the 0.5 s delay and 32 frames (about 0.533 s) pass
        // it; gone == null uses Unity's overloaded equality, which is true for a destroyed object.
        gone.AddComponent<AutoDestory>().delayTime = 0.5f;
        F(29);
        Out("alive", gone != null);
        F(3);
        Out("destroyed", gone == null);

        Out("empty mesh", Node("empty").AddComponent<EmptyForRaycast>().vertexCount);
    }

    [Fact]
    public void BackgroundScrollsSelfDestroysAndEmptyGraphicHasNoMesh()
    {
        var log = GameRun.Play(SmallComponents);
        Assert.Contains("uv=0.75 at 1.50", log);
        Assert.Contains("uv off=0", log);
        Assert.Contains("alive=True", log);
        Assert.Contains("destroyed=True", log);
        Assert.Contains("empty mesh=0", log);
        GameRun.AssertClean(log);
    }

    // ---- FlowLight ----
    static void Flow()
    {
        // The node stays inactive until the sprite, the material and FlowLight are all in place,
        // so FlowLight starts with every one of them set.
        var go = Node("flow", false);
        var image = go.AddComponent<Image>();
        // The sprite covers x 128, y 64, 128 wide and 256 high in a 1024 × 512 texture, so the
        // expected rates are 128/1024 = 0.125 and 256/512 = 0.5, with offsets 128/1024 = 0.125 and
        // 64/512 = 0.125.
        image.sprite = Sprite.Create(new Texture2D(1024, 512), new Rect(128, 64, 128, 256), new Vector2(0.5f, 0.5f));
        image.material = new Material(Shader.Find("UI/Flowlight"));
        go.AddComponent<FlowLight>().speed = 1f;
        go.SetActive(true);
        var m = image.material;
        Out("rates", m.GetFloat("_WidthRate") + " " + m.GetFloat("_HeightRate") + " " + m.GetFloat("_XOffset") + " " + m.GetFloat("_YOffset"));
        float last = 0;
        int sweeps = 0;
        // 720 frames are 12 seconds; each time _MoveTime drops below the previous frame's value
        // counts as a new sweep, and more than one drop shows that the sweep repeats.
        for (int i = 0; i < 60 * 12; i++)
        {
            F(1);
            if (m.GetFloat("_MoveTime") < last) sweeps++;
            last = m.GetFloat("_MoveTime");
        }
        Out("sweeps", sweeps > 1);

        var shared = new Material(Shader.Find("UI/Flowlight"));
        // Select is lazy, and ToArray forces both images to be built. Both share one material, yet
        // the expected width rates are 512/1024 = 0.5 and 256/1024 = 0.25 per image while the
        // shared material keeps 0, so each image ends up with its own material.
        var images = new[] { new Rect(0, 0, 512, 512), new Rect(512, 0, 256, 512) }.Select(r =>
        {
            var other = Node("shared", false).AddComponent<Image>();
            other.sprite = Sprite.Create(new Texture2D(1024, 512), r, new Vector2(0.5f, 0.5f));
            other.material = shared;
            other.gameObject.AddComponent<FlowLight>();
            other.gameObject.SetActive(true);
            return other;
        }).ToArray();
        Out("own rates", string.Join(" ", images.Select(i => i.material.GetFloat("_WidthRate"))) + " shared " + shared.GetFloat("_WidthRate"));
    }

    [Fact]
    public void FlowLightMapsTheSpritesPlaceAndRepeatsItsSweep()
    {
        var log = GameRun.Play(Flow);
        Assert.Contains("rates=0.125 0.5 0.125 0.125", log);
        Assert.Contains("sweeps=True", log);
        Assert.Contains("own rates=0.5 0.25 shared 0", log);
        GameRun.AssertClean(log);
    }

    // ---- CircleShaderController ----
    static void Circle()
    {
        var canvas = Node("Canvas");
        canvas.AddComponent<Canvas>();
        // Anchors running from 0 to 1 with a zero sizeDelta stretch the rect over the whole area
        // it is laid out in.
        var rect = (RectTransform)canvas.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        var guide = Node("guide", true, canvas.transform);
        var image = guide.AddComponent<Image>();
        image.material = new Material(Shader.Find("UI/Circle"));
        var circle = guide.AddComponent<CircleShaderController>();
        var target = (RectTransform)Node("target", true, canvas.transform).transform;
        target.anchoredPosition = new Vector2(200, -300);
        // The circle is expected to centre on the target's anchored position (200, -300), start
        // with _Slider above 1000, and shrink to the radius of 80 within 90 frames (1.5 s).
        circle.SetShowGuide(target, 80);
        var m = image.material;
        Out("center", m.GetVector("_Center"));
        Out("open", m.GetFloat("_Slider") > 1000);
        F(90);
        Out("shrunk", m.GetFloat("_Slider").ToString("0"));
        // ClearCircle is expected to bring _Slider to 1 within 5 frames.
        circle.ClearCircle();
        F(5);
        Out("cleared", m.GetFloat("_Slider"));
    }

    [Fact]
    public void CircleCentresOnTheTargetAndShrinksToTheRadius()
    {
        var log = GameRun.Play(Circle);
        Assert.Contains("center=(200.00, -300.00, 0.00, 0.00)", log);
        Assert.Contains("open=True", log);
        Assert.Contains("shrunk=80", log);
        Assert.Contains("cleared=1", log);
        GameRun.AssertClean(log);
    }

    // ---- GeneratorTest ----
    static void Generate()
    {
        var map = new Texture2D(4, 4);
        // The 4 × 4 map is black except for five pixels: two main colours, each paired with a
        // colour whose channels are half of it, and one red pixel with no such partner.
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 4; y++) map.SetPixel(x, y, Color.black);
        map.SetPixel(0, 0, new Color(1, 0.6f, 0.2f));
        map.SetPixel(1, 0, new Color(0.5f, 0.3f, 0.1f));
        map.SetPixel(2, 2, new Color(0, 0.8f, 0.8f));
        map.SetPixel(3, 3, new Color(0, 0.4f, 0.4f));
        map.SetPixel(3, 2, Color.red);
        var go = new GameObject("generator");
        // The object stays inactive until Maptexure is set, so the generator reads the map on its
        // first enable; one frame is then run.
        go.SetActive(false);
        var gen = go.AddComponent<GeneratorTest>();
        gen.Maptexure = map;
        go.SetActive(true);
        F(1);
        // The assertions expect five colours in all, the two main colours with the pixel at (0, 0)
        // first, and their halves as the solve colours; red appears in neither list.
        Out("colors", gen._AllColors.Count);
        Out("main", string.Join(" ", gen._MainColor));
        Out("solve", string.Join(" ", gen._Solve));
    }

    [Fact]
    public void GeneratorReadsTheColourPairsOfItsMap()
    {
        var log = GameRun.Play(Generate);
        Assert.Contains("colors=5", log);
        Assert.Contains("main=RGBA(1.000, 0.600, 0.200, 1.000) RGBA(0.000, 0.800, 0.800, 1.000)", log);
        Assert.Contains("solve=RGBA(0.500, 0.300, 0.100, 1.000) RGBA(0.000, 0.400, 0.400, 1.000)", log);
        GameRun.AssertClean(log);
    }

    // ---- the two Spine examples ----
    static void SpineExamples()
    {
        // The camera sits 10 units behind the origin with no rotation, so the box at the origin
        // lies 10 deep and WorldToScreenPoint gives z = 10.
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().fieldOfView = 60;
        cam.transform.position = new Vector3(0, 0, -10);
        var box = new GameObject("box", typeof(BoxCollider));
        box.AddComponent<DraggableTransform>();
        // (540, 960) is the middle of a 1080 × 1920 screen, the size the screenshot test expects,
        // so the pointer starts over the box at the origin.
        Input.SetMousePosition(new Vector3(540, 960));
        F(2);
        Input.SetMouseButton(0, true);
        F(2);
        // At depth 10 the half height is 10 × tan 30° ≈ 5.77, so moving 100 px is 100 / 960 × 5.77
        // ≈ 0.60 world units on each axis; the box is expected to follow and project exactly under
        // the new pointer.
        Input.SetMousePosition(new Vector3(640, 1060));
        F(2);
        Out("dragged", cam.GetComponent<Camera>().WorldToScreenPoint(box.transform.position));
        Input.SetMouseButton(0, false);
        F(1);
        // After release, pointer moves must not move the box, so its screen point stays at (640,
        // 1060).
        Input.SetMousePosition(new Vector3(100, 100));
        F(3);
        Out("released", cam.GetComponent<Camera>().WorldToScreenPoint(box.transform.position));

        var hero = new GameObject("hero");
        var follow = new GameObject("follower").AddComponent<ConstrainedCamera>();
        follow.target = hero.transform;
        // The wanted position is the target plus the offset: the hero at (2, 0, 0) gives (2, 1,
        // -10), which lies inside min and max, so after 120 frames (2 s) the camera is there.
        follow.offset = new Vector3(0, 1, -10);
        follow.min = new Vector3(-5, 0, -20);
        follow.max = new Vector3(5, 3, 0);
        hero.transform.position = new Vector3(2, 0, 0);
        F(120);
        Out("follows", follow.transform.position);
        // The hero at (20, 10, 0) gives (20, 11, -10), which min and max clamp to (5, 3, -10); one
        // frame later x is still under 3, showing the move is smoothed, and 180 frames later the
        // camera rests at the clamp.
        hero.transform.position = new Vector3(20, 10, 0);
        F(1);
        Out("smoothed", follow.transform.position.x < 3);
        F(180);
        Out("bounded", follow.transform.position);
    }

    [Fact]
    public void SpineExamplesDragWithThePointerAndFollowWithinBounds()
    {
        var log = GameRun.Play(SpineExamples);
        Assert.Contains("dragged=(640.00, 1060.00, 10.00)", log);
        Assert.Contains("released=(640.00, 1060.00, 10.00)", log);
        Assert.Contains("follows=(2.00, 1.00, -10.00)", log);
        Assert.Contains("smoothed=True", log);
        Assert.Contains("bounded=(5.00, 3.00, -10.00)", log);
        GameRun.AssertClean(log);
    }

    // ---- ResourceManager ----
    static void LoadResources()
    {
        Host.Program.Start();
        var rm = ResourceManager.Instance;
        // Each loader takes a bare name, and the names printed are those of the loaded assets.
        Out("loaded", rm.LoadUI("MenuUI").name + " " + rm.LoadAudioClip("copy").name + " " + rm.LoadSprite("leveltile").name + " "
            + rm.LoadTexture("leveltile-2").name + " " + rm.LoadBytes("ConstStringData").name);
        // Two loads of one sprite are expected to return the same instance.
        Out("cached", ReferenceEquals(rm.LoadSprite("leveltile"), rm.LoadSprite("leveltile")));
        // These three names do not exist; the expected [Error] lines show the folders the loaders
        // prefix: Effect, Font and Animator.
        rm.LoadEffectObj("Spark");
        rm.LoadFont("Arial");
        rm.LoadAnimationClip("Pop");
        Sprite first = null, second = null;
        // The callback has not run when LoadAsync returns; after 2 frames it has run with the
        // sprite, and a second request for the same path is answered at once with that same
        // instance.
        rm.LoadAsync<Sprite>("Image/leveltile-3", s => first = s);
        Out("async at once", first != null);
        F(2);
        Out("async loaded", first != null ? first.name : "null");
        rm.LoadAsync<Sprite>("Image/leveltile-3", s => second = s);
        Out("async cached", second != null && ReferenceEquals(first, second));
        // A missing path is still answered, with null, and logs the same [Error] line.
        rm.LoadAsync<Sprite>("Image/none", s => Out("async missing", s == null));
        F(2);
        int answered = 0;
        // Two pending async requests and one synchronous Load share a path, and both callbacks are
        // still expected to run, so answered ends at 2.
        rm.LoadAsync<AudioClip>("Sound/starget", s => answered++);
        rm.LoadAsync<AudioClip>("Sound/starget", s => answered++);
        rm.Load<AudioClip>("Sound/starget");
        F(4);
        Out("both answered", answered);
        var before = rm.LoadTexture("leveltile-4");
        // UnloadAsset takes the folder path, after which the next LoadTexture returns a new
        // instance.
        rm.UnloadAsset("Image/leveltile-4");
        Out("reloaded", !ReferenceEquals(before, rm.LoadTexture("leveltile-4")));
        Host.Program.Stop();
    }

    [Fact]
    public void ResourceManagerLoadsByFolderCachesAndUnloads()
    {
        var log = GameRun.Play(LoadResources);
        Assert.Contains("loaded=MenuUI copy leveltile leveltile-2 ConstStringData", log);
        Assert.Contains("cached=True", log);
        foreach (var path in new[] { "Effect/Spark", "Font/Arial", "Animator/Pop", "Image/none" })
            Assert.Contains("[Error] " + path + " asset == null pls check the path", log);
        Assert.Contains("async at once=False", log);
        Assert.Contains("async loaded=leveltile-3", log);
        Assert.Contains("async cached=True", log);
        Assert.Contains("async missing=True", log);
        Assert.Contains("both answered=2", log);
        Assert.Contains("reloaded=True", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    // ---- ScreenShotTool, through ShareManager for the screen ----
    static void Shots()
    {
        Host.Program.Start();
        // The share is expected to log the full screen size, 1080x1920, together with the text.
        Singleton<ShareManager>.Instance.ShareImage("look");
        F(2);
        var rt = new RenderTexture(256, 128, 24);
        var tool = ScreenShotTool.Instance;
        // TakeRT on a 256 × 128 render texture is expected to give a picture of that size and to
        // leave RenderTexture.active null after 2 frames.
        tool.TakeRT(rt, null);
        F(2);
        Out("rt", tool.ScreenShotPic.width + "x" + tool.ScreenShotPic.height + " active restored " + (RenderTexture.active == null));
        Host.Program.Stop();
    }

    [Fact]
    public void ScreenShotsTakeTheScreensOrRenderTexturesSize()
    {
        var log = GameRun.Play(Shots);
        Assert.Contains("[NatShare] Share image 1080x1920 text: look", log);
        Assert.Contains("rt=256x128 active restored True", log);
        GameRun.AssertClean(log);
    }

    // ---- ConfigBase, ByteArrayTool, Notifier, CommonUtils.CanPlaceBlock ----
    class Sender : Notifier { public void Send(uint id, string text) { SendNotification(id, text); } }
    class Listener : IObserver
    {
        /// <summary>
        /// The listener asks for message 77 only; its handler prints the id and the first content
        /// item, which gives heard=77 hello.
        /// </summary>
        public List<uint> NotificationRegister() { return new List<uint> { 77 }; }
        public void NotificationHandle(uint msgID, params object[] content) { Out("heard", msgID + " " + content[0]); }
        public void OnRegister() { }
        public void OnRemove() { }
    }

    static void Utilities()
    {
        Host.Program.Start();
        var strings = ConfigManager.Instance.ConstStringData;
        // The table is expected to hold 9 entries, the first of them carrying the text asserted.
        var first = strings.GetDataList()[0];
        Out("config", strings.GetDataList().Count + " " + strings.GetData(first.id).text);
        // Adding an entry whose id is already present keeps the existing text.
        strings.AddData(new ConstStringData { id = first.id, text = "again" });
        Out("first kept", strings.GetData(first.id).text == first.text);
        // An unknown id gives null and logs an [Error] line that names the key.
        Out("missing", strings.GetData(424242) == null);

        var bytes = new ByteArrayTool();
        bytes.writeByte(1);
        bytes.writeByte(255);
        // GetAllBytes is expected to return the bytes written so far, in order, and a later call
        // also includes the 7 written after it.
        Out("bytes", string.Join(",", bytes.GetAllBytes()));
        bytes.writeByte(7);
        Out("bytes then", string.Join(",", bytes.GetAllBytes()));

        Singleton<MessageCenter>.Instance.RegisterObserver(new Listener());
        new Sender().Send(77, "hello");

        // In a level, laid out as 3 x 2 cells: a block at (0,0), a hole at (2,1), the rest empty.
        GameRun.Type("click /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/EnterGameBtn");
        var config = ScriptableObject.CreateInstance<LevelConfig>();
        config.levelMapping = new Vector2(3, 2);
        config.AllGridInfo = new[] { 16, 0, 0, 0, 0, -2 };
        MyGameManager.Instance.GetCurrentLevel().StartLevel(config);
        var cells = new List<string>();
        // x from -1 to 3 and y from -1 to 2 add a ring of cells around the 3 × 2 grid; the
        // expected free list holds only the four empty inside cells, so outside cells, the block
        // and the hole all count as not placeable.
        for (int x = -1; x <= 3; x++)
            for (int y = -1; y <= 2; y++)
                if (CommonUtils.CanPlaceBlock(new List<PositionInfo> { new PositionInfo { x = x, y = y } })) cells.Add(x + "," + y);
        Out("free", string.Join(" ", cells));
        // A group is placeable only if every one of its cells is free: (1, 0) and (1, 1) both are,
        // but (0, 0) holds the block.
        Out("all free", CommonUtils.CanPlaceBlock(new List<PositionInfo> { new PositionInfo { x = 1, y = 0 }, new PositionInfo { x = 1, y = 1 } }));
        Out("one taken", CommonUtils.CanPlaceBlock(new List<PositionInfo> { new PositionInfo { x = 0, y = 1 }, new PositionInfo { x = 0, y = 0 } }));
        Host.Program.Stop();
    }

    [Fact]
    public void ConfigBytesNotifierAndPlacementWork()
    {
        var log = GameRun.Play(Utilities);
        Assert.Contains("config=9 No moves left. Try again!", log);
        Assert.Contains("first kept=True", log);
        Assert.Contains("missing=True", log);
        Assert.Contains("[Error] can't find ConstStringDataConfig data by key = 424242", log);
        Assert.Contains("bytes=1,255", log);
        Assert.Contains("bytes then=1,255,7", log);
        Assert.Contains("heard=77 hello", log);
        Assert.Contains("free=0,1 1,0 1,1 2,0", log);
        Assert.Contains("all free=True", log);
        Assert.Contains("one taken=False", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    // ---- rules: TweenBase applies ease, delay and loops only when set ----
    static void BaseRules()
    {
        var plain = Tween<TweenPosition>("plain");
        plain.End = new Vector3(1, 0, 0);
        // LoopTime 3 is set without IsLoop; the assertions expect one completion and no playing
        // after 3 s, so a loop count alone does not repeat the tween.
        plain.LoopTime = 3;
        var eased = Tween<TweenPosition>("eased");
        eased.End = new Vector3(1, 0, 0);
        // InQuad at half time gives 0.5² = 0.25, against 0.50 for the linear tween.
        eased.EaseType = Ease.InQuad;
        var delayed = Tween<TweenPosition>("delayed");
        delayed.End = new Vector3(1, 0, 0);
        // With a 0.5 s delay the position is still 0 at 0.25 s and reaches 0.50 at 0.75 s, a
        // quarter second into its 0.5 s run.
        delayed.Delay = 0.5f;
        var looped = Tween<TweenPosition>("looped");
        looped.End = new Vector3(1, 0, 0);
        // An endless Restart loop never calls OnCompleted: after 180 frames (3 s) the count is 0
        // and the tweener is still playing.
        looped.IsLoop = true;
        looped.LoopType = LoopType.Restart;
        int plainDone = 0, loopDone = 0;
        plain.OnCompleted = () => plainDone++;
        looped.OnCompleted = () => loopDone++;
        foreach (var t in new TweenBase[] { plain, eased, delayed, looped })
        {
            t.gameObject.SetActive(true);
            // Each tween is activated and then restarted, so all four start on the same frame.
            t.ResetToPlay();
        }
        F(15);
        Out("half", plain.transform.localPosition.x.ToString("0.00") + " " + eased.transform.localPosition.x.ToString("0.00") + " " + delayed.transform.localPosition.x.ToString("0.00"));
        F(30);
        Out("after", plain.transform.localPosition.x.ToString("0.00") + " " + plainDone + " " + delayed.transform.localPosition.x.ToString("0.00"));
        F(135);
        Out("loop", loopDone + " " + looped.Tweener.IsPlaying() + " " + plain.Tweener.IsPlaying());
    }

    [Fact]
    public void TweenBaseAppliesEaseDelayAndLoopsOnlyWhenSet()
    {
        var log = GameRun.Play(BaseRules);
        Assert.Contains("half=0.50 0.25 0.00", log);
        Assert.Contains("after=1.00 1 0.50", log);
        Assert.Contains("loop=0 True False", log);
        GameRun.AssertClean(log);
    }

    // ---- rules: LevelColors' solve colour, IsSameOrSubclassOf ----
    [Fact]
    public void LevelColorsSolveIsHalfwayToBlackWithinATenth()
    {
        // Solve halves each colour channel and keeps alpha: (1, 0.6, 0.2) gives (0.5, 0.3, 0.1).
        var colors = new LevelColors(new Color(1, 0.6f, 0.2f, 1));
        Assert.Equal(new Color(0.5f, 0.3f, 0.1f, 1).ToString(), colors.Solve.ToString());
        // Every channel of this colour is 0.05 off Solve, and it is accepted even though its alpha
        // is 0; a red channel 0.1 off is rejected, and so is the start colour.
        Assert.True(colors.IsSolve(new Color(0.55f, 0.35f, 0.05f, 0)));
        Assert.False(colors.IsSolve(new Color(0.6f, 0.3f, 0.1f)));
        Assert.False(colors.IsSolve(colors.Start));
    }

    static void SubclassCheck()
    {
        var image = Node("image").AddComponent<Image>();
        // An Image passes as Image and as its base Graphic but not as Text, and a null component
        // gives False.
        Out("is", image.IsSameOrSubclassOf<Image>() + " " + image.IsSameOrSubclassOf<Graphic>() + " " + image.IsSameOrSubclassOf<Text>() + " " + ((Component)null).IsSameOrSubclassOf<Image>());
    }

    [Fact]
    public void IsSameOrSubclassOfIsATypeTest()
    {
        Assert.Contains("is=True True False False", GameRun.Play(SubclassCheck));
    }
}
