// The host's part of Unity: builds the game's scene in code, as the Unity scene would hold it,
// with the real classes of src/ and their inspector values. Art is blank placeholder sprites and
// clips with names. Everything is built under an inactive root, so every field is wired before
// any Awake, then the root is activated.
using System.Collections.Generic;
using Audio;
using GameUI;
using GameUI.States;
using Gameplay;
using Gameplay.Animals;
using Gameplay.Animals.Spawners;
using Gameplay.Animals.Spawners.PathCalculators;
using Gameplay.Audio;
using Gameplay.Player;
using Locations;
using UnityEngine;
using UnityEngine.UI;

namespace ShootingFish.Example
{
    /// <summary>
    /// Direct references to the objects a host needs to inspect or drive, filled in by
    /// SceneBuilder.Build.
    /// </summary>
    public class Scene
    {
        public GameObject root;
        public StateMachine stateMachine;
        public PlayerBehaviour player;
        public Camera camera;
        public SpawnersControllerBehaviour spawners;
        public BezierAnimalsSpawnerBehaviour fishSpawner, angrySpawner;
        public StampedeAnimalsSpawnerBehaviour stampedeSpawner;
        public GlobalConfigurationBehaviour config;
        public Canvas canvas;

        /// <summary>
        /// Returns the first registered state of type T, or null when none matches. Each state type
        /// is added once by BuildUI.
        /// </summary>
        public T State<T>() where T : StateBehaviour { return stateMachine.states.Find(s => s is T) as T; }
    }

    public static class SceneBuilder
    {
        /// <summary>
        /// The order here matches the rows of FishNames. The names are reused for resource paths,
        /// scenery objects, start points and choose-location buttons.
        /// </summary>
        public static readonly string[] Locations = { "Florida", "RedSea", "Panama" };

        /// <summary>
        /// Each row has five fish. Index 3 is built as the special fish and index 4 as the angry
        /// one, for example Sawfish and Barracuda for Florida.
        /// </summary>
        static readonly string[][] FishNames =
        {
            new[] { "Grouper", "Snapper", "Tarpon", "Sawfish", "Barracuda" },
            new[] { "Clownfish", "Lionfish", "Parrotfish", "Manta Ray", "Moray Eel" },
            new[] { "Angelfish", "Sailfish", "Snook", "Whale Shark", "Bull Shark" },
        };

        /// <summary>
        /// The default parent for Ui, Btn, Txt, Img and Anim when no parent is passed. It is static
        /// and changed as BuildUI goes, so the order of calls decides where each UI element lands.
        /// </summary>
        static Transform uiParent;

        /// <summary>Builds and starts the scene: the Loading Screen is the current state when it returns.</summary>
        public static Scene Build(bool developer)
        {
            var scene = new Scene();
            var prefabs = new GameObject("Prefabs");
            // This holder is never activated, so the fish, blood, spear and speargun templates
            // under it stay inactive. It is also not under scene.root, so activating the root
            // leaves it alone.
            prefabs.SetActive(false);
            // Fish are registered before anything under scene.root exists, so their resource
            // entries are already in place when the root is activated.
            RegisterFish(prefabs.transform);
            scene.root = new GameObject("Scene");
            scene.root.SetActive(false);
            Transform root = scene.root.transform;

            // Global configuration comes first under the root. Its angry-animal time-scale values
            // and ads timeout are set directly on the component.
            scene.config = Add<GlobalConfigurationBehaviour>("GlobalConfiguration", root);
            scene.config.angryAnimalsTimeMultiplierConfiguration = new TimeManagerBehaviour.TimeScaleMultiplierInfo
            {
                multiplier = 0.2f, realTimeDuration = 4f, realTimeEaseInDuration = 0.3f, realTimeEaseOutDuration = 0.5f, replacePower = 1f,
            };
            scene.config.tooMuchTimeOnAdsDownload = 3f;
            Add<TimeManagerBehaviour>("TimeManager", root);
            Add<RealtimeDelayDelegator>("RealtimeDelayDelegator", root);
            Add<DuckHunterModel>("DuckHunterModel", root);
            Add<DuckHunterStats>("DuckHunterStats", root);
            Add<AlbumManagerBehaviour>("AlbumManager", root);
            Add<AnimalLoaderBehaviour>("AnimalLoader", root);
            Add<SoundsManagerBehaviour>("SoundsManager", root);
            // Only the developer flag from the command line reaches the game through this
            // component.
            Add<DeveloperModeBehaviour>("DeveloperMode", root).isDeveloper = developer;
            Add<DeadAnimalsControllerBehaviour>("DeadAnimalsController", root).transform.position = new Vector3(0, -100, 0);
            var blood = Child("bloodParticles", prefabs.transform);
            blood.AddComponent<ParticleSystem>().duration = 1.5f;
            // The blood effect is the particles spawner's only prefab.
            Add<ParticlesSpawnerBehaviour>("ParticlesSpawner", root).particlesPrefabs.Add(blood);

            // World, ambience and UI must be built in this order. BuildUI reads
            // scene.angrySpawner, which BuildWorld sets.
            BuildWorld(scene, root, prefabs.transform);
            BuildAmbience(root);
            BuildUI(scene, root);
            scene.root.SetActive(true);
            return scene;
        }

