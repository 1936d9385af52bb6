// The scene that the Unity editor would hold, built in code: every object of the app's screen with
// the references the editor wires, blank placeholders for art. The player and the tests build it.
using System.Collections.Generic;
using System.IO;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fields keep handles to built objects that Game has no field for, such as the tabs, scroll
/// pane and buttons, so that callers can drive them directly.
/// </summary>
public class Scene
{
    public Game game;
    public TrackInfo track;
    public CamTarget camTarget;
    public ChampionshipHandler championship;
    public TabHandler tabs;
    public ScrollPaneHandler scrollPane;
    public TabHilite tabHilite;
    public NestedScrollview leaderboardList, championshipList;
    public SlideToPos sideSlide;
    public Button chartButton, topCameraButton;

    /// <summary>Builds the scene on the database file path (its folder holds the database, its name is the database id), on a screen 1080 wide and of the given height.</summary>
    public static Scene Build(string databaseFile, int screenHeight = 1920)
    {
        Engine.Reset();
        // Only the screen resolution follows screenHeight, and it is set before Game is made. With
        // a height of 2400, Game.Awake gets screenScale 2400/1920 = 1.25 and aspectCorrection
        // 1080/1080/1.25 = 0.8. The canvas stays 1080 by 1920.
        Screen.SetResolution(1080, screenHeight, false);
        // The database layer reads <first label of the database URL's host>.json from this folder,
        // and comms.databaseId comes from the same path's file name. For "data/race1.json",
        // race1.json is read from the full path of the data folder.
        Firebase.Database.FirebaseDatabase.Folder = Path.GetDirectoryName(Path.GetFullPath(databaseFile));
        var s = new Scene();
        Transform canvas = Rect("Canvas", null, 0, 0, 1080, 1920);

        // Game.CheckBestTimes colours a best-time field with betterColor when it equals the
        // session best, and with sameColor otherwise.
        Game game = s.game = Make<Game>("Game", null);
        game.betterColor = Color.green;
        game.worseColor = Color.red;
        game.sameColor = Color.white;
        game.trackingMode = TrackingMode.Timing;
        game.tfStatus = Make<Text>("Race Status", canvas);
        game.console = Make<Text>("Console", canvas);

        // The track: a closed race loop of 3000 m and a 400 m pit lane beside the main straight.
        TrackInfo track = s.track = Make<TrackInfo>("Track", null);
        track.trackName = "Test Circuit";
        // Spline derives both lengths from the points. The closed race loop counts its closing
        // piece back to the origin, giving 1000+500+1000+500 = 3000 m, and the open pit lane is
        // 400 m.
        track.raceSpline = Spline("Race Spline", true, new Vector3(0, 0, 0), new Vector3(1000, 0, 0), new Vector3(1000, 0, 500), new Vector3(0, 0, 500));
        track.pitSpline = Spline("Pit Spline", false, new Vector3(-200, 0, -20), new Vector3(200, 0, -20));
        track.length = track.raceSpline.Length;
        track.pitLength = track.pitSpline.Length;
        // The pole sits at 2950 m, 50 m before the loop's start at 0 m.
        track.polePosition = 2950;
        track.pitPolePosition = 50;
        // Game.RegisterComms replaces these sector lengths and times only when the leaderboard
        // supplies a non-empty list of its own.
        track.sectorPositions = new float[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000 };
        track.sectorDefaultTimes = new float[] { 8, 8, 8, 8, 8, 8 };
        track.cameraBounds = new GameObject("Camera Bounds").transform;
        // The bounds are 2000 units across and centred on (500, 0, 250), the middle of the race
        // loop's 1000 by 500 rectangle. The camera target's default position is that same centre.
        track.cameraBounds.localScale = Vector3.one * 2000;
        track.cameraBounds.position = new Vector3(500, 0, 250);

        // Camera, with the target it chases.
        s.camTarget = Make<CamTarget>("Cam Target", null);
        s.camTarget.speed = 3;
        s.camTarget.topCameraBounds = track.cameraBounds;
        s.camTarget.topCamTargetDefaultPosition = track.cameraBounds.position;
        Camera cam = Make<Camera>("Main Camera", null);
        // The tag lets Camera.main find this camera, which Game.SetViewRect resizes.
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(500, 150, -300);
        // The mover lives on the camera object. The Top Camera button and Game.SetTargetCar both
        // drive it.
        CamMover mover = game.camMover = cam.gameObject.AddComponent<CamMover>();
        s.topCameraButton = Make<Button>("Top Camera", canvas);
        s.topCameraButton.onClick.AddListener(mover.SetTopCamera);
        mover.target = s.camTarget.transform;
        mover.topCamPos = new GameObject("Top Cam Pos").transform;
        // The starting and default heights match the camera's placement at y = 150.
        mover.height = mover.defaultHeight = 150;
        mover.dist = 50;
        mover.camSpeed = 2;
        mover.viewClip = 1;
        mover.minHeight = 20;
        mover.maxHeight = 600;
        mover.pinchScale = 5;
        mover.rotationSpeed = new Vector2(0.5f, 0.5f);
        mover.panSpeed = new Vector2(1, 1);
        mover.damping = 0.9f;
        mover.loadPos = new Vector3(500, 800, -600);
        mover.loadDir = new Vector3(45, 0, 0);

        // The car prefab.
        Car car = Make<Car>("Car", null);
        // Each car gets a SplineController, whose spline and AbsolutePosition the text screen
        // reads.
        car.gameObject.AddComponent<SplineController>();
        CarIcon icon = car.icon = Make<CarIcon>("Icon", car.transform);
        icon.gameObject.AddComponent<Billboard>();
        icon.car = car;
        icon.bg = Make<SpriteRenderer>("Bg", icon.transform);
        icon.driverBg = Make<SpriteRenderer>("Driver Bg", icon.transform);
        icon.tfPos = Make<TextMesh>("Pos", icon.transform);
        icon.tfDriver = Make<TextMesh>("Driver", icon.transform);
        icon.console = Make<TextMesh>("Console", icon.transform);
        car.pointer = new GameObject("Pointer").transform;
        car.pointer.SetParent(car.transform, false);
        // Game.RegisterComms instantiates one copy of this prefab for each leaderboard car.
        Engine.MakePrefab(car.gameObject);
        game.carPrefab = car.gameObject;

        // The panel: leaderboard and championship lists in a horizontally scrolled pane.
        RectTransform panel = Rect("Panel", canvas, 0, 0, 1080, 1920);
        RectTransform ldrBoardArea = Rect("Leaderboard Area", panel, 0, 0, 1080, 1420);
        RectTransform champArea = Rect("Championship Area", panel, 0, 0, 1080, 1420);
        // The main pane scrolls only sideways. Its content is 4320 wide, four 1080-wide pages, and
        // the tab targets 0, -1080, -2160 and -3240 step across it one page at a time.
        ScrollRect main = Make<ScrollRect>("Main Scroll", panel);
        // rectTransform() adds a RectTransform to the object and returns it, and the rect is set
        // on that.
        main.rectTransform().rect = new Rect(0, 0, 1080, 1420);
        main.vertical = false;
        RectTransform mainContent = main.content = Rect("Main Content", main.transform, 0, 0, 4320, 1420);
        s.scrollPane = main.gameObject.AddComponent<ScrollPaneHandler>();

        InfoPane ui = game.ui = Make<InfoPane>("Info Pane", panel);
        ui.scrollContentMain = mainContent;
        ScrollRect ldrScroll = Make<ScrollRect>("Leaderboard Scroll", mainContent);
        ldrScroll.rectTransform().rect = new Rect(0, 0, 1080, 1200);
        ldrScroll.horizontal = false;
        ui.scrollContentLdrBd = ldrScroll.content = Rect("Leaderboard Content", ldrScroll.transform, 0, 0, 1080, 1200);
        ui.carButtons = Rect("Car Buttons", ui.scrollContentLdrBd, 0, 0, 1080, 1200);
        ScrollRect champScroll = Make<ScrollRect>("Championship Scroll", mainContent);
        // At x = 2160 the championship list sits on the third page, the one the CHAMPIONSHIP tab's
        // target of -2160 scrolls to.
        champScroll.transform.localPosition = new Vector3(2160, 0, 0);
        champScroll.rectTransform().rect = new Rect(0, 0, 1080, 1200);
        champScroll.horizontal = false;
        ui.scrollContentChamp = champScroll.content = Rect("Championship Content", champScroll.transform, 0, 0, 1080, 1200);
        ui.i = Make<Image>("Background", panel);
        ui.titlesPanel = Rect("Titles", panel, 0, 1300, 4320, 80);
        ui.driverTitlesPanel = Rect("Driver Titles", ui.titlesPanel, 0, 0, 300, 80);
        ui.driverTabOffsets = new float[] { 0, 700, 1400, 2100 };
        ui.selectionHilite = Make<Image>("Selection", ui.transform).gameObject;
        ui.btnQuit = Make<Button>("Quit", panel).gameObject;
        ui.buttonPrefab = CarButtonPrefab();

        s.leaderboardList = ldrScroll.gameObject.AddComponent<NestedScrollview>();
        s.championshipList = champScroll.gameObject.AddComponent<NestedScrollview>();
        // Both nested lists share the main pane as their parent, and each names the other as its
        // sibling.
        s.leaderboardList.parentScrollView = s.championshipList.parentScrollView = main;
        s.leaderboardList.siblings = new[] { s.championshipList };
        s.championshipList.siblings = new[] { s.leaderboardList };

        // The handler sits on the championship content, and comms.championship points at it; the
        // text screen reads its buttons through that path.
        ChampionshipHandler champ = s.championship = ui.scrollContentChamp.gameObject.AddComponent<ChampionshipHandler>();
        champ.champButtonPrefab = ChampionshipButtonPrefab();

        // Tabs over the pane; tapping one scrolls the pane to it. The first tab's label starts lit.
        TabHandler tabs = s.tabs = Make<TabHandler>("Tabs", panel);
        tabs.rectTransform().anchoredPosition = new Vector2(0, 1400);
        var tabButtons = new List<GameObject>();
        foreach (string title in new[] { "LEADERBOARD", "TIMES", "CHAMPIONSHIP", "INFO" })
        {
            Button b = Make<Button>(title, tabs.transform);
            // The buttons are 270 apart with centres at 135, 405, 675 and 945, which fills the
            // 1080 width.
            b.transform.localPosition = new Vector3(tabButtons.Count * 270 + 135, 0, 0);
            // The index is copied while the list grows. A lambda that read tabButtons.Count would
            // see 4 for every tab by the time it was clicked.
            int tab = tabButtons.Count;
            b.onClick.AddListener(() => tabs.SetTab(tab));
            Text label = Make<Text>("Label", b.transform);
            label.text = title;
            // The first label starts in hiliteColor and the rest in normalColor, matching the
            // colours set on the handler below.
            label.color = tab == 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f);
            tabButtons.Add(b.gameObject);
        }
        tabs.buttons = tabButtons.ToArray();
        tabs.hiliteColor = Color.white;
        tabs.normalColor = new Color(0.5f, 0.5f, 0.5f);
        tabs.panelXTarget = new float[] { 0, -1080, -2160, -3240 };
        tabs.dragThreshholds = new float[] { -0.1f, 0.05f, 0.28f, 0.38f, 0.61f, 0.72f, 0.95f, 1.1f };
        // The tab handler and the scroll pane handler hold references to each other, so both links
        // must be set.
        tabs.scrollPane = s.scrollPane;
        s.scrollPane.tabs = tabs;
        s.scrollPane.ui = ui;
        s.tabHilite = Make<TabHilite>("Tab Underline", tabs.transform);
        tabs.hilite = s.tabHilite.gameObject;
        s.tabHilite.scroller = main;
        s.tabHilite.offset = new AnimationCurve(new Keyframe(0, 0.125f), new Keyframe(1, 0.62f));
        tabs.sliderHandle = s.tabHilite.transform;
        s.tabHilite.xScale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.5f), new Keyframe(1, 1));

        // The side list of positions, which shows while the panel is at the top.
        SidePanel side = game.sidePanel = Make<SidePanel>("Side Panel", canvas);
        side.transform.position = new Vector3(1000, 1800, 0);
        side.rectTransform().rect = new Rect(0, 0, 80, 600);
        side.hilite = Make<Image>("Side Hilite", side.transform).gameObject;
        side.carBase = SideButtonPrefab();
        // The side list's slider is what the drag handle gets as its sidePanel.
        s.sideSlide = side.gameObject.AddComponent<SlideToPos>();
        s.sideSlide.offset = new Vector2(200, 0);
        s.sideSlide.speed = 5;

        DragHandle handle = game.dragHandle = Make<DragHandle>("Drag Handle", panel);
        handle.sidePanel = s.sideSlide;
        handle.canvasRect = (RectTransform)canvas;
        handle.targetArea = panel;
        handle.ldrBoardArea = ldrBoardArea;
        handle.championshipArea = champArea;

        // Session display.
        StatusBar status = game.statusBar = Make<StatusBar>("Status Bar", canvas);
        status.tfStatus = Make<Text>("Status", status.transform);
        status.icon = Make<Image>("Flag", status.transform);
        // Every state sprite is a blank one with its own name, so the printed flag, plate and
        // light sprites can be told apart by name.
        status.wait = Blank<Sprite>("wait");
        status.green = Blank<Sprite>("green");
        status.yellow = Blank<Sprite>("yellow");
        status.red = Blank<Sprite>("red");
        status.chequered = Blank<Sprite>("chequered");

        SegmentedLapCounter lap = game.lapCounter = Make<SegmentedLapCounter>("Lap Counter", canvas);
        lap.segBase = Make<Image>("Segment", lap.transform).gameObject;
        lap.bg = Make<Image>("Plate", lap.transform);
        lap.BGMainTex = Blank<Sprite>("lap plate");
        lap.BGFinalTex = Blank<Sprite>("final lap plate");
        lap.BGCompletedTex = Blank<Sprite>("race completed plate");
        lap.BGTimerTex = Blank<Sprite>("timer plate");
        lap.tfLapNum = Make<Text>("Lap", lap.transform);
        lap.tfTotalLaps = Make<Text>("Total Laps", lap.transform);
        lap.tfTime = Make<Text>("Time", lap.transform);
        lap.tfStatus = Make<Text>("Status", lap.transform);
        // Game.GreenLight swaps this light's sprite to the green one below.
        lap.status = Make<Image>("Light", lap.transform);
        lap.green = Blank<Sprite>("green light");
        lap.chequered = Blank<Sprite>("chequered light");

        // WeatherIcon is added to the object that carries the Image, and its temperature text is a
        // child of that object.
        WeatherIcon weather = game.weather = Make<Image>("Weather", canvas).gameObject.AddComponent<WeatherIcon>();
        weather.allIcons = new[] { Blank<Sprite>("sunny"), Blank<Sprite>("cloudy"), Blank<Sprite>("overcast"), Blank<Sprite>("rain"), Blank<Sprite>("storm") };
        weather.tfTemp = Make<Text>("Temperature", weather.transform);

        ChartScript chart = game.chartScript = Make<ChartScript>("Chart", canvas);
        s.chartButton = Make<Button>("Chart Button", canvas);
        chart.chartButton = s.chartButton.gameObject;
        s.chartButton.onClick.AddListener(chart.OpenAndLoadChartButtonHandler);

        // Game.Start activates this panel and Game.RegisterComms hides it again once the timing
        // table has loaded.
        game.panelConnecting = Rect("Connecting", canvas, 0, 0, 1080, 1920).gameObject;
        Text connecting = Make<Text>("Connecting Text", game.panelConnecting.transform);
        connecting.text = "CONNECTING";
        connecting.gameObject.AddComponent<DotDotDotText>();

        CommsHandler comms = game.comms = Make<CommsHandler>("Comms", null);
        // The id is the database file's name without its extension, the same name the database
        // layer looks up in Folder.
        comms.databaseId = Path.GetFileNameWithoutExtension(databaseFile);
        comms.championship = champ;
        // The comms handler's console and the game's console are the same Text.
        comms.connectionConsole = game.console;
        return s;
    }

    static GameObject CarButtonPrefab()
    {
        CarButton b = Make<CarButton>("Car Button", null);
        b.gameObject.AddComponent<Image>();
        Make<Button>("Select", b.transform);
        b.driverRect = Rect("Driver", b.transform, 0, 0, 300, 80);
        // Pos, code and car number each get three Texts; the text screen prints only the first of
        // each.
        b.tfPos = Texts("Pos", b.driverRect);
        b.tfCode = Texts("Code", b.driverRect);
        b.tfCarNum = Texts("Car Number", b.driverRect);
        b.mainColor = new[] { Make<Image>("Main Colour", b.driverRect), Make<Image>("Main Colour", b.transform), Make<Image>("Main Colour", b.transform) };
        b.trimColor = new[] { Make<Image>("Trim Colour", b.driverRect), Make<Image>("Trim Colour", b.transform), Make<Image>("Trim Colour", b.transform) };
        b.pittingBG = Make<Image>("Pitting", b.transform);
        // The text screen marks a car as in the pit when the pitting background's alpha is above
        // zero, not by this colour.
        b.pitColor = new Color(1, 0.5f, 0);
        b.posArrow = Make<Image>("Arrow", b.driverRect);
        b.tfLapNum = Make<Text>("Lap", b.transform);
        b.tfLapTime = Make<Text>("Lap Time", b.transform);
        b.tfBestLap = Make<Text>("Best Lap", b.transform);
        b.tfGapLead = Make<Text>("Gap Lead", b.transform);
        b.tfGapNext = Make<Text>("Gap Next", b.transform);
        b.tfGapPrev = Make<Text>("Gap Prev", b.transform);
        b.tfPit = Make<Text>("Pits", b.transform);
        b.tfTyre = Make<Text>("Tyre", b.transform);
        b.tfSector1 = Make<Text>("S1", b.transform);
        b.tfSector2 = Make<Text>("S2", b.transform);
        b.tfSector3 = Make<Text>("S3", b.transform);
        b.tfTotalLap = Make<Text>("Total Lap", b.transform);
        b.tfBestLapTime = Make<Text>("Best Lap Time", b.transform);
        b.tfBestLapNum = Make<Text>("Best Lap Number", b.transform);
        b.tfBestLapTyre = Make<Text>("Best Lap Tyre", b.transform);
        b.tfBestS1 = Make<Text>("Best S1", b.transform);
        b.tfBestS2 = Make<Text>("Best S2", b.transform);
        b.tfBestS3 = Make<Text>("Best S3", b.transform);
        Engine.MakePrefab(b.gameObject);
        return b.gameObject;
    }

    static GameObject SideButtonPrefab()
    {
        CarSideButton b = Make<CarSideButton>("Side Button", null);
        // The button needs a RectTransform, which is added to the object after Make has created
        // it.
        b.gameObject.AddComponent<RectTransform>();
        b.tfPos = Make<Text>("Pos", b.transform);
        b.tfCode = Make<Text>("Code", b.transform);
        b.pittedBG = Rect("Pitted", b.transform, -200, 0, 80, 60);
        Engine.MakePrefab(b.gameObject);
        return b.gameObject;
    }

    static GameObject ChampionshipButtonPrefab()
    {
        // Here the RectTransform is given when the object is created, and the button component is
        // added afterwards.
        var go = new GameObject("Championship Button", typeof(RectTransform));
        ChampionshipButton b = go.AddComponent<ChampionshipButton>();
        b.tfCode = Make<Text>("Code", b.transform);
        b.tfCarNum = Make<Text>("Car Number", b.transform);
        b.tfRacePos = Make<Text>("Race Pos", b.transform);
        b.tfRacePts = Make<Text>("Race Points", b.transform);
        b.tfPredChampPos = Make<Text>("Predicted Pos", b.transform);
        b.tfChampChange = Make<Text>("Change", b.transform);
        b.tfPredTtlPts = Make<Text>("Predicted Points", b.transform);
        b.changeArrow = Make<Image>("Arrow", b.transform);
        b.carNumberFlag = Make<Image>("Flag", b.transform).gameObject;
        b.colorMain = Make<Image>("Main Colour", b.transform);
        b.colorTrim = Make<Image>("Trim Colour", b.transform);
        Engine.MakePrefab(go);
        return go;
    }

    static CurvySpline Spline(string name, bool closed, params Vector3[] points)
    {
        CurvySpline spline = Make<CurvySpline>(name, null);
        // The points go in first and Closed is set after them. A closed spline adds its first
        // point again at the end, so four points make four pieces.
        spline.ControlPoints.AddRange(points);
        spline.Closed = closed;
        return spline;
    }

    static T Make<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        // With no parent the object stays at the root. Passing false to SetParent keeps the local
        // values instead of the world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The three Texts share one name and one parent.
    /// </summary>
    static Text[] Texts(string name, Transform parent) =>
        new[] { Make<Text>(name, parent), Make<Text>(name, parent), Make<Text>(name, parent) };

    static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h)
    {
        RectTransform rt = Make<RectTransform>(name, parent);
        rt.anchoredPosition = new Vector2(x, y);
        // The rect starts at the origin and has size w by h, while x and y go to the anchored
        // position.
        rt.rect = new Rect(0, 0, w, h);
        return rt;
    }

    /// <summary>
    /// Only the name is set, so blanks differ from each other just by their names.
    /// </summary>
    static T Blank<T>(string name) where T : Object, new() => new T { name = name };
}

static class SceneExtensions
{
    /// <summary>
    /// Each call adds a RectTransform to the component's object and returns it.
    /// </summary>
    public static RectTransform rectTransform(this Component c) => c.gameObject.AddComponent<RectTransform>();
}
