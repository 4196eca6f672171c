/*
 * Builds level 1-1 from a prefab assembled in code and places parts with chosen private field
 * values. It then plays the level, following the falling wing and checking the parts' positions,
 * rotations, activity and spawned objects. PlayWith swaps the level resource, which the base class
 * restores after each test. It also keeps the spawned Level(Clone) so that Part can reach inactive
 * children, which GameObject.Find does not return. Fields are named as strings, so they must match
 * the scripts' private field names.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Level;
using Assets.Scripts.Ui;
using GliderPlayer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Level parts placed in a level prefab, as a designer would, with the wing falling through them.</summary>
    public class PartsTests : LevelTest
    {
        /// <summary>
        /// Set only by PlayWith, so Part(string) may only be called after it.
        /// </summary>
        private Transform _level;

        /// <summary>Plays level 1-1 built from a level block holding the parts place puts in it.</summary>
        private void PlayWith(Action<Transform> place)
        {
            // The factory runs whenever the prefab is built. place adds the test's parts to the
            // block before it becomes the level.
            UseResource("Levels/Stage1/Level1", Engine.Prefab(() =>
            {
                var block = GameResources.LevelBlock(string.Empty, 50f);
                place(block.transform);
                return block;
            }));
            PlayLevel(1, 1);
            // PlayLevel has already run one frame; this extra frame happens before the level root
            // is looked up.
            Engine.Frame();
            _level = Find("Level(Clone)").transform;
        }

        /// <summary>A part of the level in the scene, active or not.</summary>
        private Transform Part(string name) { return _level.Find(name); }

        /// <summary>
        /// Adds each script type in the order given. This matters because Set below writes to the
        /// first MonoBehaviour found.
        /// </summary>
        private static GameObject Part(Transform block, string name, float x, float y, params Type[] scripts)
        {
            var part = Build.Object(name, block, x, y);
            foreach (var script in scripts) part.AddComponent(script);
            return part;
        }

        /// <summary>
        /// Writes only to the first MonoBehaviour, so parts with two scripts use Build.Set on the
        /// wanted component directly.
        /// </summary>
        private static void Set(GameObject part, params object[] fields) { Build.Set(part.GetComponent<MonoBehaviour>(), fields); }

        /// <summary>
        /// Waits up to 30 s of frames. The callers assert the result, so a wing that stops above y
        /// fails the test.
        /// </summary>
        private static bool WingBelow(float y) { return WaitUntil(() => Wing.transform.position.y < y, 30f); }

        /// <summary>
        /// The signed shortest turn in -180..180. From 350 to 10: 10 - 350 + 180 = -160, Repeat
        /// gives 200, minus 180 gives 20.
        /// </summary>
        private static float Turned(float from, float to) { return Mathf.Repeat(to - from + 180f, 360f) - 180f; }

        private static GameObject Effect(string name) { return Engine.Prefab(() => GameResources.Effect(name)); }

        /// <summary>
        /// Shots have no gravity and a 0.3 box. disableOnCollision is true for gun shots and false
        /// for enemy shots.
        /// </summary>
        private static GameObject Projectile(string name, bool disableOnCollision)
        {
            return Engine.Prefab(() =>
            {
                var shot = new GameObject(name);
                shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
                Build.Box(shot, false, 0.3f, 0.3f);
                Build.Add<EnemyProjectileScript>(shot, "_disableOnCollision", disableOnCollision);
                return shot;
            });
        }

        /// <summary>
        /// Matches by exact name, so clones are counted as the engine lists them.
        /// </summary>
        private static GameObject[] Live(string name) { return Engine.AllObjects.Where(go => go.name == name).ToArray(); }

        [Fact]
        public void MovingPartsMoveSpinFollowAndStickAsTheWingFalls()
        {
            PlayWith(b =>
            {
                // A linear curve over distance 4 along +x: Mover starts at x 8 and is expected at
                // (12, -5) after 1.5 s.
                Set(Part(b, "Mover", 8f, -5f, typeof(MoveScript)), "_curve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_direction", new Vector2(1f, 0f), "_distance", 4f);
                // Spinner at -90 degrees per second turns -45 in 0.5 s. The clockwise Spinwheel
                // turns -15, so it runs at 30 per second.
                Set(Part(b, "Spinner", -8f, -5f, typeof(SpinScript)), "_speed", -90f);
                Set(Part(b, "Wheel", -8f, -10f, typeof(RotateThisTransform)), "_spinnerType", RotateThisTransform.SpinnerType.Spinwheel, "_rotatesClockwise", true);
                var path = Part(b, "Path", 0f, 0f).transform;
                Part(path, "P1", 5f, -10f);
                Part(path, "P2", -5f, -20f);
                // With threshold 0, Follower waits at its start, then follows P1 at (5, -10) and
                // P2 at (-5, -20).
                Set(Part(b, "Follower", 5f, -2f, typeof(FollowPathScript)), "_path", path, "_threshold", 0f);
                Set(Part(b, "Sticky", 0f, -10f, typeof(StickyScript)), "_threshold", 5f, "_travelDistance", 10f, "_lateralSpeed", 1f, "_exitMode", StickyScript.StickyScriptExitMode.Lateral);
                // The placeholder is expected to spawn the prefab's clone as its first child at
                // the placeholder's own position.
                Set(Part(b, "Placeholder", -5f, -30f, typeof(ObjectPlaceholderScript)), "_prefab", Engine.Prefab(() => new GameObject("Placed")));
                // In level 1-1, only the part set for level 1 stays active. The level 2 and stage
                // 2 parts are switched off.
                Set(Part(b, "InLevel1", 0f, 0f, typeof(EnableInLevelScript)), "_level", 1);
                Set(Part(b, "InLevel2", 0f, 0f, typeof(EnableInLevelScript)), "_level", 2);
                Set(Part(b, "InStage2", 0f, 0f, typeof(EnableInLevelScript)), "_stage", 2);
                var power = Part(b, "PowerUp", 3f, -3f);
                Build.Quad(power, Color.white);
                // The expected red channel is 1 - PingPong(time, 2) / 2, cycling over 4 s between
                // the two colours.
                Build.Add<PowerUpLerp>(power, "_powerUpMain", Color.red, "_powerUpMain1", Color.black);
                // Parallax moves by half the camera's y travel: from -20, a camera drop of 4 moves
                // it to -22.
                Set(Part(b, "Parallax", 0f, -20f, typeof(ParallaxLayerScript)), "_movementRate", new Vector2(0f, 0.5f));
            });
            var placed = Part("Placeholder").GetChild(0);
            Assert.Equal("Placed(Clone)", placed.name);
            Assert.Equal(new Vector3(-5f, -30f, 0f), placed.position);
            Assert.True(Part("InLevel1").gameObject.activeSelf);
            Assert.False(Part("InLevel2").gameObject.activeSelf);
            Assert.False(Part("InStage2").gameObject.activeSelf);

            // Start angles and camera height are recorded so the later checks measure change, not
            // absolute values.
            var angles = new[] { "Spinner", "Wheel" }.Select(n => Part(n).rotation.eulerAngles.z).ToArray();
            var camera = Camera.main.transform.position.y;
            Wait(0.5f);
            Assert.Equal(-45f, Turned(angles[0], Part("Spinner").rotation.eulerAngles.z), 1);
            Assert.Equal(-15f, Turned(angles[1], Part("Wheel").rotation.eulerAngles.z), 1);
            Wait(1f);
            Assert.Equal(new Vector3(12f, -5f, 0f), Part("Mover").position);
            Assert.Equal(1f - Mathf.PingPong(Time.time, 2f) / 2f, Part("PowerUp").GetComponent<Renderer>().material.color.r, 3);
            Assert.Equal(-20f + 0.5f * (Camera.main.transform.position.y - camera), Part("Parallax").position.y, 1);

            var sticky = Part("Sticky");
            Assert.False(sticky.GetComponent<StickyScript>().CurrentlyActive);
            Assert.Equal(new Vector3(5f, -2f, 0f), Part("Follower").position);
            Assert.True(WingBelow(-6f));
            Assert.Equal(5f, Part("Follower").position.x, 3);
            // After the wing passes -6, Follower keeps x 5 and matches the wing's height.
            Assert.Equal(Wing.transform.position.y, Part("Follower").position.y, 0);
            Assert.True(sticky.GetComponent<StickyScript>().CurrentlyActive);
            // The threshold of 5 keeps Sticky 5 below the wing while it moves sideways.
            Assert.Equal(Wing.transform.position.y - 5f, sticky.position.y, 1);
            Assert.NotEqual(0f, sticky.position.x);
            Assert.True(WingBelow(-15f));
            // On the leg from (5, -10) to (-5, -20), x equals y + 15, so Follower's x tracks the
            // wing's height along that diagonal.
            Assert.Equal(Wing.transform.position.y + 15f, Part("Follower").position.x, 0);
            Assert.InRange(sticky.position.x, -12f, 12f);
            // The Lateral exit releases the part, carries it out to |x| of at least 50 and then
            // deactivates it.
            Assert.True(WaitUntil(() => !sticky.GetComponent<StickyScript>().CurrentlyActive, 3f));
            Assert.True(WaitUntil(() => !sticky.gameObject.activeSelf, 3f));
            Assert.True(Mathf.Abs(sticky.position.x) >= 50f);
            // At the path end (-5, -20) Follower deactivates, and the level logs Complete.
            Assert.True(WingBelow(-20.5f));
            Assert.False(Part("Follower").gameObject.activeSelf);
            Assert.Equal(new Vector3(-5f, -20f, 0f), Part("Follower").position);
            Assert.True(Logged("Complete"));
        }

        [Fact]
        public void SpinnersTurnAtTheirTypesSpeedAndAnUndefinedOneThrows()
        {
            var types = new[] { RotateThisTransform.SpinnerType.Baton, RotateThisTransform.SpinnerType.BouncyBox, RotateThisTransform.SpinnerType.BouncyBumper, RotateThisTransform.SpinnerType.BoxSpinner, RotateThisTransform.SpinnerType.HurtBox, RotateThisTransform.SpinnerType.Spinwheel };
            PlayWith(b =>
            {
                // Only BoxSpinner is set clockwise, which is why its turn is the only negative
                // one.
                foreach (var type in types) Set(Part(b, type.ToString(), 0f, -5f, typeof(RotateThisTransform)), "_spinnerType", type, "_rotatesClockwise", type == RotateThisTransform.SpinnerType.BoxSpinner);
                // This part gets no spinner type. The level must log a message and leave it at 0
                // degrees.
                Part(b, "Undefined", 0f, -5f, typeof(RotateThisTransform));
            });
            Assert.True(Logged("Set the Spinner Type"));
            var angles = types.Select(t => Part(t.ToString()).rotation.eulerAngles.z).ToArray();
            Wait(0.5f);
            var turned = types.Select((t, i) => (float)Math.Round(Turned(angles[i], Part(t.ToString()).rotation.eulerAngles.z))).ToArray();
            // Half a second at each type's rate gives 90, 120, 120, -60, 180 and 30 degrees per
            // second.
            Assert.Equal(new[] { 45f, 60f, 60f, -30f, 90f, 15f }, turned);
            // BouncyBox and HurtBox are expected to be scaled to 1.5; BouncyBumper stays at 1.
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Part("BouncyBox").localScale);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Part("HurtBox").localScale);
            Assert.Equal(Vector3.one, Part("BouncyBumper").localScale);
            Assert.Equal(0f, Part("Undefined").rotation.eulerAngles.z);
        }

        [Fact]
        public void StickyPartsLeaveByTheirExitMode()
        {
            PlayWith(b =>
            {
                var modes = (StickyScript.StickyScriptExitMode[])Enum.GetValues(typeof(StickyScript.StickyScriptExitMode));
                foreach (var mode in modes)
                {
                    // Parts are spaced by enum value: x = -9 + 6 * value, so 0 gives -9 and 1
                    // gives -3. Each has a Sprite child for FadeOut to fade.
                    var sticky = Part(b, mode.ToString(), -9f + 6f * (int)mode, -10f, typeof(StickyScript));
                    Set(sticky, "_threshold", 5f, "_travelDistance", 5f, "_exitMode", mode);
                    Part(sticky.transform, "Sprite", 0f, 0f).AddComponent<SpriteRenderer>();
                }
            });
            var vertical = Part("Vertical");
            Assert.True(WingBelow(-9f));
            Assert.All(new[] { "Vertical", "Lateral", "Disappear", "FadeOut" }, n => Assert.True(Part(n).GetComponent<StickyScript>().CurrentlyActive));
            // With travel 5, Vertical stops while Lateral and Disappear are already inactive.
            // FadeOut is half-faded after 0.25 s and inactive 0.3 s later.
            Assert.True(WaitUntil(() => !vertical.GetComponent<StickyScript>().CurrentlyActive, 1f));
            Assert.False(Part("Lateral").gameObject.activeSelf);
            Assert.False(Part("Disappear").gameObject.activeSelf);
            var fading = Part("FadeOut").GetComponentInChildren<SpriteRenderer>();
            Assert.True(Part("FadeOut").gameObject.activeSelf);
            Wait(0.25f);
            Assert.InRange(fading.color.a, 0.01f, 0.99f);
            var stop = vertical.position;
            Wait(0.3f);
            Assert.False(Part("FadeOut").gameObject.activeSelf);
            Assert.Equal(stop, vertical.position);
            Assert.True(vertical.gameObject.activeSelf);
            // Vertical stays active and still at y -15 after it releases.
            Assert.Equal(-15f, vertical.position.y, 0);
        }

        [Fact]
        public void GunFiresInItsBandAlongItsMuzzleAndEnemiesWhileStuck()
        {
            PlayWith(b =>
            {
                var gun = Part(b, "Gun", 8f, -15f, typeof(GunScript));
                var muzzle = Part(gun.transform, "Muzzle", 1f, 0f);
                muzzle.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                // Gun at y -15 with activation distance 3. The first shot is expected one frame
                // after the wing passes -11.9, starting at x 9 and moving at (10, 0).
                Set(gun, "_distanceActivate", 3f, "_distanceDeactivate", 8f, "_fireDelay", 0.5f, "_projectilePrefab", Projectile("GunShot", true), "_projectileSpeed", 10f, "_projectileStart", muzzle.transform);
                var enemy = Part(b, "Enemy", 0f, -35f, typeof(StickyScript), typeof(EnemyScript));
                Build.Set(enemy.GetComponent<StickyScript>(), "_threshold", 8f, "_travelDistance", 6f);
                Build.Set(enemy.GetComponent<EnemyScript>(), "_fireDelay", 0.5f, "_projectilePrefab", Projectile("EnemyShot", false), "_projectileStart", enemy.transform, "_velocity", new Vector2(5f, 0f), "_projectileLifeTime", 1.2f, "_fireSoundEffect", AudioScript.SoundEffect.EnemyFire2);
            });
            Assert.True(WingBelow(-11.9f));
            Assert.Empty(Live("GunShot(Clone)"));
            Engine.Frame();
            var shot = Live("GunShot(Clone)").Single();
            Assert.Equal(9f, shot.transform.position.x, 3);
            Assert.True(Find<AudioSource>("EnemyFire1").isPlaying);
            Wait(0.1f);
            Assert.Equal(new Vector2(10f, 0f), shot.GetComponent<Rigidbody2D>().velocity);
            Assert.True(WaitUntil(() => !shot.activeSelf, 1f));
            Assert.InRange(shot.transform.position.x, 12f, 13f);

            // A set collects every distinct shot while the wing falls to -23. A 0.5 s delay gives
            // 5 to 7 shots.
            var shots = new System.Collections.Generic.HashSet<GameObject>();
            Assert.True(WaitUntil(() => { shots.UnionWith(Live("GunShot(Clone)")); return Wing.transform.position.y < -23f; }, 10f));
            Assert.InRange(shots.Count, 5, 7);
            Wait(1f);
            Assert.Empty(Live("GunShot(Clone)"));

            var enemy = Part("Enemy").GetComponent<StickyScript>();
            Assert.Empty(Live("EnemyShot(Clone)"));
            // The enemy must fire exactly three shots while stuck, each moving at (5, 0).
            Assert.True(WaitUntil(() => enemy.CurrentlyActive, 5f));
            shots.Clear();
            Assert.True(WaitUntil(() => { shots.UnionWith(Live("EnemyShot(Clone)")); return !enemy.CurrentlyActive; }, 5f));
            Assert.Equal(3, shots.Count);
            Assert.True(Find<AudioSource>("EnemyFire2").isPlaying);
            var last = shots.Last();
            Assert.Equal(new Vector2(5f, 0f), last.GetComponent<Rigidbody2D>().velocity);
            // With a lifetime of 1.2 s, the last shot is still active after 1 s and gone after 1.3
            // s.
            Wait(1f);
            Assert.True(last.activeSelf);
            Wait(0.3f);
            Assert.False(last.activeSelf);
            Assert.Empty(Live("EnemyShot(Clone)"));
        }

        [Fact]
        public void GunKeepsFiringAboveItsBandOnceOnAndStopsBelowIt()
        {
            PlayWith(b =>
            {
                var gun = Part(b, "Gun", 8f, -15f, typeof(GunScript));
                // Activation at -15 + 3 = -12 and deactivation at -15 - 8 = -23 bound the firing
                // band.
                gun.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                Set(gun, "_distanceActivate", 3f, "_distanceDeactivate", 8f, "_projectilePrefab", Projectile("GunShot", true), "_projectileSpeed", 10f, "_projectileStart", gun.transform);
                var lift = Part(b, "Lift", 0f, -18f, typeof(TeleporterScript));
                Build.Box(lift, true, 6f, 1f);
                // The lift sends the wing up to Top at (-8, 0), above the band. Shots must keep
                // coming there until the wing drops below -23.
                Set(lift, "_target", Part(b, "Top", -8f, 0f).transform);
            });
            Assert.True(WaitUntil(() => Live("GunShot(Clone)").Any(), 10f));
            Assert.InRange(Wing.transform.position.y, -12.1f, -12f);
            Assert.True(WaitUntil(() => Wing.transform.position.x < -7f, 10f));
            Wait(0.5f);
            var shots = Live("GunShot(Clone)");
            Wait(0.5f);
            Assert.True(Wing.transform.position.y > -12f);
            Assert.NotEmpty(Live("GunShot(Clone)").Except(shots));
            Assert.True(WingBelow(-23f));
            Wait(0.5f);
            shots = Live("GunShot(Clone)");
            Wait(0.5f);
            Assert.Empty(Live("GunShot(Clone)").Except(shots));
        }

        [Fact]
        public void ChasersPursueTheWingAndHurtBoxesShatter()
        {
            PlayWith(b =>
            {
                var chaser = Part(b, "Chaser", 8f, -20f, typeof(ChaseScript), typeof(EnemyWingPhysicsScript));
                // The Hurt layer and a large 14x10 box centred at y -20 reach up to -15. The
                // Rigidbody2D is expected once the wing is between -15 and -14.5.
                chaser.layer = Constants.Layers.Hurt;
                Build.Box(chaser, true, 14f, 10f);
                Build.Box(chaser, false, 1f, 0.5f);
                var path = Part(b, "ChasePath", 0f, 0f).transform;
                Part(path, "C1", 8f, -35f);
                // With velocity alignment, the chaser is expected to face 270 degrees while
                // heading down its path to C1.
                Set(chaser, "_path", path, "_alignWithVelocity", true, "_dieOnWingCollision", true, "_diePrefab", Effect("ChaserDie"));
                Build.Set(chaser.GetComponent<EnemyWingPhysicsScript>(), "_liftCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_dragCurve", AnimationCurve.Linear(0f, 0.1f, 1f, 1f));
                var glider = Part(b, "Glider", -8f, -12f, typeof(ChaseScript), typeof(EnemyWingPhysicsScript));
                // Zero force and gravity scale 1 make Glider fall, expected between -2 and -2.6
                // after 1.2 s.
                Set(glider, "_chaseOnEnable", true, "_force", 0f, "_gravityScale", 1f);
                Build.Set(glider.GetComponent<EnemyWingPhysicsScript>(), "_liftCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_dragCurve", AnimationCurve.Linear(0f, 0.1f, 1f, 1f));
                foreach (var x in new[] { -6f, 6f })
                {
                    var rock = Part(b, "Rock" + x, x, -3f, typeof(DieScript));
                    rock.AddComponent<Rigidbody2D>();
                    Build.Box(rock, false, 0.5f, 0.5f);
                    Set(rock, "_particleSystemPrefab", Effect("RockDie"));
                    // Only the left ledge has PreventDieScript, so Rock-6 survives and Rock6 dies,
                    // spawning RockDie at x 6.
                    Build.Box(Part(b, "Ledge" + x, x, -8f, x < 0 ? typeof(PreventDieScript) : typeof(BoxCollider2D)), false, 3f, 1f);
                }
                var hurt = Part(b, "HurtBox", 0f, -40f, typeof(RotateThisTransform));
                hurt.layer = Constants.Layers.Hurt;
                Build.Quad(hurt, Color.white);
                Build.Box(hurt);
                Set(hurt, "_spinnerType", RotateThisTransform.SpinnerType.HurtBox);
            });
            Wait(1.2f);
            Assert.True(Part("Rock-6").gameObject.activeSelf);
            Assert.False(Part("Rock6").gameObject.activeSelf);
            var rockDie = Find("RockDie(Clone)");
            Assert.Equal(6f, rockDie.transform.position.x, 3);
            Assert.InRange(Part("Glider").GetComponent<Rigidbody2D>().velocity.y, -2.6f, -2f);

            var chaser = Part("Chaser");
            Assert.True(WaitUntil(() => chaser.GetComponent<Rigidbody2D>() != null, 10f));
            // A destroyed object compares false in Unity, so this checks that the RockDie effect
            // has been removed.
            Assert.False(rockDie);
            Assert.InRange(Wing.transform.position.y, -15f, -14.5f);
            Assert.Equal(new Vector3(8f, -20f, 0f), chaser.position);
            Wait(2f);
            Assert.Equal(8f, chaser.position.x, 1);
            Assert.True(chaser.position.y < -21f);
            Assert.Equal(270f, chaser.rotation.eulerAngles.z, 0);
            Assert.True(WaitUntil(() => !chaser.gameObject.activeSelf, 10f));
            Assert.True(chaser.position.x < 4f);
            // The chaser dies on touching the wing, costs one chevron and leaves ChaserDie at its
            // position.
            Assert.Equal(4, Wing.ChevronCount);
            Assert.Equal(chaser.position, Find("ChaserDie(Clone)").transform.position);

            // Touching the HurtBox costs another chevron. The box shatters into triangles that
            // fade to alpha 0.1..0.5 by 0.75 s and are gone by 1.55 s.
            Assert.True(WaitUntil(() => !Part("HurtBox"), 10f));
            Assert.Equal(3, Wing.ChevronCount);
            var pieces = Live("Triangle 0").Concat(Live("Triangle 1")).Select(p => p.GetComponent<Renderer>().material).ToArray();
            Assert.NotEmpty(pieces);
            Wait(0.75f);
            Assert.All(pieces, m => Assert.InRange(m.color.a, 0.1f, 0.5f));
            Wait(0.8f);
            Assert.Empty(Live("Triangle 0"));
        }

        private static void Chaser(Transform block, string name, float x, float y, Vector3? target, params string[] dieFlags)
        {
            var chaser = Part(block, name, x, y, typeof(ChaseScript));
            Build.Box(chaser, false, 1f, 1f);
            Set(chaser, "_chaseOnEnable", true, "_diePrefab", Effect("ChaserDie"));
            // Each named flag is set to true. With no target, no path is made and the chaser
            // pursues the wing.
            foreach (var flag in dieFlags) Set(chaser, flag, true);
            if (target == null) return;
            var path = Part(block, name + "Path", 0f, 0f).transform;
            Part(path, "Point", target.Value.x, target.Value.y);
            Set(chaser, "_path", path);
        }

        [Fact]
        public void ChasersDieOnlyOnWhatTheirFlagsName()
        {
            PlayWith(b =>
            {
                // The block spans x -12..-6 with its top at -7.5. Falling 1-unit chasers land
                // centred at y -7.
                Chaser(b, "WallDier", 9f, -3f, new Vector3(20f, -3f), "_dieOnWallCollision");
                Chaser(b, "HurtDier", -11f, -3f, new Vector3(-11f, -15f), "_dieOnHurtCollision");
                Chaser(b, "Survivor", -7f, -3f, new Vector3(-7f, -15f), "_dieOnWallCollision");
                Chaser(b, "Pursuer", 6f, -8f, null);
                var block = Part(b, "Block", -9f, -8f);
                block.layer = Constants.Layers.Hurt;
                Build.Box(block, false, 6f, 1f);
            });
            var pursuer = Part("Pursuer").GetComponent<ChaseScript>();
            // After hitting the wing, the pursuer keeps the same velocity for a while, then
            // changes it again.
            Assert.True(WaitUntil(() => (float)Get(pursuer, "_wingCollisionTimer") > 0f, 5f));
            Wait(0.5f);
            var coasting = pursuer.GetComponent<Rigidbody2D>().velocity;
            Wait(0.3f);
            Assert.Equal(coasting, pursuer.GetComponent<Rigidbody2D>().velocity);
            Wait(0.8f);
            Assert.NotEqual(coasting, pursuer.GetComponent<Rigidbody2D>().velocity);
            Assert.True(pursuer.gameObject.activeSelf);
            Assert.False(Part("WallDier").gameObject.activeSelf);
            Assert.Equal(12.5f, Part("WallDier").position.x, 1);
            Assert.False(Part("HurtDier").gameObject.activeSelf);
            Assert.Equal(-7f, Part("HurtDier").position.y, 1);
            Assert.True(Part("Survivor").gameObject.activeSelf);
            Assert.Equal(-7f, Part("Survivor").position.y, 1);
            // Effects are sorted by x, largest first, to line up with WallDier then HurtDier.
            Assert.Equal(new[] { Part("WallDier").position, Part("HurtDier").position }, Live("ChaserDie(Clone)").Select(d => d.transform.position).OrderByDescending(p => p.x));
        }

        private static void Portal(Transform block, string name, float x, float y, float height, Transform target)
        {
            var portal = Part(block, name, x, y, typeof(TeleporterScript));
            Build.Box(portal, true, 6f, height);
            Set(portal, "_target", target);
        }

        [Fact]
        public void FieldsPullThrowTeleportAndLiftTheWing()
        {
            PlayWith(b =>
            {
                // The well is given rotation 0. PortalA leads to Exit at (6, -36), and PortalB
                // stands on that exit pointing back.
                var well = Part(b, "Well", 0f, -15f, typeof(GravityWellScript));
                Build.Box(well, true, 10f, 10f);
                Set(well, "_rotationSpeed", 0f);
                Portal(b, "PortalA", 0f, -28f, 1f, Part(b, "Exit", 6f, -36f).transform);
                Portal(b, "PortalB", 6f, -36f, 3f, b.Find("PortalA"));
                var thermal = Part(b, "Thermal", 6f, -45f);
                thermal.transform.localScale = new Vector3(6f, 10f, 1f);
                Build.Quad(thermal, Color.white);
                Build.Box(thermal, true);
                thermal.AddComponent<ThermalScript>();
            });
            // The wing is held near -15 for about 3 s, then thrown.
            Assert.True(WingBelow(-9.8f));
            Wait(2.9f);
            Assert.InRange(Wing.transform.position.y, -16f, -14f);
            Wait(0.6f);
            Assert.True(Mathf.Abs(Wing.transform.position.y + 15f) > 1.5f);
            Assert.True(WingBelow(-20f));

            Assert.True(WaitUntil(() => !Wing.gameObject.activeSelf, 5f));
            var entered = Time.time;
            var velocity = Wing.Velocity;
            Assert.True(WaitUntil(() => Wing.gameObject.activeSelf, 1f));
            // The wing is inactive for about 0.35 s and reappears at the exit with its velocity
            // unchanged.
            Assert.Equal(0.35f, Time.time - entered, 1);
            Assert.Equal(new Vector3(6f, -36f, 0f), Wing.transform.position);
            Assert.Equal(velocity, Wing.Velocity);
            // It stays at x 6, so PortalB does not send it straight back.
            Wait(1f);
            Assert.True(Wing.gameObject.activeSelf);
            Assert.Equal(6f, Wing.transform.position.x, 1);

            // The 6x10 thermal at -45 must hold the wing between -41 and -39.5 for 4 s.
            Assert.True(WingBelow(-40f));
            Wait(4f);
            Assert.InRange(Wing.transform.position.y, -41f, -39.5f);
        }

        [Fact]
        public void GravityWellThrowsAfterThreeSecondsCaughtForTwoAndAHalf()
        {
            PlayWith(b => Build.Box(Part(b, "Well", 0f, -15f, typeof(GravityWellScript)), true, 10f, 10f));
            var well = Part("Well").GetComponent<GravityWellScript>();
            Func<string, float> timer = name => (float)Get(well, name);
            var angle = well.transform.rotation.eulerAngles.z;
            Wait(1f);
            // The default rotation is 30 degrees per second.
            Assert.Equal(30f, Turned(angle, well.transform.rotation.eulerAngles.z), 1);
            Assert.True(WaitUntil(() => timer("_catchTimer") > 0f, 10f));
            var caught = Time.time;
            Assert.True(WaitUntil(() => timer("_throwTimer") > 0f, 5f));
            // A catch lasts 3 s. After the throw, _catchTimer is 0 and _throwTimer ends 2.5 s
            // later.
            Assert.Equal(3f, Time.time - caught, 1);
            var thrown = Time.time;
            Wait(2.4f);
            Assert.Equal(0f, timer("_catchTimer"));
            Assert.True(WaitUntil(() => timer("_throwTimer") <= 0f, 1f));
            Assert.Equal(2.5f, Time.time - thrown, 1);
        }

        [Fact]
        public void PortalsWaitOutTheCooldownAndOneWithoutTargetOnlyLogs()
        {
            PlayWith(b =>
            {
                Portal(b, "PortalA", 0f, -5f, 1f, Part(b, "ExitA", 6f, -10f).transform);
                Portal(b, "PortalB", 6f, -10f, 3f, b.Find("PortalA"));
                Portal(b, "PortalD", 6f, -15f, 1f, null);
                Portal(b, "PortalC", 6f, -20f, 1f, Part(b, "ExitC", -6f, -30f).transform);
            });
            // PortalD has no target. It must log its name and let the wing pass through active at
            // x 6.
            Assert.True(Logged("Teleporter does not have a target: PortalD"));
            Assert.True(WaitUntil(() => Wing.transform.position.x == 6f, 5f));
            Assert.Equal(-10f, Wing.transform.position.y, 1);
            Assert.True(WingBelow(-15.5f));
            Assert.True(Wing.gameObject.activeSelf);
            Assert.Equal(6f, Wing.transform.position.x);
            Assert.True(WaitUntil(() => Wing.transform.position.x == -6f, 5f));
            Assert.Equal(-30f, Wing.transform.position.y, 1);
        }

        /// <summary>A panel under a canvas-like rect in the level, with children of the given sizes.</summary>
        private RectTransform[] PlayWithPanel(bool horizontal, bool animate, params Vector2[] sizes)
        {
            PlayWith(b =>
            {
                // A 1080x1920 canvas-like rect holds a 300x10 panel. The result is the panel
                // followed by its children in order.
                var panel = Build.Ui("Panel", Build.Ui("Canvas", b, 0f, -5f, 1080f, 1920f).transform, 0f, 0f, 300f, 10f);
                Build.Add<StackPanelScript>(panel, "_horizontal", horizontal, "_animate", animate, "_fitHeightToContent", true);
                for (int i = 0; i < sizes.Length; i++) Build.Ui("Item" + i, panel.transform, 0f, 0f, sizes[i].x, sizes[i].y);
            });
            var items = (RectTransform)Part("Canvas/Panel");
            return new[] { items }.Concat(items.Cast<RectTransform>()).ToArray();
        }

        private static float[] Ys(RectTransform[] rects) { return rects.Skip(1).Select(r => r.localPosition.y).ToArray(); }

        [Fact]
        public void StackPanelStacksItsActiveChildrenDownwardAndFits()
        {
            var panel = PlayWithPanel(false, false, new Vector2(100f, 40f), new Vector2(80f, 60f), new Vector2(100f, 30f));
            Assert.Equal(new[] { 0f, -45f, -110f }, Ys(panel));
            Assert.Equal(new Vector2(300f, 145f), panel[0].sizeDelta);
            panel[2].gameObject.SetActive(false);
            // After hiding the third item, one frame must re-lay out the panel: height 145 becomes
            // 80 and the third y becomes -45.
            Engine.Frame();
            Assert.Equal(new[] { 0f, -45f, -45f }, Ys(panel));
            Assert.Equal(new Vector2(300f, 80f), panel[0].sizeDelta);
        }

        [Fact]
        public void StackPanelCentresARowAndEasesItsChildrenWhenAnimated()
        {
            var row = PlayWithPanel(true, false, new Vector2(100f, 40f), new Vector2(60f, 80f), new Vector2(40f, 20f));
            Assert.Equal(new[] { -107.5f, -2.5f, 62.5f }, row.Skip(1).Select(r => r.localPosition.x));
            Assert.Equal(new Vector2(215f, 10f), row[0].sizeDelta);

            var column = PlayWithPanel(false, true, new Vector2(100f, 40f), new Vector2(80f, 60f));
            // Animated layout closes a sixth of the remaining gap each frame. After one frame that
            // is 1/6 of -45; after two, 1 - (5/6)^2 = 11/36.
            Assert.Equal(-45f / 6f, column[2].localPosition.y, 3);
            Engine.Frame();
            Assert.Equal(-45f * (1f - 25f / 36f), column[2].localPosition.y, 3);
            Wait(1f);
            // One second later the items sit at their final places, compared at two decimals.
            Assert.Equal(new[] { 0f, -45f }, Ys(column).Select(y => (float)Math.Round(y, 2)));
        }
    }
}
