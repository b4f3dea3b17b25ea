// The scene that the engine would load: every script of src/ on its object with the fields the
// inspector would hold, the prefabs and the level data. Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Outfit7.Sdk;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole game as one object tree under a single root, wiring every script either by
/// direct assignment or by name through Set. Program then drives it with Wait, which steps fixed
/// 1/60 s frames, and reads it back with Screen, which turns the visible state into text.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Public so that callers can reach the main scripts without searching the tree by name.
    /// </summary>
    public GameManager GameManager;
    public AudioManager AudioManager;
    public ScoreManager ScoreManager;
    public UIManager UIManager;
    public TutorialManager TutorialManager;
    public IndicatorManager IndicatorManager;
    public ButtonOnClick Buttons;
    public PlayerController Player;
    public Camera Camera;

    /// <summary>
    /// Find and Active search only from this object down, so objects that are not parented under it
    /// are never listed.
    /// </summary>
    GameObject root;
    /// <summary>
    /// Kept so the constructor can make the first live segment after the root is active, and
    /// BuildWorld hands the same object to the spawner.
    /// </summary>
    GameObject segmentPrefab;
    /// <summary>
    /// Created in BuildMenus and filled further in BuildInGame, so BuildMenus has to run first.
    /// </summary>
    NarrowScreensUIMan narrow;
    /// <summary>
    /// Each source made by Source, in creation order; TakeSounds drains their one-shots and Screen
    /// lists the playing ones as music.
    /// </summary>
    List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Wait adds a fixed 1/60 per frame, so Screen shows real time whatever Time.timeScale is.
    /// </summary>
    float realTime;

    /// <summary>
    /// Builds the scene inactive, sets every field, then activates it so that Awake runs in
    /// order, GameManager first.
    /// </summary>
    public GameScene(float aspect)
    {
        Host.Unload(typeof(GameManager), typeof(NativeInterface));
        root = new GameObject("Scene");
        root.SetActive(false);

        GameManager = Add<GameManager>("GameManager", root);
        AudioManager = Add<AudioManager>("AudioManager", root);
        ScoreManager = Add<ScoreManager>("ScoreManager", root);
        UIManager = Add<UIManager>("UIManager", root);
        TutorialManager = Add<TutorialManager>("TutorialManager", root);
        Buttons = Add<ButtonOnClick>("Buttons", root);
        Player = Add<PlayerController>("Player", root);
        Camera = Add<Camera>("Main Camera", root);
        // The Camera stub's Camera.main looks the camera up by this tag, so without it Camera.main
        // gives null.
        Camera.gameObject.tag = "MainCamera";
        Camera.aspect = aspect;
        Camera.transform.position = new Vector3(2, 0, -10);
        // Adding this before the root is activated lets it wake together with the other scripts
        // rather than on its own.
        Camera.gameObject.AddComponent<cameraFollow>().player = Player.transform;

        // The order matters: BuildMenus creates narrow before BuildInGame sets more fields on it,
        // and BuildWorld needs Camera and Player, which are already assigned above.
        BuildPrefabsAndLevels();
        BuildMenus();
        BuildInGame();
        BuildAudio();
        BuildWorld();

        root.SetActive(true);
        // The scene's first ground segment, woken once the camera it looks for is there.
        UnityEngine.Object.Instantiate(segmentPrefab);
    }

    void BuildPrefabsAndLevels()
    {
        GameManager.AudioManager = AudioManager;
        GameManager.ScoreManager = ScoreManager;
        // The array order is the one the wave comment below uses: index 0 is orange, 1 is blue and
        // 2 is orange then blue.
        GameManager.EnemyPrefabs = new[]
        {
            EnemyPrefab("OrangeEnemy", AttackType.orange, AttackType.none),
            EnemyPrefab("BlueEnemy", AttackType.blue, AttackType.none),
            EnemyPrefab("OrangeBlueEnemy", AttackType.orange, AttackType.blue),
        };
        // 0 orange, 1 blue, 2 orange then blue on the half beat, -1 an empty slot.
        GameManager.EasyMode = new[] { Wave(8, 0), Wave(12, 1), Wave(16, 0, 1, 2), Wave(22, 1, -1, 0) };
        // Compared with EasyMode, each wave after the first starts sooner and the later waves hold
        // more slots, for example the third wave has three slots at beat 16 in easy mode and four
        // at beat 14 here.
        GameManager.HardMode = new[] { Wave(8, 0), Wave(11, 1), Wave(14, 0, 2, 1, 0), Wave(20, 2, -1, 1, 2) };
    }

    /// <summary>
    /// The params list lets the slots be written inline: Wave(22, 1, -1, 0) gives startBeat 22 and
    /// enemies {1, -1, 0}.
    /// </summary>
    static WaveStruct Wave(int startBeat, params int[] enemies)
    {
        return new WaveStruct { startBeat = startBeat, enemies = enemies };
    }

    static GameObject EnemyPrefab(string name, AttackType attack, AttackType midAttack)
    {
        // A prefab carries an Animator on its root.
        GameObject prefab = Host.Prefab(name, typeof(Animator));
        prefab.tag = "Enemy";
        Enemy enemy = prefab.AddComponent<Enemy>();
        enemy.BaseScore = 100;
        // These two go through Set, which also reaches non-public fields. Single-colour enemies
        // get AttackType.none as their mid-beat attack.
        Set(enemy, "AttackType", attack, "MidAttackType", midAttack);
        enemy.animHolder = prefab.GetComponent<Animator>();
        // Each of these is a separate child made by PrefabChild, so the model's Animator is a
        // different component from animHolder on the prefab root.
        enemy.animModel = PrefabChild<Animator>("Model", prefab);
        enemy.noteParticles = PrefabChild<ParticleSystem>("NoteParticles", prefab);
        enemy.starsParticles = PrefabChild<ParticleSystem>("StarsParticles", prefab);
        enemy.normalParticles = PrefabChild<ParticleSystem>("NormalParticles", prefab);
        return prefab;
    }

    void BuildMenus()
    {
        UIManager ui = UIManager;
        GameObject menu = ui.mainMenuCanvas = NewCanvas("MainMenuCanvas");
        ui.mainMenuHighscoreText = Add<Text>("HighscoreText", menu);
        Text latency = Add<Text>("LatencyText", menu);
        Image toggle = Add<Image>("ToggleButton", menu);
        // Screen shows the toggle's current sprite name on its canvases line.
        Set(Buttons, "ToggleButton", toggle, "EasySprite", new Sprite { name = "EasySprite" }, "HardSprite", new Sprite { name = "HardSprite" });
        Set(AudioManager, "CurLatency", latency);

        MenuBackground background = Add<MenuBackground>("MenuBackground", menu);
        Set(background, "Image1", UI("Image1", background.gameObject), "Image2", UI("Image2", background.gameObject), "MenuCanvas", menu.GetComponent<Canvas>());
        GlowRotate glows = Add<GlowRotate>("Glow", menu);
        glows.Glow1 = UI("Glow1", glows.gameObject).transform;
        glows.Glow2 = UI("Glow2", glows.gameObject).transform;

        // This is parented to root, not to the menu canvas. It collects transforms from both the
        // menu and the in-game canvas.
        narrow = Add<NarrowScreensUIMan>("NarrowScreens", root);
        Set(narrow, "AntImage", UI("AntImage", menu).transform, "Glow", glows.transform, "PlayGameButton", UI("PlayGameButton", menu).transform,
            "SettingsButton", UI("SettingsButton", menu).transform, "CalibrateButton", UI("CalibrateButton", menu).transform,
            "HighScoreText", ui.mainMenuHighscoreText.transform, "ToggleButton", toggle.transform);

        ui.settingsCanvas = NewCanvas("SettingsCanvas");
        ui.calibrateCanvas = NewCanvas("CalibrateCanvas");
        ui.calibrateText = Add<Text>("CalibrateText", ui.calibrateCanvas);
        ui.calibrationDoneCanvas = NewCanvas("CalibrationDoneCanvas");
        ui.calibrateDoneText = Add<Text>("CalibrateDoneText", ui.calibrationDoneCanvas);
        // These objects' names, HomeButton and RetryButton, are in Screen's list of shown objects.
        Set(AudioManager, "EndCalibrationHomeButton", UI("HomeButton", ui.calibrationDoneCanvas), "EndCalibrationRetryButton", UI("RetryButton", ui.calibrationDoneCanvas));
        ui.pausedGameCanvas = NewCanvas("PausedGameCanvas");
        ui.gameWonCanvas = NewCanvas("GameWonCanvas");
        ui.gameWonText = Add<Text>("GameWonText", ui.gameWonCanvas);
        ui.gameWonScoreText = Add<Text>("GameWonScoreText", ui.gameWonCanvas);
        ui.gameWonHighscoreText = Add<Text>("GameWonHighscoreText", ui.gameWonCanvas);
    }

    void BuildInGame()
    {
        UIManager ui = UIManager;
        GameObject inGame = ui.inGameCanvas = NewCanvas("InGameCanvas");
        ui.inGameScoreText = Add<Text>("ScoreText", inGame);
        // The score Animator sits on the score text's own object.
        Set(ui, "scoreAnim", ui.inGameScoreText.gameObject.AddComponent<Animator>());
        GameObject captions = UI("ScoreCaptions", inGame);
        // UIManager holds this caption as a GameObject and the other three as Images.
        ui.ScoreCaptionPerfect = Caption("CaptionPerfect", captions).gameObject;
        ui.ScoreCaptionGroovy = Caption("CaptionGroovy", captions);
        ui.ScoreCaptionTotally = Caption("CaptionTotally", captions);
        ui.ScoreCaptionSweet = Caption("CaptionSweet", captions);
        ui.glowTile = Host.Prefab("GlowTile");
        ui.glowTile.tag = "GlowTile";

        IndicatorManager = Add<IndicatorManager>("IndicatorManager", inGame);
        GameObject indicator = UI("Indicator", IndicatorManager.gameObject);
        GameObject glow = UI("IndicatorGlow", IndicatorManager.gameObject);
        // Starts hidden. Screen reports it as the blue or orange glow, judged by the Image colour
        // that IndicatorManager sets.
        glow.SetActive(false);
        GameObject bar = Host.Prefab("Bar", typeof(RectTransform), typeof(Image));
        // With these colours Screen's test of blue over red tells them apart: orange has b 0 and r
        // 1, and blue has b 1 and r 0.
        Set(IndicatorManager, "barPrefab", bar, "indicator", indicator, "indicatorCanvas", inGame, "barPool", UI("BarPool", IndicatorManager.gameObject),
            "glow", glow, "glowImage", glow.AddComponent<Image>(), "orange", new Color(1, 0.5f, 0), "blue", new Color(0, 0.5f, 1),
            "anim", indicator.AddComponent<Animator>());
        // These fields are added to the same narrow instance that BuildMenus filled.
        Set(narrow, "PauseGameButton", UI("PauseButton", inGame).transform, "Indicator", indicator.transform,
            "ScoreCaptions", captions.transform, "InGameScoreText", ui.inGameScoreText.transform);

        TutorialManager tutorial = TutorialManager;
        Set(tutorial, "AudioManager", AudioManager);
        // Each field name equals its object's name. The Animation has no clip, so by the Animation
        // stub it counts as playing until it is stopped.
        foreach (string count in new[] { "Count3", "Count2", "Count1", "CountPress" })
            Set(tutorial, count, Hidden(Add<Animation>(count, inGame).gameObject));
        Set(tutorial, "LeftArrow", Hidden(Add<ArrowBehaviour>("LeftArrow", inGame).gameObject), "RightArrow", Hidden(Add<ArrowBehaviour>("RightArrow", inGame).gameObject));
        // The field names StartText_1 and StartText_2 differ from the object names StartText1 and
        // StartText2, and Find needs the object names.
        Set(tutorial, "StartText_1", HiddenText("StartText1", inGame, "Hit each enemy on the beat."),
            "StartText_2", HiddenText("StartText2", inGame, "Orange button for orange enemies, blue for blue."),
            "FinalText", HiddenText("FinalText", inGame, "Now keep the groove going!"));
    }

    void BuildAudio()
    {
        AudioManager audio = AudioManager;
        // The number of samples that calibration takes, set here as the inspector would set it.
        audio.numOfCalibrateSamples = 4;
        // Each source is a child of AudioManager whose clip has the source's own name, for example
        // MainTrack plays a clip named MainTrack.
        audio.MainTrackAS = Source("MainTrack");
        audio.DrumsMainAndMultiplier2and3AS = Source("DrumsMainAndMultiplier2and3");
        audio.DrumsFeverMultiplier2AS = Source("DrumsFeverMultiplier2");
        audio.DrumsFeverMultiplier3AS = Source("DrumsFeverMultiplier3");
        audio.DrumsFeverMultiplier4and5AS = Source("DrumsFeverMultiplier4and5");
        audio.GameOverPartAS = Source("GameOverPart");
        audio.CalibrationTrackAS = Source("CalibrationTrack");
        audio.SFXsource = Source("SFX");
        audio.ScoreCaptionAS = Source("ScoreCaption");
        audio.ButtonClickBackAC = Clip("ButtonClickBack");
        audio.ButtonClickForwardAC = Clip("ButtonClickForward");
        audio.EnemyAttackHighAC = Clip("EnemyAttackHigh");
        audio.EnemyAttackLowAC = Clip("EnemyAttackLow");
        audio.EnterFeverModeAC = Clip("EnterFeverMode");
        audio.ExitFeverModeAC = Clip("ExitFeverMode");
        // One clip per caption, each named like its caption object.
        audio.ScoreCaptionClipsPerfect = new[] { Clip("CaptionPerfect") };
        audio.ScoreCaptionClipsGroovy = new[] { Clip("CaptionGroovy") };
        audio.ScoreCaptionClipsTotally = new[] { Clip("CaptionTotally") };
        audio.ScoreCaptionClipsSweet = new[] { Clip("CaptionSweet") };
    }

    void BuildWorld()
    {
        // A child of Player. Screen prints its local x as the ant model x.
        GameObject ant = Add<Animator>("AntModel", Player.gameObject).gameObject;
        Set(Player, "AntModel", ant);

        // Ten units a segment; its first child marks where the next one starts.
        GameObject segment = Host.Prefab("GroundSegment", typeof(BoxCollider2D));
        // Screen collects the live segments by this tag.
        segment.tag = "groundSegment";
        BoxCollider2D box = segment.GetComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(10, 1);
        // A size of 10 by 1 with offset (5, 0) makes the box cover x from the segment's position
        // to 10 past it, for example 0 to 10 for a segment at x 0.
        box.offset = new Vector2(5, 0);
        // A GameObject already has a Transform, so PrefabChild fetches it rather than adding one,
        // and this places the child at local x 10.
        PrefabChild<Transform>("NextSegmentStart", segment).localPosition = new Vector3(10, 0);
        BuildSegment build = segment.AddComponent<BuildSegment>();
        build.groundModule = new[] { Host.Prefab("GroundModule1"), Host.Prefab("GroundModule2") };
        build.backgroundModule = new[] { Host.Prefab("BackgroundModule1"), Host.Prefab("BackgroundModule2") };
        segment.AddComponent<BackgroundDestroyer>();
        segmentPrefab = segment;

        // The spawner rides with the camera, just past the right edge of the view.
        BackgroundSpawner spawner = Add<BackgroundSpawner>("BackgroundSpawner", Camera.gameObject);
        // With the camera at (2, 0, -10) this puts the spawner at world x 8 and z 0. At aspect
        // 9/16 and orthographic size 5, half the view is about 2.8 wide, so the view's right edge
        // is near x 4.8.
        spawner.transform.localPosition = new Vector3(6, 0, 10);
        BoxCollider2D trigger = spawner.gameObject.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        // A tall, thin trigger: 1 wide and 10 high.
        trigger.size = new Vector2(1, 10);
        spawner.groundSegment = segment;
        // The same segment prefab goes to both the public field and, by name, to
        // referenceBgSegment.
        Set(spawner, "referenceBgSegment", segment);

        parallaxScroll near = Add<parallaxScroll>("Parallax1", root, true);
        parallaxScroll far = Add<parallaxScroll>("Parallax2", root, true);
        // Both layers are 12 by 10 and far starts at x 12, so they sit edge to edge. Each one
        // names the other as nextBg on the next lines.
        near.GetComponent<RectTransform>().sizeDelta = far.GetComponent<RectTransform>().sizeDelta = new Vector2(12, 10);
        far.transform.position = new Vector3(12, 0);
        near.nextBg = far.gameObject;
        far.nextBg = near.gameObject;
    }

    GameObject NewCanvas(string name)
    {
        // Passing rect forces a RectTransform, since Canvas is outside the UnityEngine.UI
        // namespace and root has no RectTransform.
        GameObject canvas = Add<Canvas>(name, root, true).gameObject;
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        return canvas;
    }

    /// <summary>
    /// A caption image whose animation plays a blank one-second clip, so it ends by itself.
    /// </summary>
    Image Caption(string name, GameObject parent)
    {
        Image image = Add<Image>(name, parent);
        // By the Animation stub, the caption counts as playing for one second of scaled time after
        // Play. Screen lists it as shown only while it plays.
        image.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "CaptionClip", length = 1 };
        return image;
    }

    GameObject HiddenText(string name, GameObject parent, string text)
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        // The text is set before the object is hidden. The hidden object is returned so the call
        // can stand directly as a value inside Set.
        return Hidden(t.gameObject);
    }

    static GameObject Hidden(GameObject go)
    {
        // Returns the same object so it can be used inline, as the tutorial calls in BuildInGame
        // do.
        go.SetActive(false);
        return go;
    }

    AudioSource Source(string name)
    {
        AudioSource source = Add<AudioSource>(name, AudioManager.gameObject);
        source.clip = Clip(name);
        // Registered so that TakeSounds drains this source's one-shots and Screen can list it as
        // music.
        sources.Add(source);
        return source;
    }

    static AudioClip Clip(string name)
    {
        // A blank clip that carries only its name, which is what TakeSounds and Screen report.
        return new AudioClip { name = name };
    }

    static GameObject UI(string name, GameObject parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the child's local values as they were made instead of adjusting them
        // to hold its world position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Adds a component on a new child, parented before the component exists so that it wakes
    /// with the scene, not before.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool rect = false) where T : Component
    {
        // A UI object is made when asked for, when T is a UnityEngine.UI type such as Text or
        // Image, or when the parent already has a RectTransform. So Add<Animation>("Count3",
        // inGame) gets one, while an AudioSource under AudioManager does not.
        bool ui = rect || typeof(T).Namespace == "UnityEngine.UI" || parent.transform is RectTransform;
        GameObject go = ui ? UI(name, parent) : new GameObject(name);
        // UI has already parented the UI objects, so only plain objects are parented here.
        if (!ui)
            go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static T PrefabChild<T>(string name, GameObject prefab) where T : Component
    {
        GameObject go = Host.Prefab(name);
        go.transform.SetParent(prefab.transform, false);
        // A GameObject already has a Transform, so that type is fetched rather than added.
        return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>
    /// Sets serialized fields by name, as the inspector does: name, value, name, value...
    /// </summary>
    static void Set(object target, params object[] namesAndValues)
    {
        // Arguments come in name and value pairs. An odd count fails on the last index, and a name
        // with no matching field leaves f null, so SetValue throws. GetField with these flags does
        // not return private fields declared in a base class.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            FieldInfo f = target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, namesAndValues[i + 1]);
        }
    }

    /// <summary>
    /// Runs frames of 1/60 s for that many seconds.
    /// </summary>
    public void Wait(float seconds)
    {
        // Seconds are rounded to whole frames, so Wait(0.5) runs 30 frames, Wait(0.005) runs none,
        // and a negative time runs none.
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(1f / 60f);
            // Each frame adds 1/60 s here, whatever the time scale.
            realTime += 1f / 60f;
        }
    }

    public GameObject Find(string name)
    {
        // Search is depth first, parents before children, so the first object with a duplicate
        // name wins. The result is null if no object has the name.
        return FindAll(root).FirstOrDefault(go => go.name == name);
    }

    static IEnumerable<GameObject> FindAll(GameObject go)
    {
        // Inactive objects are included. Callers filter them with activeSelf or activeInHierarchy.
        yield return go;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            foreach (GameObject child in FindAll(go.transform.GetChild(i).gameObject))
                yield return child;
        }
    }

    public IEnumerable<T> Active<T>() where T : Component
    {
        // Only objects active in the whole hierarchy are kept, and for each one only the first
        // component of type T is taken.
        return FindAll(root).Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).Where(c => c != null);
    }

    /// <summary>
    /// The sounds played as one-shots since the last call.
    /// </summary>
    public List<string> TakeSounds()
    {
        List<string> sounds = new List<string>();
        foreach (AudioSource source in sources)
        {
            // Results come grouped by source in creation order, not in the order the sounds were
            // played across sources.
            sounds.AddRange(source.oneShots.Select(c => c.name));
            // Clearing the list means each call reports only sounds played since the previous
            // call.
            source.oneShots.Clear();
        }
        return sounds;
    }

    public string Screen()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine($"time {realTime:0.000} s, time scale {Time.timeScale}");
        UIManager ui = UIManager;
        // On the next line these canvases are filtered by activeSelf, so a canvas counts even if
        // one of its parents is inactive.
        GameObject[] canvases = { ui.mainMenuCanvas, ui.inGameCanvas, ui.pausedGameCanvas, ui.gameWonCanvas, ui.settingsCanvas, ui.calibrateCanvas, ui.calibrationDoneCanvas };
        s.AppendLine("canvases: " + string.Join(", ", canvases.Where(c => c.activeSelf).Select(c => c.name)) + "; toggle " + Find("ToggleButton").GetComponent<Image>().sprite.name);
        foreach (Text text in Active<Text>())
            s.AppendLine($"  {text.gameObject.name}: {text.text.Replace("\n", " ")}");
        string[] shown = { "Count3", "Count2", "Count1", "CountPress", "LeftArrow", "RightArrow", "IndicatorGlow", "CaptionPerfect", "CaptionGroovy", "CaptionTotally", "CaptionSweet", "HomeButton", "RetryButton" };
        Color glow = Find("IndicatorGlow").GetComponent<Image>().color;
        Transform pool = Find("BarPool").transform;
        // Active bars are counted, then halved with integer division, so 5 active bars are printed
        // as 2 pairs.
        int bars = Enumerable.Range(0, pool.childCount).Count(i => pool.GetChild(i).gameObject.activeSelf);
        // An object counts as shown when it is active in the hierarchy and either has no Animation
        // or its Animation is playing.
        s.AppendLine("shown: " + string.Join(", ", shown.Select(Find).Where(go => go.activeInHierarchy && go.GetComponent<Animation>()?.isPlaying != false)
            .Select(go => go.name == "IndicatorGlow" ? (glow.b > glow.r ? "blue glow" : "orange glow") : go.name)) + $"; bar pairs {bars / 2}");
        Enemy enemy = GameManager.GetCurrentEnemy();
        s.AppendLine("enemy: " + (enemy == null ? "none" : enemy.GetAttackType() + (enemy.GetMidAttackType() == AttackType.none ? "" : " then " + enemy.GetMidAttackType())));
        // By the AudioSource stub, isPlaying is false while paused, so paused tracks drop out of
        // this list.
        s.AppendLine("music: " + string.Join(", ", sources.Where(a => a.isPlaying).Select(a => a.gameObject.name)));
        // This drains the one-shot lists, so any separate call to TakeSounds competes with Screen
        // for the same sounds.
        s.AppendLine("sounds: " + string.Join(", ", TakeSounds()));
        s.AppendLine($"sdk: splash {NativeInterface.SplashScreen.Progress}{(NativeInterface.SplashScreen.Hidden ? " hidden" : "")}, settings {(NativeInterface.AppSettings.SettingsShown ? "shown" : "not shown")}, sfx {(GameManager.O7VesselInterface.Application.GetSfxEnabled() ? "on" : "off")}");
        s.AppendLine($"player x {Player.transform.position.x:0.00}");
        // Segment positions are sorted by x, so the order printed does not depend on creation
        // order.
        string segments = string.Join(" ", GameObject.FindGameObjectsWithTag("groundSegment").Select(g => g.transform.position.x).OrderBy(x => x).Select(Number));
        s.AppendLine($"scenery: segments {segments}; parallax {Number(X("Parallax1"))} {Number(X("Parallax2"))}; menu background {Number(X("MenuBackground"))}; "
            + $"glows {Number(Find("Glow1").transform.eulerAngles.z)} {Number(Find("Glow2").transform.eulerAngles.z)}");
        RectTransform antImage = Find("AntImage").GetComponent<RectTransform>();
        Vector2 pause = Find("PauseButton").GetComponent<RectTransform>().anchoredPosition;
        string layout = NarrowScreensUIMan.UsingIPhoneX ? "iPhone X" : NarrowScreensUIMan.UsingS8 ? "S8" : "normal";
        s.Append($"layout: {layout}; ant image {Number(antImage.sizeDelta.x)}x{Number(antImage.sizeDelta.y)} at {Number(antImage.localPosition.x)},{Number(antImage.localPosition.y)}; "
            + $"pause button {Number(pause.x)},{Number(pause.y)}; ant model x {Number(Find("AntModel").transform.localPosition.x)}");
        return s.ToString();
    }

    /// <summary>
    /// Uses the world x position.
    /// </summary>
    float X(string name) => Find(name).transform.position.x;

    /// <summary>
    /// Invariant culture keeps '.' as the decimal point on any machine. The "0.#" format prints
    /// 12.34 as 12.3 and 5 as 5.
    /// </summary>
    static string Number(float value) => value.ToString("0.#", CultureInfo.InvariantCulture);
}
