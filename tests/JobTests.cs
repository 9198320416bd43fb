// One short test for each job of the game (../shared/JOBS.md), played through the scene as a
// player would: clicks, taps and waiting.
using System.Linq;
using Audio;
using GameUI;
using GameUI.States;
using Gameplay;
using Gameplay.Animals;
using Gameplay.Animals.Spawners;
using Locations;
using ShootingFish.Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace ShootingFish.Tests
{
    /// <summary>
    /// Every test starts from the GameTest constructor's fresh state: the player loop and ads are
    /// reset, the session is cleared with Florida as its location, Random is seeded with 7, and the
    /// home URL points at a loopback port nothing listens on. Console output is captured, so stub
    /// calls that print can be checked through Output. Dispose fails the test if the player loop
    /// collected any exception.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// These are newline-separated key=value lines. StartServer writes them to a temporary file
        /// for the server process. Each ad probability is 1, so Job12 can expect the banner and the
        /// pause interstitial without relying on chance.
        /// </summary>
        const string Settings = "ad.pause.probability=1\nad.gameplay.probability=1\nad.title.screen.probability=1\nglobal.banner.probability=1\n";

        [Fact]
        public void Job01_LoadingWaitsForAnAdOrTheTimeoutThenTitleShowsTheBest()
        {
            // These are set before Start, so the first scene already reads them. failFetches keeps
            // an ad from ever being ready, so the Loading Screen can leave only on its timeout.
            PlayerPrefs.SetInt("bestScore", 7);
            Heyzap.HeyzapAds.failFetches = true;
            Start();
            // Start has already run 0.04 s. Loading is expected at 2.04 s and the title at 3.14 s,
            // so the timeout must fall between those two times.
            host.Wait(2f);
            Assert.Equal("Loading Screen", State);
            host.Wait(1.1f);
            Assert.Equal("Title Screen", State);
            Assert.Equal("7", Text("bestScoreText"));
        }

        [Fact]
        public void Job02_TitleScreenButtons()
        {
            Start();
            Assert.Equal("Title Screen", State);
            var title = scene.State<TitleScreenStateBehaviour>();
            // This scene was built without the developer flag, so the debug ads button must not be
            // among the active buttons.
            Assert.DoesNotContain("debugAdsButton", Buttons());
            Assert.Empty(title.windowAnimatorToShowOnStart.triggers);
            // The window's Show trigger is not fired on the first frame. The test expects it to
            // have fired within 0.3 s.
            host.Wait(0.3f);
            Assert.Contains("Show", title.windowAnimatorToShowOnStart.triggers);
            Click("seeOtherGamesButton");
            // The stub's OpenURL prints "open url: " and the address, so the captured output shows
            // which address was opened.
            Assert.Contains("open url: " + title.seeOtherGamesURLAndroid, Output);
            Click("leaderboardsButton");
            Assert.Contains("leaderboards: none yet", Output);
            Click("viewAlbumButton");
            Assert.Equal("Album", State);
            Click("returnButton");
            Assert.Equal("Title Screen", State);
            // A nonzero kill count is set before Start to check that starting a game clears it.
            // The expected value is unsigned (0u) because the field's type is uint.
            SessionInfo.animalsKilled = 4;
            Click("startButton");
            Assert.Equal("Choose Location", State);
            Assert.Equal(0u, SessionInfo.animalsKilled);

            // The loop is reset so that the first scene's objects are gone before a second scene
            // is built with the developer flag. The debug ads button is then expected within 0.1
            // s.
            PlayerLoop.Reset();
            Start(developer: true);
            host.Wait(0.1f);
            Click("debugAdsButton");
            Assert.Contains("ads: mediation test suite", Output);
        }

        [Fact]
        public void Job03_ChooseLocationShowsLocksAndCountsAndOpensGameMode()
        {
            Start();
            Click("startButton");
            var choose = scene.State<ChooseLocationStateBehaviour>();
            // Florida has four species; they are the same four names marked caught later in this
            // test.
            Assert.Equal("0/4", Text("Florida species"));
            Assert.False(choose.locations[0].lockedPanel.activeSelf);
            Assert.Equal("Catch 3 more species to unlock", Text("RedSea unlockRequirement"));
            Assert.Equal("Get 15 more points in survival mode to unlock", Text("Panama unlockRequirement"));
            // While Red Sea is locked, clicking it must leave the screen where it is.
            Click("RedSea");
            Assert.Equal("Choose Location", State);
            // A value of 1 under a fish name marks that species as caught, as Job07 shows through
            // the UNLOCKED album state. The test then leaves and re-enters Choose Location and
            // expects the counts, the star and the Red Sea lock to reflect the new values.
            foreach (string fish in new[] { "Grouper", "Snapper", "Tarpon", "Sawfish" }) PlayerPrefs.SetInt(fish, 1);
            Click("returnButton");
            Assert.Equal("Title Screen", State);
            Click("startButton");
            Assert.Equal("4/4", Text("Florida species"));
            Assert.True(choose.locations[0].allUnlockedStar.activeSelf);
            Assert.False(choose.locations[1].allUnlockedStar.activeSelf);
            Assert.False(choose.locations[1].lockedPanel.activeSelf);
            Click("RedSea");
            Assert.Equal("Choose Game Mode", State);
            Assert.Equal("RedSea", SessionInfo.currentLocation);
        }

        [Fact]
        public void Job04_GameModeStartsGameplayAtTheChosenLocation()
        {
            Start();
            Transform start = LocationLoaderBehaviour.get.GetLocationInfo("Florida").playerStart;
            // The player start is moved before gameplay begins. The player is expected at the same
            // x and z but at y 0, with the start's rotation copied unchanged.
            start.position = new Vector3(2, 5, -1);
            start.rotation = Quaternion.Euler(0, 10, 0);
            Click("startButton");
            Click("Florida");
            // Returning from Choose Game Mode must lead back to Choose Location with nothing
            // started.
            Click("returnButton");
            Assert.Equal("Choose Location", State);
            Click("Florida");
            Click("survivalButton");
            Assert.Equal("Gameplay", State);
            Assert.Equal(new Vector3(2, 0, -1), scene.player.transform.position);
            Assert.Equal(start.rotation, scene.player.transform.rotation);
            // Survival mode enables the angry spawner together with the fish spawner; the stampede
            // spawner stays off.
            Assert.True(scene.angrySpawner.gameObject.activeSelf && scene.angrySpawner.enabled && scene.fishSpawner.enabled);
            Assert.False(scene.stampedeSpawner.enabled);
            Assert.Equal("Speargun", scene.player.weaponController.currentWeaponBehaviour.weaponName);
            Assert.Equal(1f, scene.State<GameplayStateBehaviour>().reloadBar.fillAmount);
            Assert.Equal("0", Text("pointsText"));
            WaitForFish();
            // The private field animalsInLocation is read by reflection and Florida's angry fish
            // are removed from it. After the angry spawner's curve is made flat, the test checks
            // that the spawner runs a second with nothing it can spawn without throwing, and adds
            // no animals.
            var byLocation = (System.Collections.Generic.Dictionary<string, AnimalBehaviour[]>)typeof(AnimalLoaderBehaviour).GetField("animalsInLocation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AnimalLoaderBehaviour.get);
            byLocation["Florida"] = byLocation["Florida"].Where(f => !(f is AngryAnimalBehaviour)).ToArray();
            scene.angrySpawner.nextSpawningCurveInfo.curve = AnimationCurve.Linear(0, 5, 1, 5);
            host.Wait(1f);
            Assert.Empty(PlayerLoop.exceptions);
            Assert.Empty(scene.angrySpawner.GetComponentsInChildren<AnimalBehaviour>());

            // In survival, leaving from Pause leads to Game Over (see Job11). The 1.1 s wait lets
            // its splash pass before the quit button is clicked.
            Click("pauseButton");
            Click("returnToMenuButton");
            host.Wait(1.1f);
            Click("quitToMenuButton");
            Click("startButton");
            Click("Florida");
            Click("freeFishingButton");
            // Free fishing starts with the angry spawner inactive, no points text, and none of the
            // previous game's fish left under the fish spawner.
            Assert.False(scene.angrySpawner.gameObject.activeSelf);
            Assert.Null(Text("pointsText"));
            Assert.Empty(scene.fishSpawner.GetComponentsInChildren<AnimalBehaviour>());
        }

        [Fact]
        public void Job05_FishSwimAlongPathsSomeReversedAndDespawnAtTheEnd()
        {
            StartGame(false);
            var starts = new System.Collections.Generic.Dictionary<AnimalBehaviour, Vector3>();
            AnimalBehaviour first = null;
            Vector3 last = Vector3.zero;
            // The first position of each fish is recorded the first time it is seen, and the first
            // fish found is followed every frame until it despawns.
            for (int i = 0; i < 2500; i++)
            {
                foreach (AnimalBehaviour fish in scene.fishSpawner.GetComponentsInChildren<AnimalBehaviour>())
                    if (starts.TryAdd(fish, fish.transform.position) && first is null) first = fish;
                if (first != null) last = first.transform.position;
                host.Wait(Host.FrameSeconds);
            }
            // The pattern check sees that the reference is still held, while == uses
            // UnityEngine.Object's comparison, which reports a destroyed object as null; both
            // together mean the fish was destroyed.
            Assert.True(first is object && first == null, "the first fish never despawned");
            // The paths end at x = ±35, so a last position beyond |x| 33 means the fish had nearly
            // reached its end before despawning.
            Assert.True(Mathf.Abs(last.x) > 33f, "despawned before its path's end at " + last);
            // The session's on-screen count must match the number of enabled animals at that
            // moment.
            Assert.Equal((uint)Object.FindObjectsOfType<AnimalBehaviour>().Count(f => f.enabled), SessionInfo.animalsOnScreen);
            // Path A runs from (-35, 1, 20) to (35, 0, 20), path B from (35, -3, 25) to (-35, 2, 25).
            Assert.Contains(starts.Values, p => p == new Vector3(-35, 1, 20) || p == new Vector3(35, -3, 25));
            // A fish that starts at a path's end point swims that path reversed, so this checks
            // that some fish were reversed.
            Assert.Contains(starts.Values, p => p == new Vector3(35, 0, 20) || p == new Vector3(-35, 2, 25));
        }

        [Fact]
        public void Job06_TapShootsAndReloadsAndTheFishFallsToTheTerrain()
        {
            StartGame(false);
            var gameplay = scene.State<GameplayStateBehaviour>();
            // This tap lands near the top-right corner, an area WaitForFish keeps fish out of. The
            // full reload bar afterwards shows that this tap did not fire a shot.
            host.Tap(1220, 660);
            Assert.Equal(1f, gameplay.reloadBar.fillAmount);
            var fish = ShootFish();
            // ShootFish has already checked that the fish can no longer be shot; the bar drops
            // near zero because the gun is reloading.
            Assert.True(gameplay.reloadBar.fillAmount < 0.1f);
            Assert.Contains("Simple Shoot", scene.player.weaponController.GetComponent<Animator>().triggers);
            host.Wait(0.3f);
            Assert.Contains("sound: fish die", Output);
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "bloodParticles(Clone)");
            host.Wait(2f);
            // The bar must still be short of full 2.3 s after the shot and full by 3.3 s.
            Assert.True(gameplay.reloadBar.fillAmount < 1f, "casual reloads three times slower");
            host.Wait(1f);
            Assert.Equal(1f, gameplay.reloadBar.fillAmount);
            // The loop polls every 0.5 s, for up to 10 s, until the dead fish's body turns
            // kinematic, which marks it resting on the terrain at y -9.5 (checked to 2 decimal
            // places).
            for (int i = 0; i < 20 && !fish.GetComponent<Rigidbody>().isKinematic; i++) host.Wait(0.5f);
            Assert.True(fish.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(-9.5f, fish.transform.position.y, 2);
            // With the FakeWall collider disabled, a second shot must still hit a fish.
            GameObject.Find("FakeWall").GetComponent<BoxCollider>().enabled = false;
            ShootFish();
        }

        [Fact]
        public void Job07_FirstCatchUnlocksAndScoresInSurvival()
        {
            StartGame(true);
            // Angry fish are left out, so this catch is an ordinary first-time species.
            var fish = ShootFish(f => !(f is AngryAnimalBehaviour));
            host.Wait(0.1f);
            Assert.Equal("1", Text("pointsText"));
            Assert.Equal(fish.fishName, Text("popupTitle"));
            Assert.Equal(1u, SessionInfo.speciesUnlocked);
            // The album state is stored as an int under the fish's own name, which is the same key
            // Job03 and Job10 set directly.
            Assert.Equal((int)AlbumManagerBehaviour.FishAlbumState.UNLOCKED, PlayerPrefs.GetInt(fish.fishName));
        }

        [Fact]
        public void Job08_AngryFishSlowsTimeAndKillsUnlessShot()
        {
            StartGame(true);
            // The angry spawner's next curve is made flat before the test waits for the slow
            // motion that an angry fish near the player brings.
            scene.angrySpawner.nextSpawningCurveInfo.curve = AnimationCurve.Linear(0, 0.3f, 1, 0.3f);
            // WaitFor runs up to 1000 frames with a 10 ms sleep each, then asserts the condition.
            WaitFor(() => Time.timeScale < 0.9f, "slow motion near an angry fish");
            host.Wait(0.3f);
            // The slow motion also raises the vignette above its normal opacity.
            Assert.True(VignettingControllerBehaviour.get.vignetteImages[0].color.a > VignettingControllerBehaviour.OPACITY_NORMAL);
            var angry = host.Fish().First(f => f.fish is AngryAnimalBehaviour);
            host.Tap(angry.screen.x, angry.screen.y);
            Assert.False(angry.fish.CanBeShot());
            // Once the angry fish is shot, time must be back to normal within 0.8 s and the game
            // must still be running. A later angry fish is then left alone, and it must end the
            // game by reaching the player.
            host.Wait(0.8f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Gameplay", State);
            WaitFor(() => State == "Game Over", "an angry fish reaches the player");
            Assert.False(scene.player.isAlive);
        }

        [Fact]
        public void Job09_PauseStopsTimeAndAnimatorsAndReturns()
        {
            PlayerPrefs.SetInt("bestScore", 3);
            StartGame(false);
            var (fish, _) = WaitForFish();
            Click("pauseButton");
            Assert.Equal("Pause", State);
            // Pause drives the time scale to about zero and switches off fish animators. The
            // fish's position must not change over a full second.
            Assert.True(Time.timeScale < 1e-6f);
            Assert.False(fish.GetComponent<Animator>().enabled);
            Vector3 at = fish.transform.position;
            host.Wait(1f);
            Assert.Equal(at, fish.transform.position);
            Assert.Equal("3", Text("bestScoreText"));
            // The album opened from Pause must return to Pause, not to the title.
            Click("viewAlbumButton");
            Assert.Equal("Album", State);
            Click("returnButton");
            Assert.Equal("Pause", State);
            Click("returnButton");
            Assert.Equal("Gameplay", State);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(fish.GetComponent<Animator>().enabled);
            Click("pauseButton");
            // In free fishing, leaving from Pause goes straight to the Title Screen; survival goes
            // to Game Over instead (Job11).
            Click("returnToMenuButton");
            Assert.Equal("Title Screen", State);
        }

        [Fact]
        public void Job10_AlbumPagesLockedSlotsAndTheExpandedFish()
        {
            // Two species are marked caught: one on the album's first page and one on its second.
            PlayerPrefs.SetInt("Grouper", 1);
            PlayerPrefs.SetInt("Manta Ray", 1);
            Start();
            Click("viewAlbumButton");
            var album = scene.State<AlbumStateBehaviour>();
            // With six slots per page, the first page shows Grouper and five locked slots; Manta
            // Ray is not among them.
            Assert.Equal(new[] { "Grouper", "Locked", "Locked", "Locked", "Locked", "Locked" }, Enumerable.Range(1, 6).Select(i => Text("fishName" + i)));
            Assert.True(album.fishContainers[1].lockedPanel.activeSelf);
            Assert.False(album.fishContainers[0].lockedPanel.activeSelf);
            Assert.DoesNotContain("previousPageButton", Buttons());
            // Expanding a locked slot must show no expanded fish. Expanding the caught Grouper
            // shows its name in upper case and Florida as its location.
            Click("expandButton2");
            Assert.Null(Text("expandedFishName"));
            Click("expandButton1");
            Assert.Equal("GROUPER", Text("expandedFishName"));
            Assert.Equal("Florida", Text("locationName"));
            Click("closeButton");
            Assert.Null(Text("expandedFishName"));
            Click("nextPageButton");
            Assert.Equal("Parrotfish", album.fishContainers[0].image.sprite.name.Replace(" icon", ""));
            Assert.Equal("Manta Ray", Text("fishName2"));
            Assert.DoesNotContain("nextPageButton", Buttons());
            // Manta Ray shows a special location name, Red Sea, in place of the ordinary location
            // name.
            Click("expandButton2");
            Assert.Equal("Red Sea", Text("specialLocationName"));
            Assert.Null(Text("locationName"));
            Click("previousPageButton");
            Assert.Equal("Grouper", Text("fishName1"));
            Click("returnButton");
            Assert.Equal("Title Screen", State);
            // The album is cut to five slots per page. Manta Ray, eighth in the list, then moves
            // to slot 3 of page 2. Page 3 exists but its slot 3 is empty, so together with the
            // six-slot case these checks imply the list holds 11 or 12 fish. An empty slot must
            // not expand.
            album.fishContainers = album.fishContainers.Take(5).ToArray();
            Click("viewAlbumButton");
            Click("nextPageButton");
            Assert.Equal("Manta Ray", Text("fishName3"));
            Click("nextPageButton");
            Assert.Equal("", Text("fishName3"));
            Click("expandButton3");
            Assert.Null(Text("expandedFishName"));
        }

        [Fact]
        public void Job11_GameOverSavesTheScoreThenRestartQuitAndLeaderboards()
        {
            StartGame(true);
            // The kill count is set directly so that the saved scores have a known value.
            // PlayerPrefs were cleared, so the best and total scores both become 2.
            SessionInfo.animalsKilled = 2;
            Click("pauseButton");
            Click("returnToMenuButton");
            Assert.Equal("Game Over", State);
            var over = scene.State<GameOverStateBehaviour>();
            Assert.Equal(new[] { 2, 2, 2 }, new[] { "bestScore", "totalScoreSurvival", "bestScoreSurvival" }.Select(k => PlayerPrefs.GetInt(k)));
            Assert.Contains("analytics: event Points/Animals/Killed 2", Output);
            Assert.Contains("leaderboard LEADERBOARD_ID_FLORIDA: score 2 saved", Output);
            // Game Over first shows the splash image, with its window hidden and the death camera
            // effects on. After 1.1 s the splash is gone and the scores are shown.
            Assert.True(over.splashImage.enabled);
            Assert.False(over.windowGameObject.activeSelf);
            Assert.True(scene.player.cameraModifiers.deathShakeModifier.enabled && scene.player.cameraModifiers.deathConstRotateModifier.enabled);
            host.Wait(1.1f);
            Assert.False(over.splashImage.enabled);
            Assert.Equal("2", Text("newScoreText"));
            Assert.Equal("2", Text("bestScoreText"));
            Click("leaderboardsButton");
            Assert.Contains("leaderboard LEADERBOARD_ID_FLORIDA: best 2", Output);
            // Restarting must revive the player and switch off the death rotation. The second game
            // scores 0, while the best score of 2 is kept.
            Click("restartButton");
            Assert.Equal("Gameplay", State);
            Assert.True(scene.player.isAlive);
            Assert.False(scene.player.cameraModifiers.deathConstRotateModifier.enabled);
            Click("pauseButton");
            Click("returnToMenuButton");
            host.Wait(1.1f);
            Assert.Equal("0", Text("newScoreText"));
            Click("quitToMenuButton");
            Assert.Equal("Title Screen", State);
            Assert.Equal("2", Text("bestScoreText"));
        }

        [Fact]
        public void Job12_AdsBannerAndStatsFollowTheServerSettings()
        {
            StartServer(Settings);
            Start();
            // The test waits until the server's pause probability of 1 has been downloaded before
            // playing.
            WaitFor(() => DuckHunterModel.get.AdProbabilityForState("pause") == 1f, "settings downloaded");
            host.Wait(1f);
            Click("startButton");
            Click("Florida");
            Click("freeFishingButton");
            Assert.Contains("ads: banner shown at bottom", Output);
            // While the banner shows, the listed UI transforms are moved up by 50 pixels. When the
            // banner goes, they are back at 0.
            Assert.Equal(50f, scene.State<GameplayStateBehaviour>().transformsToMoveUpWhenBanner[0].anchoredPosition.y);
            Click("pauseButton");
            Assert.Contains("ads: interstitial shown (pause)", Output);
            // The simulated click and the interstitial display must both reach the server as
            // events tagged with session 1.
            Heyzap.HZInterstitialAd.Click();
            WaitFor(() => ServerOutput.Contains("event=ad.shown session=1") && ServerOutput.Contains("event=ad.clicked session=1"), "ad stats sent");
            host.Back();
            Assert.Contains("ads: back pressed", Output);

            Heyzap.HeyzapAds.failFetches = true;
            // Splitting the output gives one more piece than the number of matches, so comparing
            // piece counts measures new banner shows. Fetches are failed while Gameplay resumes,
            // then allowed again, and the test expects exactly one more banner within 5.1 s.
            int shown = Output.Split("ads: banner shown").Length;
            Click("returnButton");
            Assert.Equal(0f, scene.State<GameplayStateBehaviour>().transformsToMoveUpWhenBanner[0].anchoredPosition.y);
            Heyzap.HeyzapAds.failFetches = false;
            host.Wait(5.1f);
            Assert.Equal(shown + 1, Output.Split("ads: banner shown").Length);
        }

        [Fact]
        public void Job13_SettingsAndStatsReachTheServer()
        {
            StartServer("ad.pause.probability=0.5\nad.pause.minsessions=2\n");
            Start();
            // Both the probability and the minimum session count for pause must come from the
            // server's file, not from the defaults.
            WaitFor(() => DuckHunterModel.get.AdProbabilityForState("pause") == 0.5f, "settings downloaded");
            Assert.Equal(2, DuckHunterModel.get.AdMinSessionsForState("pause"));
            Click("seeOtherGamesButton");
            // Startup sends an init event, and the See Other Games button sends its own event,
            // both tagged with session 1.
            WaitFor(() => ServerOutput.Contains("event=init session=1") && ServerOutput.Contains("event=see.other.games session=1"), "stats sent");
        }

        [Fact]
        public void Job14_TimeMultipliersEaseAndPauseStopsTime()
        {
            StartGame(false);
            var manager = TimeManagerBehaviour.get;
            // This halves time with 0.2 s of ease in and out. At 0.1 s, halfway through the ease
            // in, the scale is expected at 0.75, midway between 1 and 0.5 (checked to 1 decimal
            // place). By 0.6 s it is exactly 0.5.
            manager.AddTimeScaleMultiplier(new TimeManagerBehaviour.TimeScaleMultiplierInfo { multiplier = 0.5f, realTimeDuration = 2f, realTimeEaseInDuration = 0.2f, realTimeEaseOutDuration = 0.2f });
            host.Wait(0.1f);
            Assert.Equal(0.75f, Time.timeScale, 1);
            host.Wait(0.5f);
            Assert.Equal(0.5f, Time.timeScale, 3);
            // The master pitch is expected at the midpoint between the configured minimum and 1
            // when the time scale is 0.5.
            Assert.Equal(Mathf.Lerp(scene.config.audioTimeScaleToPitchMin, 1f, 0.5f), SoundsManagerBehaviour.get.masterPitch, 3);
            // The second multiplier has priority 3 and replacePower 1. After its 0.1 s ease in,
            // the scale is 0.2 rather than 0.5 × 0.2 = 0.1, so it replaces the first multiplier
            // instead of multiplying with it.
            manager.AddTimeScaleMultiplier(new TimeManagerBehaviour.TimeScaleMultiplierInfo { multiplier = 0.2f, realTimeDuration = 0.6f, realTimeEaseInDuration = 0.1f, replacePower = 1f, priority = 3 });
            host.Wait(0.2f);
            Assert.Equal(0.2f, Time.timeScale, 3);
            Click("pauseButton");
            // Pause stops time but resets the pitch to 1. After resuming, 2 more seconds outlast
            // both multipliers, so the time scale returns to 1.
            Assert.True(Time.timeScale < 1e-6f);
            Assert.Equal(1f, SoundsManagerBehaviour.get.masterPitch);
            Click("returnButton");
            host.Wait(2f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void Job15_BubblesFishSoundsRandomPositionsAndFollowingParticles()
        {
            Start();
            ParticleSystem bubbles = Object.FindObjectOfType<BubbleManagerBehaviour>().bubblesArray[0].particles;
            Transform rays = Object.FindObjectOfType<RandomizePositionPeriodicalyBehaviour>().transform;
            bool played = false, rested = false;
            var positions = new System.Collections.Generic.HashSet<Vector3>();
            // Over 500 frames on the title screen, the bubbles must be seen both playing and
            // resting. The light rays must move to more than one position, staying within 15 of x
            // 0 and within 1 of y 8.
            for (int i = 0; i < 500; i++)
            {
                host.Wait(Host.FrameSeconds);
                played |= bubbles.isPlaying;
                rested |= !bubbles.isPlaying;
                positions.Add(rays.position);
            }
            Assert.True(played && rested);
            Assert.True(positions.Count > 1 && positions.All(p => Mathf.Abs(p.x) <= 15f && Mathf.Abs(p.y - 8f) <= 1f));
            // Fish sounds must not play on the title screen, but they must play once gameplay
            // starts.
            Assert.DoesNotContain("sound: fish sound", Output);
            Click("startButton");
            Click("Florida");
            Click("freeFishingButton");
            WaitFor(() => Output.Contains("sound: fish sound"), "fish sounds during gameplay");

            var target = new GameObject("target");
            // The particles are spawned on the target and the target is moved afterwards. The
            // particles must be at the target's new position a frame later, and gone 1.6 s after
            // that.
            ParticlesSpawnerBehaviour.get.SpawnParticles("bloodParticles", target.transform);
            target.transform.position = new Vector3(3, 2, 1);
            host.Wait(0.1f);
            ParticleSystem blood = Object.FindObjectsOfType<ParticleSystem>().First(p => p.name == "bloodParticles(Clone)");
            Assert.Equal(target.transform.position, blood.transform.position);
            host.Wait(1.6f);
            Assert.True(blood == null);
        }

        [Fact]
        public void Job16_CameraTurnsToTheTapShakesSwaysAndRollsOnDeath()
        {
            StartGame(true);
            Transform camera = scene.camera.transform;
            // Over 2 s of play the camera must sway, but by less than 10 degrees.
            Quaternion swayStart = camera.rotation;
            host.Wait(2f);
            Assert.NotEqual(swayStart, camera.rotation);
            Assert.True(Quaternion.Angle(swayStart, camera.rotation) < 10f);
            // The ray is taken before the tap, so the camera's angle to it can be compared before
            // and after the turn.
            Ray aim = scene.camera.ScreenPointToRay(new Vector3(1100, 600, 0));
            float before = Vector3.Angle(camera.forward, aim.direction);
            host.Tap(1100, 600);
            Assert.True(scene.player.cameraModifiers.tapScreenShakeModifier.enabled);
            host.Wait(0.4f);
            Assert.False(scene.player.cameraModifiers.tapScreenShakeModifier.enabled);
            // The host's touches last only one frame, so each frame's touch is set again. A Began
            // touch must not start the hold shake; a Stationary touch on the next frame must start
            // it.
            Input.SetTouches(new Touch { position = new Vector2(900, 500), phase = TouchPhase.Began });
            host.Wait(Host.FrameSeconds);
            Assert.False(scene.player.cameraModifiers.holdScreenShakeModifier.enabled);
            Input.SetTouches(new Touch { position = new Vector2(900, 500), phase = TouchPhase.Stationary });
            host.Wait(Host.FrameSeconds);
            Assert.True(scene.player.cameraModifiers.holdScreenShakeModifier.enabled);
            // By then the camera must have turned more than 5 degrees toward the tapped point.
            Assert.True(Vector3.Angle(camera.forward, aim.direction) < before - 5f);
            Click("pauseButton");
            Click("returnToMenuButton");
            host.Wait(0.1f);
            // Leaving survival mode kills the player, and the death roll must tilt the camera's up
            // more than 5 degrees away from the player's.
            Assert.True(Vector3.Angle(camera.up, scene.player.transform.up) > 5f);
        }

        [Fact]
        public void Job17_StampedeRunsOnlyTheStampedeSpawnersAndASecondCallExtendsIt()
        {
            StartGame(false);
            // A 2 s stampede stops the fish spawner and runs the stampede spawner. Its runners are
            // expected between 10 and 31 units from x 0.
            SpawnersControllerBehaviour.get.PlayStampedeFor(2f);
            host.Wait(1.5f);
            Assert.False(scene.fishSpawner.enabled);
            Assert.True(scene.stampedeSpawner.enabled);
            AnimalBehaviour runner = scene.stampedeSpawner.GetComponentsInChildren<AnimalBehaviour>().First();
            Assert.InRange(Mathf.Abs(runner.transform.position.x), 10f, 31f);
            // A second call at 1.5 s keeps the stampede running at 3 s, past the first call's end
            // at 2 s. One second later the stampede is over and normal spawning is back.
            SpawnersControllerBehaviour.get.PlayStampedeFor(2f);
            host.Wait(1.5f);
            Assert.True(scene.stampedeSpawner.enabled);
            host.Wait(1f);
            Assert.True(scene.fishSpawner.enabled);
            Assert.False(scene.stampedeSpawner.enabled);
            // A 30 s stampede is left running when the game is quit. In the next game a new 2 s
            // call must still switch the spawners over at once.
            SpawnersControllerBehaviour.get.PlayStampedeFor(30f);
            Click("pauseButton");
            Click("returnToMenuButton");
            Click("startButton");
            Click("Florida");
            Click("freeFishingButton");
            SpawnersControllerBehaviour.get.PlayStampedeFor(2f);
            Assert.False(scene.fishSpawner.enabled);
            Assert.True(scene.stampedeSpawner.enabled);
        }

        [Fact]
        public void Job18_PublicCalls()
        {
            Start();
            AlbumManagerBehaviour.get.UnlockAllFish();
            // After UnlockAllFish, every location that SceneBuilder lists must report all of its
            // fish unlocked.
            Assert.All(SceneBuilder.Locations, l => Assert.True(AlbumManagerBehaviour.get.AllUnlocked(l)));
            var vignette = VignettingControllerBehaviour.get;
            // SetColor keeps the normal opacity as alpha, and SetOpacity changes only the alpha.
            vignette.SetColor(Color.red);
            Assert.Equal(new Color(1, 0, 0, VignettingControllerBehaviour.OPACITY_NORMAL), vignette.vignetteImages[1].color);
            vignette.SetOpacity(0.3f);
            Assert.Equal(new Color(1, 0, 0, 0.3f), vignette.vignetteImages[1].color);
            // The Grouper prefab is loaded from Resources. Each instance is given one of the
            // materials that its RandomMaterialBehaviour lists.
            GameObject prefab = Resources.Load<GameObject>("Fish/Models/Florida/Grouper");
            GameObject fish = Object.Instantiate(prefab);
            Material chosen = fish.GetComponent<Renderer>().sharedMaterial;
            Assert.Contains(chosen, prefab.GetComponent<RandomMaterialBehaviour>().materialsToChooseFrom);
            // SetOutline writes the color and width into the renderer material's _OutlineColor and
            // _Outline properties.
            fish.GetComponent<OutlineMaterialControllerBehaviour>().SetOutline(Color.green, 0.02f);
            Assert.Equal(Color.green, fish.GetComponent<Renderer>().material.GetColor("_OutlineColor"));
            Assert.Equal(0.02f, fish.GetComponent<Renderer>().material.GetFloat("_Outline"));
        }
    }
}