        static void RegisterFish(Transform prefabs)
        {
            for (int l = 0; l < Locations.Length; l++)
            {
                for (int f = 0; f < FishNames[l].Length; f++)
                {
                    // A fish's index within its location decides its kind. Index 4 becomes an
                    // AngryAnimalBehaviour, and every other index a plain AnimalBehaviour.
                    bool angry = f == 4;
                    string fishName = FishNames[l][f];
                    // Spaces are removed only from the object name, so "Manta Ray" becomes
                    // "MantaRay" in the resource path while fishName keeps the space.
                    var go = Child(fishName.Replace(" ", ""), prefabs);
                    // The Animal layer, collider and kinematic rigidbody give each fish something
                    // on that layer for the game's hit tests.
                    go.layer = LayerMask.NameToLayer("Animal");
                    go.AddComponent<SphereCollider>().radius = 1f;
                    go.AddComponent<Rigidbody>().isKinematic = true;
                    go.AddComponent<PausableAnimatorBehaviour>();
                    go.AddComponent<Renderer>().sharedMaterial = new Material(fishName);
                    // Each fish gets a base material plus light and dark variants for
                    // RandomMaterialBehaviour to choose from.
                    go.AddComponent<RandomMaterialBehaviour>().materialsToChooseFrom = new[] { new Material(fishName + " light"), new Material(fishName + " dark") };
                    go.AddComponent<OutlineMaterialControllerBehaviour>();
                    AnimalBehaviour fish = angry ? go.AddComponent<AngryAnimalBehaviour>() : go.AddComponent<AnimalBehaviour>();
                    fish.fishName = fishName;
                    // Only index 3 is special, and its weight of 0.3 against 1 for the others
                    // makes it the least likely pick when weights are used.
                    fish.isSpecial = f == 3;
                    fish.probabilityWeight = f == 3 ? 0.3f : 1f;
                    fish.icon = new Sprite(fishName + " icon");
                    fish.dieSoundConfig = Sound("fish die");
                    // The key is Fish/Models/<location>/<object name>, for example
                    // Fish/Models/RedSea/MantaRay.
                    Resources.Add("Fish/Models/" + Locations[l] + "/" + go.name, go);
                }
            }
        }

