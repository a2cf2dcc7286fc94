// The host's part, played here in place of the Unity engine: builds each scene in code with the
// objects and fields its scripts use (as a scene file would), runs frames, feeds input and
// prints the screen. No game logic. Art and audio are blank named placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// Objects made by Ui(). Show lists the active ones that have no Text. The list is cleared only
    /// by non-additive builds, so the level layout added to Main keeps Main's UI.
    /// </summary>
    static readonly List<GameObject> ui = new List<GameObject>();
    /// <summary>
    /// Maps each Press-made object to its handler. The press step looks buttons up here by name, in
    /// insertion order, since names such as restart, map and exit repeat across menus.
    /// </summary>
    static readonly Dictionary<GameObject, Action> buttons = new Dictionary<GameObject, Action>();

    public static int Main(string[] args)
    {
        var rest = args.ToList();
        string save = ".";
        int width = 480, height = 800;
        // Consumes leading "--name value" pairs. For example, "--save out --screen 720x1280 Main
        // click:240,400" gives save "out", a 720x1280 screen and rest [Main, click:240,400]. An
        // unknown option breaks out and stays at the front, so the check below prints usage.
        while (rest.Count > 1 && rest[0].StartsWith("--"))
        {
            if (rest[0] == "--save") save = rest[1];
            else if (rest[0] == "--screen") { var wh = rest[1].Split('x'); width = int.Parse(wh[0]); height = int.Parse(wh[1]); }
            else break;
            rest.RemoveRange(0, 2);
        }
        // Also catches a lone trailing option such as "--save" with no value, which the loop
        // leaves in place because it needs two entries.
        if (rest.Count == 0 || rest[0].StartsWith("--"))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- [--save DIR] [--screen WxH] SCENE STEP...");
            return 2;
        }
        Start(save, rest[0], width, height);
        Console.Write(Show());
        foreach (var step in rest.Skip(1))
        {
            // Once a script has called Application.Quit, the remaining steps are skipped.
            if (Application.quitRequested) break;
            Console.WriteLine("> " + step);
            Step(step);
            Console.Write(Show());
        }
        if (Application.quitRequested) Console.WriteLine("the game asked to quit");
        return 0;
    }

    /// <summary>
    /// Reset comes first, so Start can be called again on a fresh engine. The builder must be set
    /// before LoadLevel, because LoadLevel only queues the load; Frame then builds the scene and
    /// gives it its first frame.
    /// </summary>
    public static void Start(string save, string scene, int width = 480, int height = 800)
    {
        Host.Reset();
        UnityEngine.Screen.width = width;
        UnityEngine.Screen.height = height;
        Application.persistentDataPath = save;
        // Created up front so the save file under persistentDataPath has a folder to go in.
        System.IO.Directory.CreateDirectory(save);
        Host.sceneBuilder = Build;
        Application.LoadLevel(scene);
        Frame();
    }

    // One step, then a frame (wait:N runs N frames).
    public static void Step(string step)
    {
        // Splits "click:240,400" into kind "click" and arg "240,400". A bare "hit" gives arg "".
        var kind = step.Split(':')[0];
        var arg = step.Substring(kind.Length).TrimStart(':');
        // Read before the switch; the hit, goal and coin steps act on it directly instead of going
        // through input.
        var game = MainController.mainController;
        switch (kind)
        {
            case "wait":
                // Runs N-1 frames here plus the one at the end of Step, so wait:3 gives three
                // frames. wait:1 and wait:0 both give one.
                for (int i = int.Parse(arg); i > 1; i--) Frame();
                break;
            case "click":
            case "uiclick":
                // Screen pixels with the origin at the bottom left, parsed with the invariant
                // culture so "1.5" always means one and a half. uiclick also flags the click as
                // over UI for EventSystem.
                var xy = arg.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                Input.Click(xy[0], xy[1], kind == "uiclick");
                break;
            // The name must match the KeyCode member exactly; Enum.Parse is case-sensitive here.
            case "key": Input.Press(Enum.Parse<KeyCode>(arg)); break;
            case "press":
                // Picks the first registered button with this name that is active in the hierarchy
                // and interactable. Its handler is called directly, with no click or frame in
                // between.
                var button = buttons.Keys.FirstOrDefault(b => b.name == arg && b.activeInHierarchy && b.GetComponent<Button>().interactable);
                if (button == null) Console.WriteLine("  no button " + arg + " shown");
                else buttons[button]();
                break;
            case "hit": game.ProcessDamage(); break;
            case "goal": game.CompleteLevel(); break;
            // Adds one multiple of gameSaveData.obfCoins to coinsCollected; a new game from
            // ProcessDataStorage sets that factor to 13.
            case "coin": game.coinsCollected += game.gameSaveData.obfCoins; break;
            // An unknown step throws and ends the run.
            default: throw new ArgumentException("unknown step: " + step);
        }
        Frame();
    }

    // A frame; what a scene load in it builds gets its first frame too.
    static void Frame()
    {
        // loads starts at -1, so at least one frame runs. The loop repeats while a frame performed
        // a scene load. A newly built scene therefore gets its Awake, Start and Update within the
        // same step, and chained loads (for example an additive load queued by the new scene) keep
        // it going until a frame loads nothing.
        for (int loads = -1; loads != Host.loadsDone;)
        {
            loads = Host.loadsDone;
            Host.Frame();
        }
    }

    public static string Show()
    {
        var s = new StringBuilder("== " + Host.scene + "\n");
        // activeInHierarchy also drops objects whose parent is hidden, such as the labels inside a
        // closed menu.
        var shown = Host.objects.Where(g => g.activeInHierarchy).ToList();
        // One line per visible non-empty Text. Newlines become " | " so each label stays on one
        // line.
        foreach (var g in shown.Where(g => g.GetComponent<Text>() != null && g.GetComponent<Text>().text != ""))
            s.AppendLine("  " + g.name + ": " + g.GetComponent<Text>().text.Replace("\n", " | "));
        // Names of visible UI objects without Text, mostly panels, for example "AllPanel, Image1".
        s.AppendLine("  shown: " + string.Join(", ", shown.Where(g => ui.Contains(g) && g.GetComponent<Text>() == null).Select(g => g.name)));
        // Only the sprite named heartEmpty reads as "empty"; heartHalf and heartFull both print as
        // "full".
        var hearts = shown.Where(g => g.name.StartsWith("heart")).Select(g => g.GetComponent<SpriteRenderer>().sprite.name == "heartEmpty" ? "empty" : "full");
        if (hearts.Any()) s.AppendLine("  hearts: " + string.Join(" ", hearts));
        var jumper = GameObject.Find("Jumper");
        if (jumper != null)
            s.AppendLine("  jumper: at " + Xy(jumper.transform.position) + " velocity " + Xy(jumper.GetComponent<Rigidbody2D>().velocity)
                + "; camera y " + Camera.main.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture));
        // This line appears only once the level layout is in the scene, and it expects the flower
        // to be there too. Projectiles are counted by their clone names.
        var platform = GameObject.Find("platform");
        if (platform != null)
            s.AppendLine("  platform at " + Xy(platform.transform.position) + "; projectiles in flight: spit " + shown.Count(g => g.name == "spit(Clone)")
                + ", lava " + shown.Count(g => g.name == "lava(Clone)")
                + "; flower SpitState: " + GameObject.Find("flower").GetComponent<Animator>().GetBool("SpitState"));
        // SoundManager derives from UnityEngine.Object, so != null uses its operator. An instance
        // left from a destroyed scene therefore counts as null and the line is skipped.
        var sound = SoundManager.instance;
        if (sound != null)
            s.AppendLine("  music: " + (sound.musicSource.isPlaying ? sound.musicSource.clip.name : "none")
                + "; last sound: " + (sound.efxSource.isPlaying ? sound.efxSource.clip.name : "none"));
        // Colliders on objects without a body (map points, jumperIcon, lock) are the click
        // targets. The Jumper and projectiles are excluded because they carry a Rigidbody2D.
        var clickable = shown.Where(g => g.GetComponent<BoxCollider2D>() != null && g.GetComponent<Rigidbody2D>() == null);
        if (clickable.Any())
            s.AppendLine("  click at: " + string.Join(" ", clickable.Select(g => g.name + "(" + Pixel(g) + ")")));
        return s.ToString();
    }

    /// <summary>
    /// Two decimals in the invariant culture, for example "0.00,5.30".
    /// </summary>
    static string Xy(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00}", v.x, v.y);
    static string Pixel(GameObject g)
    {
        // With the map camera at y 0, orthographicSize 8.3 and an 800-pixel-high screen, one pixel
        // is 16.6/800 = 0.02075 units. point1 at (-4,-6.4) maps to 240-192.77 = 47.23 and
        // 400-308.43 = 91.57, so it prints (47,92), a value the click step can use directly.
        var p = Camera.main.WorldToScreenPoint(g.transform.position);
        return Math.Round(p.x) + "," + Math.Round(p.y);
    }

    static void Build(string name, bool additive)
    {
        // Only a full scene load clears the registries; the additive layout adds to what Main
        // registered.
        if (!additive)
        {
            ui.Clear();
            buttons.Clear();
        }
        switch (name)
        {
            case "StoryScreenStart": StoryStart(); break;
            case "WorldMap": WorldMap(); break;
            case "Main": MainScene(); break;
            case "StoryScreenEnd": StoryEnd(); break;
            // Builds an empty scene.
            case "MainMenu": break;
            default:
                // Any other name loaded additively is built as the level layout; a non-additive
                // load of an unknown name throws.
                if (!additive) throw new ArgumentException("no scene " + name);
                LevelLayout();
                break;
        }
    }

    /// <summary>
    /// parent only links the transforms: the given position is a world position and does not follow
    /// the parent. active false hides the object and, through activeInHierarchy, its children.
    /// </summary>
    static GameObject Obj(string name, float x = 0f, float y = 0f, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0f);
        g.transform.parent = parent == null ? null : parent.transform;
        g.SetActive(active);
        return g;
    }

    // A UI element: the screen lists it while shown.
    static GameObject Ui(string name, GameObject parent = null, bool active = true)
    {
        var g = Obj(name, 0f, 0f, parent, active);
        ui.Add(g);
        return g;
    }

    /// <summary>
    /// A Text on a UI object; Show prints it under its text rather than in the "shown" list.
    /// </summary>
    static Text Label(string name, GameObject parent = null) => Ui(name, parent).AddComponent<Text>();

    /// <summary>
    /// Button objects are not added to ui, so Show never lists them. The name is the key that the
    /// press step looks up.
    /// </summary>
    static Button Press(string name, GameObject parent, Action handler)
    {
        var g = Obj(name, 0f, 0f, parent);
        buttons[g] = handler;
        return g.AddComponent<Button>();
    }

    static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };
    /// <summary>
    /// Names get a 0-based suffix: Assets&lt;Sprite&gt;("jumper", 12) gives jumper0 through
    /// jumper11.
    /// </summary>
    static T[] Assets<T>(string name, int count) where T : UnityEngine.Object, new() =>
        Enumerable.Range(0, count).Select(i => Asset<T>(name + i)).ToArray();

    static void MainCamera(float y)
    {
        var camera = Obj("Main Camera", 0f, y).AddComponent<Camera>();
        // z is set to -10 after Obj places it at 0. With orthographicSize 8.3 the view spans 16.6
        // units vertically, whatever the screen height.
        camera.transform.position = new Vector3(0f, y, -10f);
        camera.orthographicSize = 8.3f;
    }

    static void Sound()
    {
        var g = Obj("SoundManager");
        var sound = g.AddComponent<SoundManager>();
        sound.musicSource = g.AddComponent<AudioSource>();
        // The first source added is music, which PlaySingle uses for channel 1; the second is
        // effects.
        sound.efxSource = g.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Gets a default 1x1 box, so a click within half a unit of the position on each axis counts as
    /// over it.
    /// </summary>
    static GameObject Clickable(string name, float x, float y)
    {
        var g = Obj(name, x, y);
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    static void StoryStart()
    {
        MainCamera(0f);
        Sound();
        var all = Ui("AllPanel");
        var story = Obj("StoryController").AddComponent<storyControllerStart>();
        story.AllPanel = all;
        story.Image1 = Ui("Image1", all);
        // Only Image1 starts visible; the other story parts start hidden.
        story.Text1 = Ui("Text1", all, false);
        story.Image2 = Ui("Image2", all, false);
        story.Text2 = Ui("Text2", all, false);
        story.Image3 = Ui("Image3", all, false);
        story.Text3 = Ui("Text3", all, false);
        story.LoadScreen = Ui("LoadScreen", all, false);
        // Inside LoadScreen, so it shows only once LoadScreen is activated.
        story.LoadingScreenText = Label("LoadingScreenText", story.LoadScreen);
        story.musicTheme = Asset<AudioClip>("storyTheme");
    }

    static void StoryEnd()
    {
        MainCamera(0f);
        Sound();
        var all = Ui("AllPanel");
        var story = Obj("StoryController").AddComponent<storyControllerEnd>();
        story.AllPanel = all;
        story.TextEnd = Ui("TextEnd", all, false);
        story.TextEnd1 = Ui("TextEnd1", all, false);
        story.TextCreditsTitle = Ui("TextCreditsTitle", all, false);
        story.TextCredits = Ui("TextCredits", all, false);
        story.TextCredits2 = Ui("TextCredits2", all, false);
        story.musicTheme = Asset<AudioClip>("storyTheme");
    }

    static void WorldMap()
    {
        MainCamera(0f);
        Obj("MapController").AddComponent<MapController>();
        var info = Ui("UILevelInfoMenu", null, false);
        var unlockMenu = Ui("UILevelUnlockMenu", null, false);
        var loading = Ui("UILoadingScreen", null, false);
        // A 5-column grid of 41 points (the level count ProcessDataStorage uses): x = -4 +
        // (i-1)%5*2 and y = -6.4 + (i-1)/5*1.6 with integer division. Point 7 sits at (-2,-4.8)
        // and point 41 at (-4,6.4).
        for (int i = 1; i <= 41; i++)
            Clickable("point" + i, -4f + (i - 1) % 5 * 2f, -6.4f + (i - 1) / 5 * 1.6f).AddComponent<levelPointControl>().levelNumber = i;
        // Placed below the grid, where no point sits.
        var icon = Clickable("jumperIcon", 0f, -7.6f).AddComponent<iconControl>();
        icon.UILevelInfoMenu = info;
        icon.UITextLevelName = Label("UITextLevelName", info);
        icon.UITextLevelRecordTime = Label("UITextLevelRecordTime", info);
        icon.UITextLevelRecordBombs = Label("UITextLevelRecordBombs", info);
        icon.UILoadingScreen = loading;
        icon.LoadingScreenText = Label("LoadingScreenText", loading);
        var unlock = Clickable("lock", 3f, 7.6f).AddComponent<unlockLevel>();
        unlock.UILevelUnlockMenu = unlockMenu;
        // These handlers are called only through the press step; their buttons sit inside hidden
        // menus until a script shows them.
        Press("play", info, icon.LoadLevel);
        Press("close", info, () => icon.CloseLevelInfoMenu(false));
        Press("unlockclose", unlockMenu, () => unlock.CloseLevelUnlockMenu(false));
    }

    static void MainScene()
    {
        // The camera starts at y 5.3 here, unlike the 0 of the other scenes.
        MainCamera(5.3f);
        Sound();
        // With a Rigidbody2D the Jumper falls under stub gravity every frame until a script
        // changes its velocity.
        var jumper = Obj("Jumper");
        jumper.AddComponent<SpriteRenderer>();
        jumper.AddComponent<BoxCollider2D>();
        jumper.AddComponent<Rigidbody2D>();
        // Fields are set right after AddComponent and before any frame, so they are in place when
        // Awake and Start run on the next frame.
        var game = Obj("MainController").AddComponent<MainController>();
        game.force = 15f;
        game.radius = 3f;
        game.jumper = jumper;
        // Prefabs stay out of Host.objects, so they get no frames and never show.
        game.explosionAnimation = Host.Prefab("explosion");
        game.bombTimerAnimation = Host.Prefab("bombTimer");
        game.heartFull = Asset<Sprite>("heartFull");
        game.heartHalf = Asset<Sprite>("heartHalf");
        game.heartEmpty = Asset<Sprite>("heartEmpty");
        for (int i = 1; i <= 7; i++)
            Obj("heart" + i, -4f + i * 0.6f, 13f).AddComponent<SpriteRenderer>().sprite = game.heartFull;
        game.jumperSprites = Assets<Sprite>("jumper", 12);
        game.jumperDamaged = Asset<Sprite>("jumperDamaged");
        game.powerBombSprite = Asset<Sprite>("powerBomb");
        game.sfxDamage1 = Asset<AudioClip>("damage1");
        game.sfxDamage2 = Asset<AudioClip>("damage2");
        game.musicTracks = Assets<AudioClip>("track", 9);
        game.materials1world = Assets<Material>("world1-", 14);
        game.materials2world = Assets<Material>("world2-", 12);
        game.materials3world = Assets<Material>("world3-", 12);
        game.background1 = Obj("background1");
        game.background2 = Obj("background2");
        game.background3 = Obj("background3");
        game.background4 = Obj("background4");
        // Each background needs a Renderer to take the world materials.
        foreach (var b in new[] { game.background1, game.background2, game.background3, game.background4 }) b.AddComponent<Renderer>();

        game.levelNumberText = Label("levelNumberText");
        game.timerText = Label("timerText");
        game.bombsCounter = Ui("bombsCounter");
        game.UIBombCountText = Label("UIBombCountText", game.bombsCounter);
        game.UIBombImage = Ui("UIBombImage", game.bombsCounter).AddComponent<Image>();
        game.UIBombsInfinity = Ui("UIBombsInfinity", game.bombsCounter, false);
        game.CornerPanel = Ui("CornerPanel");
        Press("pause", game.CornerPanel, game.ProcessPause);

        game.UIGameMenu = Ui("UIGameMenu", null, false);
        game.UILevelEndMenu = Ui("UILevelEndMenu", null, false);
        game.UILevelFailMenu = Ui("UILevelFailMenu", null, false);
        game.UIBonusLevelEndMenu = Ui("UIBonusLevelEndMenu", null, false);
        // The only menu that starts shown.
        game.UITutorial = Ui("UITutorial");
        game.UIResultTime = Label("UIResultTime", game.UILevelEndMenu);
        game.UIResultBombs = Label("UIResultBombs", game.UILevelEndMenu);
        game.UIResultCoinsCollected = Label("UIResultCoinsCollected", game.UIBonusLevelEndMenu);
        // The game menu's restart is made here, so the loop below skips it for that menu.
        game.RestartButton = Press("restart", game.UIGameMenu, game.RestartLevel);
        // Take(4) leaves out UITutorial. The game menu gets next, map and exit; the level end and
        // bonus end menus get restart, next, map and exit; the fail menu gets restart, map and
        // exit.
        var panels = new List<GameObject> { game.UIGameMenu, game.UILevelEndMenu, game.UILevelFailMenu, game.UIBonusLevelEndMenu, game.UITutorial };
        foreach (var menu in panels.Take(4))
        {
            if (menu != game.UIGameMenu) Press("restart", menu, game.RestartLevel);
            if (menu != game.UILevelFailMenu) Press("next", menu, () => game.FinishLevel(true));
            Press("map", menu, () => game.FinishLevel(false));
            Press("exit", menu, game.GameExit);
        }
        foreach (var tutorial in new[] { "PanelFirstHelp", "PanelBombsLimit", "PanelBonusLevel", "PanelHostilePlatforms", "PanelEnemies" })
            panels.Add(Ui(tutorial, game.UITutorial));
        Press("help", game.UITutorial, game.closeHelp);
        game.Panels = panels.ToArray();
    }

    // The level layout, added to Main: a moving platform, a spitter flower near the start (facing
    // left) and a volcano.
    static void LevelLayout()
    {
        var platform = Obj("platform", 3f, 4f).AddComponent<platformBehaviour>();
        platform.motionMagnitude = 2f;
        platform.speed = 1f;
        // Motion settings: 2 units of magnitude at speed 1, starting in direction 1.
        platform.direction = 1;
        var flower = Obj("flower", 2f, 1f);
        flower.AddComponent<Animator>();
        var spitter = flower.AddComponent<SpitterFlowerBehaviour>();
        spitter.projectile = Projectile("spit");
        // A child at world position (1.7,1.3), just left of the flower at (2,1). It does not move
        // with the flower, because stub positions ignore the parent.
        spitter.spitPoint = Obj("spitPoint", 1.7f, 1.3f, flower).transform;
        var volcano = Obj("volcano", -3f, -1f).AddComponent<VolcanoBehaviour>();
        volcano.projectile = Projectile("lava");
    }

    /// <summary>
    /// Each prefab gets a body and a collider, so its clones fall under gravity and stay off the
    /// click list. The clones are named "spit(Clone)" and "lava(Clone)", the names Show counts.
    /// </summary>
    static GameObject Projectile(string name)
    {
        var g = Host.Prefab(name);
        g.AddComponent<Rigidbody2D>();
        g.AddComponent<BoxCollider2D>();
        return g;
    }
}
