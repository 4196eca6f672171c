// The assets the scripts load from Resources, built in code: blank art, silent audio, one blank
// level block for every stage and level.
using Assets.Scripts;
using Assets.Scripts.Level;
using Assets.Scripts.Ui.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace GliderPlayer
{
    public static class GameResources
    {
        public static void Register()
        {
            // Five stages each get a 4 s music clip and ten level prefabs, 50 levels in all, with
            // keys such as "Levels/Stage3/Level7".
            for (int stage = 1; stage <= 5; stage++)
            {
                Engine.RegisterResource("Music/Stage-" + stage, Build.Silence("Stage-" + stage, 4f));
                for (int level = 1; level <= 10; level++)
                {
                    // A lambda is needed because LevelBlock takes arguments, while Engine.Prefab
                    // is also given parameterless methods such as Audio. Each level is the same
                    // blank block, with an empty name and a height of 50.
                    Engine.RegisterResource(string.Format("Levels/Stage{0}/Level{1}", stage, level), Engine.Prefab(() => LevelBlock(string.Empty, 50f)));
                }
            }
            Engine.RegisterResource("Levels/Blocks/Blank", Engine.Prefab(() => LevelBlock(string.Empty, 50f)));
            Engine.RegisterResource("Materials/BlockFillMaterial", Build.Material(Color.black));
            Engine.RegisterResource("Audio", Engine.Prefab(Audio));
            Engine.RegisterResource("Menu/PopupDialog", Engine.Prefab(Popup));
            foreach (var name in new[] { "IconSimplePlanes", "IconSimpleRockets" })
            {
                // Each about-page icon is a sprite over a 64 by 64 white texture, with its pivot
                // in the centre.
                Engine.RegisterResource("Menu/About/" + name, Sprite.Create(Build.Texture(64, 64, Color.white), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)));
            }
            foreach (var game in new[] { "SimplePlanes", "SimpleRockets" })
            {
                // Two games with four screenshots each give eight 16 by 16 textures, from
                // "Menu/About/SimplePlanes-1" to "Menu/About/SimpleRockets-4".
                for (int i = 1; i <= 4; i++) Engine.RegisterResource("Menu/About/" + game + "-" + i, Build.Texture(16, 16, Color.white));
            }
        }

        /// <summary>A level prefab: its block height, name, and the LevelInfoScript defaults.</summary>
        public static GameObject LevelBlock(string levelName, float height)
        {
            // The root is named "Level". The block height goes to LevelBlockScript and the level
            // name to LevelInfoScript, set by field name.
            var block = new GameObject("Level");
            Build.Add<LevelBlockScript>(block, "_height", height);
            Build.Add<LevelInfoScript>(block, "_levelName", levelName);
            return block;
        }

        private static GameObject Audio()
        {
            var audio = new GameObject("Audio");
            // The one 0.5 s clip is shared by every effect source. The music source starts with no
            // clip and with looping on.
            var effect = Build.Silence("Effect", 0.5f);
            Build.Add<AudioScript>(audio,
                "_audioMixer", new AudioMixer { name = "Mixer" },
                "_audioMusic", Build.Source("Music", audio.transform, null, true),
                "_audioLose", Build.Source("Lose", audio.transform, effect),
                "_audioWin", Build.Source("Win", audio.transform, effect),
                "_chevronPowerup", Build.Source("ChevronPowerup", audio.transform, effect),
                "_endLevelBonus", Build.Source("EndLevelBonus", audio.transform, effect),
                "_endLevelChevron", Build.Source("EndLevelChevron", audio.transform, effect),
                "_enemyFire1", Build.Source("EnemyFire1", audio.transform, effect),
                "_enemyFire2", Build.Source("EnemyFire2", audio.transform, effect),
                "_menuClick", Build.Source("MenuClick", audio.transform, effect));
            return audio;
        }

        private static GameObject Popup()
        {
            // A root UI object, 900 by 600, with no parent. The background is its first child, so
            // it is drawn behind the header, content and buttons added after it.
            var popup = Build.Ui("PopupDialog", null, 0f, 0f, 900f, 600f);
            Build.Image("PopupBackground", popup.transform, Color.black, 0f, 0f, 900f, 600f);
            // The OK and CANCEL buttons are built with no listeners here.
            Build.Add<PopupDialogScript>(popup,
                "_headerText", Build.Text("Header", popup.transform, string.Empty, 0f, 220f),
                "_contentText", Build.Text("Content", popup.transform, string.Empty, 0f, 60f, 800f, 200f),
                "_okayButton", Build.Button("OkButton", popup.transform, "OK", null, -200f, -200f),
                "_cancelButton", Build.Button("CancelButton", popup.transform, "CANCEL", null, 200f, -200f));
            return popup;
        }

        /// <summary>The goal block: the goal trigger over the grid display, stacked under the level.</summary>
        public static GameObject GoalBlock()
        {
            var block = new GameObject("GoalBlock");
            // The block is 10 units high, and its children hang below its origin. The grid display
            // is centred at y -5, so it spans 0 to -10, and GridLines covers the same area at z
            // 0.5, in front of the grid at z 1. The goal trigger at y -2 is scaled to 20 by 4 and
            // spans 0 to -4.
            Build.Add<LevelBlockScript>(block, "_height", 10f, "_autoAdjustBlocks", false);
            var grid = Build.GridDisplay("GridDisplay", block.transform, 20f, 10f);
            grid.transform.localPosition = new Vector3(0f, -5f, 1f);
            var lines = Build.Object("GridLines", block.transform, 0f, -5f, 0.5f);
            lines.transform.localScale = new Vector3(20f, 10f, 1f);
            var goal = Build.Object("Goal", block.transform, 0f, -2f);
            goal.transform.localScale = new Vector3(20f, 4f, 1f);
            // The box keeps its default 1 by 1 size, so the goal object's 20 by 4 scale sets the
            // trigger's area.
            Build.Box(goal, true);
            Build.Add<Assets.Scripts.Level.Goal.GoalScript>(goal,
                "_gridDisplay", grid.GetComponent<Assets.Scripts.Level.Goal.GridDisplayScript>(),
                "_gridLines", Build.Quad(lines, Color.white));
            return block;
        }

        public static GameObject Chevron()
        {
            var chevron = new GameObject("Chevron");
            // The chevron uses the Wing layer. Its solid 1 by 0.4 box is narrower vertically than
            // its unit quad.
            chevron.layer = Constants.Layers.Wing;
            Build.Box(chevron, false, 1f, 0.4f);
            Build.Add<Assets.Scripts.Player.WingChevronScript>(chevron, "_mesh", Build.Quad(chevron, Color.white));
            // The trail lives on a child object, so it follows the chevron without sharing the
            // chevron's renderer.
            Build.Object("Trail", chevron.transform).AddComponent<TrailRenderer>();
            return chevron;
        }

        public static GameObject Effect(string name)
        {
            // Only a default ParticleSystem, used for both the Boost and Explosion prefabs.
            var effect = new GameObject(name);
            effect.AddComponent<ParticleSystem>();
            return effect;
        }

        /// <summary>The ten level buttons of a stage.</summary>
        public static GameObject StageMenu()
        {
            var menu = Build.Ui("StageMenu", null, 0f, 0f, 1000f, 800f);
            menu.AddComponent<StageMenuScript>();
            for (int i = 0; i < 10; i++)
            {
                // Two rows of five. x = -400 + (i % 5) * 200 gives -400, -200, 0, 200 and 400, and
                // y = 200 - (i / 5) * 300 gives 200, then -100. For example, i = 7 becomes
                // "Level8" at (0, -100).
                var button = Build.Ui("Level" + (i + 1), menu.transform, -400f + (i % 5) * 200f, 200f - (i / 5) * 300f, 180f, 250f);
                // The square and the number share one rect, so the number sits on the square. The
                // three chevrons form a row below it, 60 apart.
                Build.Add<LevelButtonScript>(button,
                    "_square", Build.Image("Square", button.transform, Color.white, 0f, 30f, 180f, 180f),
                    "_levelText", Build.Text("Number", button.transform, string.Empty, 0f, 30f, 180f, 180f),
                    "_chevron1", Build.Image("Chevron1", button.transform, Color.white, -60f, -100f, 50f, 40f),
                    "_chevron2", Build.Image("Chevron2", button.transform, Color.white, 0f, -100f, 50f, 40f),
                    "_chevron3", Build.Image("Chevron3", button.transform, Color.white, 60f, -100f, 50f, 40f));
                button.AddComponent<ClickSoundScript>();
            }
            return menu;
        }

        /// <summary>The about page's cube: four side faces for the screenshots.</summary>
        public static GameObject ScreenshotCube()
        {
            var cube = new GameObject("ScreenshotCube");
            var faces = new MeshRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                var face = Build.Object("Face" + (i + 1), cube.transform);
                // Face i is turned 90 * i degrees about y.
                face.transform.localRotation = Quaternion.Euler(0f, 90f * i, 0f);
                // Moving each face half a unit along its rotated -z puts the four faces on the
                // sides of a unit cube, facing out. For example, i = 1 turns (0, 0, -0.5) into
                // (-0.5, 0, 0), and the quad's -z normal then points along -x.
                face.transform.localPosition = face.transform.localRotation * new Vector3(0f, 0f, -0.5f);
                faces[i] = Build.Quad(face, Color.white);
            }
            Build.Add<ScreenshotCubeScript>(cube, "_faces", faces);
            return cube;
        }

        public static GameObject BonusIcon(string name)
        {
            // A 40 by 40 white Image with no parent, used for both bonus prefabs of the win
            // screen.
            return Build.Image(name, null, Color.white, 0f, 0f, 40f, 40f).gameObject;
        }
    }
}