        static void BuildWorld(Scene scene, Transform root, Transform prefabs)
        {
            // Builds two large box colliders on their own named layers: an upright wall 40 units
            // ahead and a flat floor 10 units down.
            var fakeWall = Child("FakeWall", root);
            fakeWall.layer = LayerMask.NameToLayer("FakeWall");
            var wallBox = fakeWall.AddComponent<BoxCollider>();
            wallBox.center = new Vector3(0, 0, 40);
            wallBox.size = new Vector3(400, 300, 1);
            var terrain = Child("Terrain", root);
            terrain.layer = LayerMask.NameToLayer("Terrain");
            var terrainBox = terrain.AddComponent<BoxCollider>();
            terrainBox.center = new Vector3(0, -10, 20);
            terrainBox.size = new Vector3(400, 1, 400);

            // Player, camera and weapon.
            scene.player = Add<PlayerBehaviour>("Player", root);
            // The destination is one unit along the player's local z, and the player is told to
            // use it as the angry fish's target.
            var target = Child("AngryAnimalsDestination", scene.player.transform);
            target.transform.localPosition = new Vector3(0, 0, 1);
            scene.player.angryAnimalsDestinationTransform = target.transform;
            var cameraObject = Child("Main Camera", scene.player.transform);
            // The MainCamera tag is what lets Camera.main find this camera. Host.Fish and
            // SoundConfig both rely on it.
            cameraObject.tag = "MainCamera";
            scene.camera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<Animator>();
            // All six camera modifiers are set on one component, which is then handed to the
            // player.
            var modifiers = cameraObject.AddComponent<CameraModifiersBehaviour>();
            modifiers.tapRotateModifier = new LerpCameraModifier { alwaysEnabled = true, power = 0.5f, duration = 0.3f };
            modifiers.tapScreenShakeModifier = new ShakeCameraModifier { power = 0.5f, duration = 0.2f, shakeFactor = 0.05f };
            modifiers.holdScreenShakeModifier = new ShakeCameraModifier { power = 0.3f, duration = 0.2f, shakeFactor = 0.02f };
            modifiers.randomRotationModifier = new LerpCameraModifier { alwaysEnabled = true, power = 0.02f, duration = 3f };
            modifiers.deathConstRotateModifier = new ConstRotationCameraModifier { power = 0.5f, angle = 30f };
            modifiers.deathShakeModifier = new ShakeCameraModifier { power = 0.8f, duration = 1f, shakeFactor = 0.3f };
            scene.player.cameraModifiers = modifiers;

            // The weapon holder is a child of the camera, so it follows every camera move and
            // shake.
            var weapon = Child("Weapon", cameraObject.transform);
            weapon.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
            weapon.AddComponent<Animator>();
            var weaponSound = weapon.AddComponent<PlaySoundFromAnimationBehaviour>();
            weaponSound.soundConfig = Sound("speargun shot");
            // The loader is the player's weapon controller. Its only weapon prefab is the speargun
            // added below.
            var loader = weapon.AddComponent<WeaponLoaderBehaviour>();
            scene.player.weaponController = loader;

            var spear = Child("Spear", prefabs);
            var spearBubbles = Child("SpearBubbles", spear.transform).AddComponent<ParticleSystem>();
            spearBubbles.loop = true;
            // The spear's bubble trail is a looping child particle system that the spear behaviour
            // holds.
            spear.AddComponent<SpearBehaviour>().particles = spearBubbles;
            var speargun = Child("Speargun", prefabs);
            speargun.AddComponent<Animator>();
            speargun.AddComponent<PausableAnimatorBehaviour>();
            var spearSpawn = Child("SpearSpawn", speargun.transform);
            spearSpawn.transform.localPosition = new Vector3(0, 0, 0.3f);
            // The speargun prefab gets its name, shot clip, spear prefab and a spawn point 0.3
            // units ahead of its origin.
            var gun = speargun.AddComponent<WeaponBehaviour>();
            gun.weaponName = "Speargun";
            gun.shootAudioClip = new AudioClip("speargun shot");
            gun.spearPrefab = spear;
            gun.spearSpawnPosition = spearSpawn.transform;
            loader.weaponPrefabs.Add(speargun);

            // Locations: the same water for each here, with its own scenery.
            var locations = Add<LocationLoaderBehaviour>("LocationLoader", root);
            var infos = new List<LocationLoaderBehaviour.LocationInfo>();
            // Each location gets its own inactive scenery object and a start transform. No
            // position is set, so every start sits at the loader's origin.
            foreach (string name in Locations)
            {
                var scenery = Child(name + " Scenery", locations.transform);
                scenery.SetActive(false);
                infos.Add(new LocationLoaderBehaviour.LocationInfo { name = name, scenery = scenery, playerStart = Child(name + " Start", locations.transform).transform });
            }
            // Only RedSea and Panama get unlock requirements. Florida, at index 0, keeps the
            // defaults.
            infos[1].fishUnlockedRequirement = 3;
            infos[2].totalScoreSurvivalRequirement = 15;
            infos[2].bestScoreSurvivalRequirement = 5;
            locations.locationsInfo = infos.ToArray();

            // Spawners: fish across the view on Bezier paths, angry fish towards the player, a stampede between two side boxes.
            scene.spawners = Add<SpawnersControllerBehaviour>("Spawners", root);
            scene.fishSpawner = Add<BezierAnimalsSpawnerBehaviour>("FishSpawner", scene.spawners.transform);
            // The ordinary fish spawner keeps its default spawning type. It draws from two paths,
            // and reversed paths are allowed.
            scene.fishSpawner.nextSpawningCurveInfo = new TimeScaledCurveInfo { curve = AnimationCurve.Linear(0, 0.6f, 1, 1.2f), durationFrom = 20, durationTo = 30 };
            scene.fishSpawner.curveFactorAdditionPerLoop = 0.1f;
            scene.fishSpawner.allowRevertedPaths = true;
            // Six vectors make three position-and-tangent pairs for Path A, and four vectors make
            // two pairs for Path B.
            scene.fishSpawner.pathsCalculators.Add(Path("Path A", scene.fishSpawner.transform, new Vector3(-35, 1, 20), new Vector3(8, 2, 0), new Vector3(0, 4, 18), new Vector3(8, 0, 0), new Vector3(35, 0, 20), new Vector3(8, -2, 0)));
            scene.fishSpawner.pathsCalculators.Add(Path("Path B", scene.fishSpawner.transform, new Vector3(35, -3, 25), new Vector3(-8, 1, 0), new Vector3(-35, 2, 25), new Vector3(-8, 1, 0)));
            scene.angrySpawner = Add<BezierAnimalsSpawnerBehaviour>("AngrySpawner", scene.spawners.transform);
            // This spawner is switched to the ANGRY type and has a single path that starts far
            // ahead and ends one unit in front of the origin.
            scene.angrySpawner.SpawningAnimalsType = AnimalsSpawnerBehaviour.AnimalSpawningType.ANGRY;
            scene.angrySpawner.nextSpawningCurveInfo = new TimeScaledCurveInfo { curve = AnimationCurve.Linear(0, 0.12f, 1, 0.12f), durationFrom = 20, durationTo = 30 };
            scene.angrySpawner.pathsCalculators.Add(Path("Angry Path", scene.angrySpawner.transform, new Vector3(-10, 4, 45), new Vector3(5, 0, -5), new Vector3(0, 0, 1), new Vector3(0, 0, -5)));
            scene.stampedeSpawner = Add<StampedeAnimalsSpawnerBehaviour>("StampedeSpawner", scene.spawners.transform);
            scene.stampedeSpawner.nextSpawningCurveInfo = new TimeScaledCurveInfo { curve = AnimationCurve.Linear(0, 3, 1, 3), durationFrom = 20, durationTo = 30 };
            // The stampede spawner is given two side boxes built under the root.
            scene.stampedeSpawner.spawnLeftCollider = Box("StampedeLeft", root, new Vector3(-30, 0, 20), new Vector3(2, 6, 6));
            scene.stampedeSpawner.spawnRightCollider = Box("StampedeRight", root, new Vector3(30, 0, 20), new Vector3(2, 6, 6));
            // Only the stampede spawner is listed in stampedeSpawners.
            scene.spawners.stampedeSpawners = new AnimalsSpawnerBehaviour[] { scene.stampedeSpawner };
        }

