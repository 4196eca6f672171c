// The game's scenes (Startup, Game, Survey) built in code, with every serialized field the scripts
// use set and the buttons joined to the methods the scripts expose for them.
using Assets.Scripts;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Ui;
using Assets.Scripts.Ui.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GliderPlayer
{
    public static class Scenes
    {
        public static void Register()
        {
            // Startup and Game are keyed by the names in Constants.Scenes. Survey is registered
            // under the literal name "Survey".
            Engine.RegisterScene(Constants.Scenes.Startup, Startup);
            Engine.RegisterScene(Constants.Scenes.Game, Game);
            Engine.RegisterScene("Survey", Survey);
        }

        private static Canvas Canvas(Camera camera = null)
        {
            // Every scene canvas is a 1080 by 1920 root. Only the game UI passes a camera, so the
            // other canvases have a null worldCamera.
            var canvas = Build.Ui("Canvas", null, 0f, 0f, 1080f, 1920f).AddComponent<Canvas>();
            canvas.worldCamera = camera;
            return canvas;
        }

        private static void Startup()
        {
            var canvas = Canvas();
            // The splash image fills the whole canvas and is handed to StartupScript as _image.
            Build.Add<StartupScript>(canvas.gameObject, "_image", Build.Image("Splash", canvas.transform, Color.white, 0f, 0f, 1080f, 1920f));
        }

        private static void Survey()
        {
            var canvas = Canvas();
            // The component is added before the buttons because its handler methods are passed to
            // them as callbacks.
            var survey = canvas.gameObject.AddComponent<SurveyScript>();
            Build.Text("SurveyTitle", canvas.transform, "HOW WAS THAT LEVEL?", 0f, 600f);
            // The submit button is built with no label. Its text is created later in the Set call
            // as a child of the button, so that the same object can be stored in
            // _submitButtonText.
            var submit = Build.Button("SubmitButton", canvas.transform, null, survey.OnSubmitClicked, -200f, -500f);
            Build.Button("SurveyCancelButton", canvas.transform, "CANCEL", survey.OnCancelClicked, 200f, -500f);
            // Set is used instead of Add because the SurveyScript component already exists. The
            // value texts start at "5" to match each slider's starting value.
            Build.Set(survey,
                "_sliderDifficulty", Slider("DifficultySlider", canvas.transform, 200f),
                "_sliderFun", Slider("FunSlider", canvas.transform, -100f),
                "_valueDifficulty", Build.Text("DifficultyValue", canvas.transform, "5", 450f, 200f, 100f),
                "_valueFun", Build.Text("FunValue", canvas.transform, "5", 450f, -100f, 100f),
                "_submitButtonText", Build.Text("SubmitText", submit.transform, "SUBMIT", 0f, 0f, 300f, 100f));
        }

        private static Slider Slider(string name, Transform parent, float y)
        {
            // Sliders go from 1 to 10 in whole steps and start at 5.
            var slider = Build.Ui(name, parent, 0f, y, 600f, 60f).AddComponent<Slider>();
            slider.minValue = 1f;
            slider.maxValue = 10f;
            slider.wholeNumbers = true;
            slider.value = 5f;
            return slider;
        }

        private static void Game()
        {
            // The camera sits at (0, 5, -30). Of the three backdrops, Fog at z 10 is nearest to
            // it, DotGrid at z 15 is next, and Background at z 20 is farthest.
            var camera = Build.Object("Main Camera", null, 0f, 5f, -30f).AddComponent<Camera>();
            var level = new GameObject("Level");
            // LevelScript is created first because Wing and UserInterface both receive a reference
            // to it.
            var levelScript = level.AddComponent<LevelScript>();
            var wing = Wing(levelScript);
            var ui = UserInterface(levelScript, wing, camera);
            var walls = Build.Object("Walls", level.transform, 0f, 20f);
            var floor = Build.Object("Floor", level.transform);
            // The floor starts inactive. Its 40 by 1 collider child on the Safe layer is centred
            // at y -0.5, so the top of the collider is level with the floor's origin.
            floor.SetActive(false);
            var floorBox = Build.Object("FloorCollider", floor.transform, 0f, -0.5f);
            floorBox.transform.localScale = new Vector3(40f, 1f, 1f);
            floorBox.layer = Constants.Layers.Safe;
            Build.Box(floorBox);
            var background = Build.Object("Background", level.transform, 0f, -50f, 20f);
            background.layer = Constants.Layers.Background;
            var fog = Build.Object("Fog", level.transform, 0f, -50f, 10f);
            fog.layer = Constants.Layers.Fog;
            var dotGrid = Build.Object("DotGrid", level.transform, 0f, -50f, 15f);
            var header = Build.Object("LevelHeader", level.transform, 0f, 12f).AddComponent<TextMeshPro>();
            var development = Build.Object("Development", level.transform);
            // On low quality the background and dot grid are listed for disabling, and on medium
            // quality the fog is.
            var graphics = Build.Add<LevelGraphicsSettingsScript>(level,
                "_lowQualityDisableList", new[] { background, dotGrid },
                "_mediumQualityDisableList", new[] { fog });
            var cameraController = Build.Add<CameraControllerScript>(camera.gameObject, "_level", levelScript);
            Build.Set(levelScript,
                "_backgroundRenderer", Build.Quad(background, Color.black),
                "_cameraController", cameraController,
                "_development", development,
                "_dotGridPlane", Build.Quad(dotGrid, Color.white),
                "_easyWalls", WallPair("EasyWalls", walls.transform, 14f),
                "_hardWalls", WallPair("HardWalls", walls.transform, 9f),
                "_floorTransform", floor.transform,
                "_fogPlane", Build.Quad(fog, Color.white),
                "_goalPrefab", Engine.Prefab(GameResources.GoalBlock).GetComponent<LevelBlockScript>(),
                "_levelGraphicsSetting", graphics,
                "_levelHeader", header,
                "_userInterface", ui,
                "_wallsTransform", walls.transform,
                "_wing", wing);
        }

        private static GameObject WallPair(string name, Transform walls, float x)
        {
            var pair = Build.Object(name, walls);
            // Side -1 gives "Left" at -x and side 1 gives "Right" at +x. The unit box and quad are
            // both stretched by the 2 by 1 scale.
            foreach (var side in new[] { -1f, 1f })
            {
                var wall = Build.Object(side < 0 ? "Left" : "Right", pair.transform, side * x, -0.5f);
                wall.transform.localScale = new Vector3(2f, 1f, 1f);
                wall.layer = Constants.Layers.Wall;
                Build.Box(wall);
                Build.Quad(wall, Color.white);
            }
            return pair;
        }

        private static WingScript Wing(LevelScript level)
        {
            // The wing is a root object at (0, 5) on the Wing layer, outside the Level hierarchy.
            var wing = Build.Object("Wing", null, 0f, 5f);
            wing.layer = Constants.Layers.Wing;
            wing.AddComponent<Rigidbody2D>();
            var audio = Build.Object("Audio", wing.transform);
            var chevrons = Build.Object("Chevrons", wing.transform);
            var center = Build.Object("Center", wing.transform);
            // Center carries a 0.5 by 0.5 trigger together with WingCenterScript.
            Build.Box(center, true, 0.5f, 0.5f);
            center.AddComponent<WingCenterScript>();
            Build.Object("Light", wing.transform).AddComponent<Light>();
            // One 1 s clip is shared by every wing source. Only the gliding and wind sources loop.
            var effect = Build.Silence("Wing", 1f);
            return Build.Add<WingScript>(wing,
                "_audioBreak", Build.Source("Break", audio.transform, effect),
                "_audioBump", Build.Source("Bump", audio.transform, effect),
                "_audioGliding", Build.Source("Gliding", audio.transform, effect, true),
                "_audioSpring", Build.Source("Spring", audio.transform, effect),
                "_audioWind", Build.Source("Wind", audio.transform, effect, true),
                "_chevronParent", chevrons.transform,
                "_chevronPrefab", Engine.Prefab(GameResources.Chevron),
                "_boostParticleSystem", Engine.Prefab(() => GameResources.Effect("Boost")),
                "_explosionPrefab", Engine.Prefab(() => GameResources.Effect("Explosion")),
                "_dragCurve", AnimationCurve.Linear(0f, 0.1f, 1f, 1f),
                "_liftCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f),
                "_level", level,
                "_tracerMaterialNormal", Build.Material(Color.white),
                "_tracerMaterialFlipped", Build.Material(Color.white));
        }

        private static UserInterfaceScript UserInterface(LevelScript level, WingScript wing, Camera camera)
        {
            // The UI canvas gets the game camera. UserInterfaceScript is added before any button
            // because its methods are the callbacks of the menu and restart buttons.
            var canvas = Canvas(camera);
            var ui = canvas.gameObject.AddComponent<UserInterfaceScript>();

            var gameUi = Build.Ui("GameUi", canvas.transform, 0f, 0f, 1080f, 1920f);
            // A full-screen input panel under GameUi, wired to the wing.
            var input = Build.Ui("InputPanel", gameUi.transform, 0f, 0f, 1080f, 1920f);
            Build.Add<InputHandlerScript>(input, "_wing", wing);
            Build.Button("MenuButton", gameUi.transform, "MENU", ui.OnMenuButtonClicked, -400f, 850f);
            // The seconds text carries a Button with no listener. The decimals are a separate text
            // just to its right at x 120, so the timer first reads "0" then ".0".
            var seconds = Build.Text("TimeSeconds", gameUi.transform, "0", 0f, 850f, 200f, 100f);
            seconds.gameObject.AddComponent<Button>();

            var loseUi = Build.Ui("LoseUi", canvas.transform, 0f, 0f, 1080f, 1920f);
            Build.Text("LoseText", loseUi.transform, "YOU CRASHED", 0f, 300f);
            Build.Button("RestartButton", loseUi.transform, "RESTART", ui.RestartLevel, 0f, -300f);

            // C# evaluates the arguments left to right. MainMenu is built before TimeDecimal, and
            // WinScreen is built last, so the canvas children run GameUi, LoseUi, MainMenu, WinUi,
            // and later siblings draw over earlier ones.
            Build.Set(ui,
                "_gameUi", gameUi,
                "_level", level,
                "_loseLevelUi", loseUi,
                "_mainMenu", MainMenu(canvas.transform),
                "_timeSeconds", seconds,
                "_timeDecimal", Build.Text("TimeDecimal", gameUi.transform, ".0", 120f, 850f, 100f, 100f),
                "_winLevelUi", WinScreen(canvas.transform, ui));
            return ui;
        }

        private static GameObject WinScreen(Transform canvas, UserInterfaceScript ui)
        {
            var win = Build.Ui("WinUi", canvas, 0f, 0f, 1080f, 1920f);
            win.AddComponent<CanvasGroup>();
            // Three big chevrons sit 200 apart at x -200, 0 and 200, each with a par-time text at
            // the same x in the row below.
            var bigChevrons = Build.Ui("BigChevrons", win.transform, 0f, 300f, 600f, 200f);
            var times = Build.Ui("BigChevronTimes", win.transform, 0f, 150f, 600f, 60f);
            for (int i = 0; i < 3; i++)
            {
                Build.Image("BigChevron" + (i + 1), bigChevrons.transform, Color.white, -200f + i * 200f, 0f, 150f, 150f);
                Build.Text("ParTime" + (i + 1), times.transform, string.Empty, -200f + i * 200f, 0f, 150f, 60f);
            }
            Build.Button("NextButton", win.transform, "NEXT", ui.NextLevel, 200f, -600f);
            Build.Button("WinRestartButton", win.transform, "RESTART", ui.RestartLevel, -200f, -600f);
            // The leaderboard and replay buttons get no listeners here. The double-click handler
            // is added to the win object as an argument of this call.
            Build.Add<WinLevelScript>(win,
                "_bestTimeText", Build.Text("BestTime", win.transform, string.Empty, 0f, -100f),
                "_bigChevrons", bigChevrons,
                "_bigChevronTimesParent", times.transform,
                "_chevronBonusPrefab", Engine.Prefab(() => GameResources.BonusIcon("BonusChevron")),
                "_doubleClickHandler", win.AddComponent<DoubleClickHandlerScript>(),
                "_endBonus", Build.Ui("EndBonus", win.transform, 0f, -250f, 600f, 60f),
                "_floatingPixelBonusPrefab", Engine.Prefab(() => GameResources.BonusIcon("FloatingPixelBonus")),
                "_millisecondsText", Build.Text("Milliseconds", win.transform, string.Empty, 0f, 0f),
                "_showLeaderboardButton", Build.Button("LeaderboardButton", win.transform, "LEADERBOARD", null, -200f, -400f),
                "_showReplayButton", Build.Button("ReplayButton", win.transform, "REPLAY", null, 200f, -400f),
                "_timeBonusBackground", Build.Image("TimeBonusBackground", win.transform, Color.white, 0f, 0f, 600f, 100f));
            return win;
        }

        private static MenuScript MainMenu(Transform canvas)
        {
            // The levels and about pages are built before the buttons because each menu button
            // stores the page it opens.
            var menu = Build.Ui("MainMenu", canvas, 0f, 0f, 1080f, 1920f);
            menu.AddComponent<CanvasGroup>();
            var logo = Build.Image("Logo", menu.transform, Color.white, 0f, 700f, 800f, 200f);
            var buttons = Build.Ui("MainButtons", menu.transform, 0f, 0f, 1080f, 1920f);
            var levelsPage = LevelsPage(menu.transform);
            var aboutPage = AboutPage(menu.transform);
            // Play opens no page. Only About has hideLogo set to true.
            var play = MenuButton("PlayButton", buttons.transform, "PLAY", 100f, null, false);
            var levels = MenuButton("LevelsButton", buttons.transform, "LEVELS", -100f, levelsPage, false);
            MenuButton("AboutButton", buttons.transform, "ABOUT", -300f, aboutPage, true);
            return Build.Add<MenuScript>(menu,
                "_levelMenuButton", levels,
                "_logoImage", logo,
                "_mainButtons", buttons,
                "_menuGrid", MenuGrid(menu.transform),
                "_playButton", play);
        }

        private static MenuButtonScript MenuButton(string name, Transform parent, string label, float y, MenuPageScript page, bool hideLogo)
        {
            // The button is built with no listener. Its behaviour comes from MenuButtonScript,
            // with a 60 by 60 back image 200 units to the left.
            var button = Build.Button(name, parent, label, null, 0f, y).gameObject;
            button.AddComponent<CanvasGroup>();
            button.AddComponent<ClickSoundScript>();
            return Build.Add<MenuButtonScript>(button,
                "_backButton", Build.Image(name + "Back", button.transform, Color.white, -200f, 0f, 60f, 60f).gameObject,
                "_hideLogo", hideLogo,
                "_menuPage", page);
        }

        private static MenuGridScript MenuGrid(Transform menu)
        {
            var grid = Build.Object("MenuGrid", menu, 0f, 0f, 0f);
            // The grid camera sits 10 units in front of a 9 by 9 grid display.
            var gridCamera = Build.Object("GridCamera", grid.transform, 0f, 0f, -10f).AddComponent<Camera>();
            return Build.Add<MenuGridScript>(grid,
                "_camera", gridCamera,
                "_gridDisplay", Build.GridDisplay("MenuGridDisplay", grid.transform, 9f, 9f).GetComponent<Assets.Scripts.Level.Goal.GridDisplayScript>());
        }

        private static LevelsMenuScript LevelsPage(Transform menu)
        {
            // StageProgress and StageLocked occupy the same rect at y 550.
            var page = Build.Ui("LevelsPage", menu, 0f, -200f, 1000f, 1400f);
            page.AddComponent<CanvasGroup>();
            page.AddComponent<LevelsSwipeScript>();
            var progress = Build.Ui("StageProgress", page.transform, 0f, 550f, 1000f, 100f);
            var locked = Build.Ui("StageLocked", page.transform, 0f, 550f, 1000f, 100f);
            Build.Text("LockedText", locked.transform, "LOCKED", 0f, 0f);
            var levels = Build.Add<LevelsMenuScript>(page,
                "_backgroundImage", Build.Image("LevelsBackground", page.transform, new Color(0.1f, 0.1f, 0.1f), 0f, 0f, 1000f, 1400f),
                "_backgroundLinesImage", Build.Image("LevelsLines", page.transform, new Color(1f, 1f, 1f, 0.2f), 0f, 0f, 1000f, 1400f),
                "_stageColors", new Color[] { new Color32(0, 234, 255, 255), new Color32(0, 255, 0, 255), new Color32(255, 162, 39, 255), new Color32(255, 0, 237, 255), new Color32(255, 0, 0, 255) },
                "_stageLocked", locked,
                "_stageMenuPrefab", Engine.Prefab(GameResources.StageMenu),
                "_stageProgress", progress,
                "_stageProgressFill", (RectTransform)Build.Image("ProgressFill", progress.transform, Color.white, 0f, 0f, 400f, 30f).transform,
                "_stageProgressText", Build.Text("ProgressText", progress.transform, string.Empty, 0f, 50f),
                "_stageProgressUnlockStatusText", Build.Text("UnlockHint", progress.transform, "EARN 20 CHEVRONS TO UNLOCK THE NEXT STAGE", 0f, -50f),
                "_stagesText", Build.Text("StagesText", page.transform, string.Empty, 0f, 650f));
            // The arrows are built after LevelsMenuScript is added because their callbacks are
            // that script's methods.
            Build.Button("LeftArrow", page.transform, "<", levels.OnStagesLeftClicked, -400f, 650f);
            Build.Button("RightArrow", page.transform, ">", levels.OnStagesRightClicked, 400f, 650f);
            return levels;
        }

        private static AboutPageScript AboutPage(Transform menu)
        {
            var page = Build.Ui("AboutPage", menu, 0f, -200f, 1000f, 1400f);
            page.AddComponent<CanvasGroup>();
            // The cube camera sits 10 units in front of the page.
            var cubeCamera = Build.Object("CubeCamera", page.transform, 0f, 0f, -10f).AddComponent<Camera>();
            var content = Build.Text("PageContent", page.transform, string.Empty, 0f, -200f, 900f, 1000f);
            content.gameObject.AddComponent<LinkTextScript>();
            // The download button is created before AboutPageScript because the script's
            // _downloadButton field needs it. Its listener is therefore attached afterwards.
            var download = Build.Button("DownloadButton", page.transform, "DOWNLOAD", null, 0f, 350f);
            var about = Build.Add<AboutPageScript>(page,
                "_cubeSceneCamera", cubeCamera,
                "_cubeTargetY", 2f,
                "_downloadButton", download.gameObject,
                "_pageContent", content,
                "_pageIcon", Build.Image("PageIcon", page.transform, Color.white, 0f, 600f, 500f, 100f),
                "_pageName", Build.Text("PageName", page.transform, string.Empty, 0f, 600f),
                "_screenshotCubeParent", Build.Object("CubeParent", page.transform).transform,
                "_screenshotCubePrefab", Engine.Prefab(GameResources.ScreenshotCube));
            download.onClick.AddListener(about.OnDownloadButtonClicked);
            Build.Button("PrevPage", page.transform, "<", about.OnPreviousPageButtonClicked, -400f, 600f);
            Build.Button("NextPage", page.transform, ">", about.OnNextPageButtonClicked, 400f, 600f);
            return about;
        }
    }
}