        static void BuildAmbience(Transform root)
        {
            var bubbles = Add<BubbleManagerBehaviour>("Bubbles", root);
            var entries = new List<BubbleManagerBehaviour.BubblesInfo>();
            // Builds two identical looping bubble emitters, each with the same duration and
            // cooldown ranges.
            for (int i = 0; i < 2; i++)
            {
                var particles = Child("Bubbles " + i, bubbles.transform).AddComponent<ParticleSystem>();
                particles.loop = true;
                entries.Add(new BubbleManagerBehaviour.BubblesInfo { particles = particles, minDuration = 2, maxDuration = 4, minCooldown = 1, maxCooldown = 3 });
            }
            bubbles.bubblesArray = entries.ToArray();

            // The ambient fish sounds use a shared sound config, two clips picked at random, and a
            // box to choose positions from.
            var ducks = Add<DucksSoundsEmitterBehaviour>("DucksSounds", root);
            ducks.soundConfig = Sound("fish sound");
            ducks.clips = new[] { new AudioClip("fish sound 1"), new AudioClip("fish sound 2") };
            ducks.randomClip = true;
            ducks.randomPositionFromBox = Box("DucksSoundsBox", root, new Vector3(0, 0, 20), new Vector3(40, 10, 10));

            // Light rays get only a box to pick positions from.
            var lightRays = Add<RandomizePositionPeriodicalyBehaviour>("LightRays", root);
            lightRays.randomPositionBox = Box("LightRaysBox", root, new Vector3(0, 8, 20), new Vector3(30, 2, 10));
        }

        static void BuildUI(Scene scene, Transform root)
        {
            // The canvas must exist under the root before any State call, because State finds it
            // by name as a sibling of the state machine.
            var canvasObject = new GameObject("Canvas", typeof(RectTransform));
            canvasObject.transform.SetParent(root, false);
            scene.canvas = canvasObject.AddComponent<Canvas>();
            // Pointing uiParent at the canvas makes the vignette and black background direct
            // children of the canvas.
            uiParent = canvasObject.transform;

            var vignette = Add<VignettingControllerBehaviour>("Vignette", uiParent);
            vignette.vignetteImages = new[] { Img("vignetteTop"), Img("vignetteBottom") };
            var black = Add<BlackBackgroundControllerBehaviour>("BlackBackground", uiParent);
            black.image = Img("blackBackground");
            black.image.color = Color.black;
            // The black background starts hidden.
            black.image.enabled = false;

            var sm = Add<StateMachine>("StateMachine", root);
            scene.stateMachine = sm;
            // The analytics component is added on the state machine's own object.
            sm.googleAnalitycs = sm.gameObject.AddComponent<GoogleAnalyticsV3>();
            // The starting state name must match the stateName given to the Loading Screen state
            // below.
            sm.startingStateName = "Loading Screen";

            // Each State call makes the new state's object the current uiParent, so the widgets
            // built after it become that state's children.
            var loading = State<LoadingScreenStateBehaviour>(sm, "Loading Screen");
            loading.debugText = Txt("debugText");

            var title = State<TitleScreenStateBehaviour>(sm, "Title Screen");
            title.seeOtherGamesURLAndroid = "https://play.google.com/store/apps/developer?id=Shooting+Fish";
            title.seeOtherGamesURLiOS = "https://apps.apple.com/developer/shooting-fish";
            title.windowAnimatorToShowOnStart = Anim("titleWindow");
            title.titleRect = Ui("titleRect");
            title.titleRectWithBestY = 200;
            title.titleRectWithoutBestY = 150;
            // The best score text is placed inside the bestScore object, so disabling that object
            // also hides the text.
            title.goToDisableWhenNoBest = Ui("bestScore").gameObject;
            title.bestScoreText = Txt("bestScoreText", title.goToDisableWhenNoBest.transform);
            title.startButton = Btn("startButton");
            title.seeOtherGamesButton = Btn("seeOtherGamesButton");
            title.debugAdsButton = Btn("debugAdsButton");
            // The debug ads button is built but deactivated.
            title.debugAdsButton.gameObject.SetActive(false);
            title.viewAlbumButton = Btn("viewAlbumButton");
            title.leaderboardsButton = Btn("leaderboardsButton");

            var choose = State<ChooseLocationStateBehaviour>(sm, "Choose Location");
            choose.returnButton = Btn("returnButton");
            choose.windowAnimatorToShowOnStart = Anim("chooseLocationWindow");
            var chooseInfos = new List<ChooseLocationStateBehaviour.ChooseLocationInfo>();
            foreach (string name in Locations)
            {
                chooseInfos.Add(new ChooseLocationStateBehaviour.ChooseLocationInfo
                {
                    locationName = name,
                    chooseLocationButton = Btn(name),
                    species = Txt(name + " species"),
                    lockedPanel = Ui(name + " lockedPanel").gameObject,
                    allUnlockedStar = Ui(name + " allUnlockedStar").gameObject,
                });
                // Created after the entry so it can be parented under that entry's lockedPanel.
                // The last element of the list is the entry just added.
                chooseInfos[chooseInfos.Count - 1].unlockRequirement = Txt(name + " unlockRequirement", chooseInfos[chooseInfos.Count - 1].lockedPanel.transform);
            }
            choose.locations = chooseInfos.ToArray();

            var mode = State<ChooseGameModeStateBehaviour>(sm, "Choose Game Mode");
            mode.returnButton = Btn("returnButton");
            mode.freeFishingButton = Btn("freeFishingButton");
            mode.survivalButton = Btn("survivalButton");
            mode.windowAnimatorToShowOnStart = Anim("gameModeWindow");

            var gameplay = State<GameplayStateBehaviour>(sm, "Gameplay");
            // Gameplay is given the angry spawner's GameObject rather than the spawner component.
            gameplay.angryAnimalSpawner = scene.angrySpawner.gameObject;
            gameplay.mainCanvas = scene.canvas;
            // The reload bar, score and pause button all sit under the hud, which is the only
            // transform listed to move up when a banner shows.
            RectTransform hud = Ui("hud");
            gameplay.transformsToMoveUpWhenBanner = new[] { hud };
            gameplay.reloadBar = Img("reloadBar", hud);
            gameplay.score = Ui("score", hud).gameObject;
            gameplay.pointsText = Txt("pointsText", gameplay.score.transform);
            gameplay.pointsTextAnimator = gameplay.pointsText.gameObject.AddComponent<Animator>();
            gameplay.pauseButton = Btn("pauseButton", hud);
            gameplay.pauseButton.transform.localPosition = new Vector3(1220, 660, 0);
            ((RectTransform)gameplay.pauseButton.transform).sizeDelta = new Vector2(100, 100);
            // The pause button's rect is the only one listed as blocking shooting.
            gameplay.rectsBlockingShooting = new[] { (RectTransform)gameplay.pauseButton.transform };
            gameplay.unlockedBackground = new Sprite("unlocked background");
            gameplay.unlockedSpecialBackground = new Sprite("unlocked special background");
            gameplay.unlockedAllBackground = new Sprite("unlocked all background");
            RectTransform popup = Ui("popup");
            gameplay.popupAnimator = popup.gameObject.AddComponent<Animator>();
            // The popup's background, icon and title are children of the popup object, which also
            // carries its animator.
            gameplay.popup = new GameplayStateBehaviour.ContextualPopupWindow
            {
                background = Img("popupBackground", popup), iconImage = Img("popupIcon", popup), titleField = Txt("popupTitle", popup), showDuration = 2f, hideDuration = 0.5f,
            };

            var pause = State<PauseStateBehaviour>(sm, "Pause");
            pause.returnButton = Btn("returnButton");
            pause.viewAlbumButton = Btn("viewAlbumButton");
            pause.returnToMenuButton = Btn("returnToMenuButton");
            // Pause builds its own bestScore and text, separate from the Title Screen's, because
            // uiParent now points at the Pause state.
            pause.goToDisableWhenNoBest = Ui("bestScore").gameObject;
            pause.bestScoreText = Txt("bestScoreText", pause.goToDisableWhenNoBest.transform);
            pause.windowAnimatorToShowOnStart = Anim("pauseWindow");

            var album = State<AlbumStateBehaviour>(sm, "Album");
            album.returnButton = Btn("returnButton");
            album.nextPageButton = Btn("nextPageButton");
            album.previousPageButton = Btn("previousPageButton");
            album.windowAnimatorToShowOnStart = Anim("albumWindow");
            album.unlockedBackground = new Sprite("album unlocked");
            album.unlockedSpecialBackground = new Sprite("album unlocked special");
            album.lockedBackground = new Sprite("album locked");
            var containers = new List<AlbumStateBehaviour.FishContainerInfo>();
            // Builds six album slots. In each, the name, image, background and locked panel are
            // children of that slot's expand button, so the Ui names fishName1 to fishName6
            // identify the slots.
            for (int i = 1; i <= 6; i++)
            {
                Button expand = Btn("expandButton" + i);
                containers.Add(new AlbumStateBehaviour.FishContainerInfo
                {
                    expandButton = expand, fishName = Txt("fishName" + i, expand.transform), image = Img("image" + i, expand.transform),
                    background = Img("background" + i, expand.transform), lockedPanel = Ui("lockedPanel" + i, expand.transform).gameObject,
                });
            }
            album.fishContainers = containers.ToArray();
            RectTransform window = Ui("expandedFishWindow");
            // The expanded-fish window holds its own close button and fields, all parented
            // directly to the window.
            album.expandedFishWindow = new AlbumStateBehaviour.ExpandedFishWindow
            {
                window = window.gameObject, animator = window.gameObject.AddComponent<Animator>(), closeButton = Btn("closeButton", window),
                fishImage = Img("expandedFishImage", window), fishName = Txt("expandedFishName", window), locationName = Txt("locationName", window),
                specialLocationName = Txt("specialLocationName", window), background = Img("expandedBackground", window),
                expandedBackground = new Sprite("expanded background"), expandedSpecialBackground = new Sprite("expanded special background"),
            };

            var over = State<GameOverStateBehaviour>(sm, "Game Over");
            over.splashImage = Img("splashImage");
            // The splash animator sits on the same object as the splash image.
            over.splashAnimator = over.splashImage.gameObject.AddComponent<Animator>();
            over.config = Sound("game over");
            over.splashSoundConfig = Sound("splash");
            over.windowGameObject = Ui("gameOverWindow").gameObject;
            over.windowAnimatorToShowOnStart = over.windowGameObject.AddComponent<Animator>();
            // Switching uiParent here puts every remaining Game Over widget inside the window
            // object instead of directly under the state.
            uiParent = over.windowGameObject.transform;
            over.newScoreText = Txt("newScoreText");
            over.bestScoreText = Txt("bestScoreText");
            over.unlockedSpeciesText = Txt("unlockedSpeciesText");
            over.restartButton = Btn("restartButton");
            over.quitToMenuButton = Btn("quitToMenuButton");
            over.leaderboardsButton = Btn("leaderboardsButton");
        }

        /// <summary>
        /// Creates the state's UI object under the canvas, adds component T to it, names it, and
        /// appends it to the machine's list in creation order.
        /// </summary>
        static T State<T>(StateMachine sm, string name) where T : StateBehaviour
        {
            // The canvas is looked up by name under the state machine's parent, which is the scene
            // root. Without a Canvas there, Find returns null and the object would go under
            // uiParent instead.
            var state = Ui(name, sm.transform.parent.Find("Canvas")).gameObject.AddComponent<T>();
            state.stateName = name;
            sm.states.Add(state);
            uiParent = state.transform;
            return state;
        }

        static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local position, rotation and scale as set,
            // instead of preserving its world values.
            go.transform.SetParent(parent, false);
            return go;
        }

        static T Add<T>(string name, Transform parent) where T : Component { return Child(name, parent).AddComponent<T>(); }

        /// <summary>
        /// Creates a UI object with a RectTransform under the given parent, or under the current
        /// uiParent when none is passed.
        /// </summary>
        static RectTransform Ui(string name, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent ?? uiParent, false);
            return (RectTransform)go.transform;
        }

        static Button Btn(string name, Transform parent = null) { return Ui(name, parent).gameObject.AddComponent<Button>(); }
        static Text Txt(string name, Transform parent = null) { return Ui(name, parent).gameObject.AddComponent<Text>(); }

        static Image Img(string name, Transform parent = null)
        {
            var image = Ui(name, parent).gameObject.AddComponent<Image>();
            // Each image gets a blank sprite named after the element.
            image.sprite = new Sprite(name);
            return image;
        }

        /// <summary>
        /// Always parented to the current uiParent, so an Anim call belongs to whichever state was
        /// built last.
        /// </summary>
        static Animator Anim(string name) { return Ui(name).gameObject.AddComponent<Animator>(); }

        static SoundConfig Sound(string clip) { return new SoundConfig { clip = new AudioClip(clip) }; }

        /// <summary>
        /// The position is set after parenting and is a world position. The size is the collider's
        /// own size, not a transform scale.
        /// </summary>
        static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size)
        {
            var box = Add<BoxCollider>(name, parent);
            box.transform.position = position;
            box.size = size;
            return box;
        }

        /// <summary>
        /// Reads the vectors in pairs as point then tangent, so an odd count throws when the last
        /// tangent is read.
        /// </summary>
        static BezierPathCalculator Path(string name, Transform parent, params Vector3[] pointsAndTangents)
        {
            var path = Add<BezierPathCalculator>(name, parent);
            path.pathPoints = new List<BezierPathCalculator.PathPoint>();
            for (int i = 0; i < pointsAndTangents.Length; i += 2)
                path.pathPoints.Add(new BezierPathCalculator.PathPoint { position = pointsAndTangents[i], tangentPosition = pointsAndTangents[i + 1] });
            return path;
        }
    }
}
