// The rules, branches and error paths the jobs rest on, each test built to fail when its rule breaks.
using System.Collections.Generic;
using System.Linq;
using Audio;
using Common.Utils;
using GameUI.States;
using Gameplay;
using Gameplay.Animals;
using Gameplay.Animals.Spawners;
using Gameplay.Animals.Spawners.PathCalculators;
using Locations;
using ShootingFish.Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Info = Gameplay.TimeManagerBehaviour.TimeScaleMultiplierInfo;

namespace ShootingFish.Tests
{
    /// <summary>
    /// Drives the game through GameTest's helpers (Start, Click, StartGame, host.Wait, WaitFor,
    /// Output) and asserts what the game does in response. Most tests first seed PlayerPrefs,
    /// config fields or loaded fish data, then start the game or reopen a screen so that those
    /// values are read. After that they advance simulated time in fixed steps and check UI text,
    /// PlayerPrefs, singleton state or logged output. Several tests change shared singleton data in
    /// place, such as location requirements, fish flags and weights, and rely on later screens
    /// reading the changed values.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Passes when a lies within tol of e, bounds included; for example Near(3, 3.009) passes
        /// with the default 0.01.
        /// </summary>
        static void Near(float e, float a, float tol = 0.01f) { Assert.InRange(a, e - tol, e + tol); }
        /// <summary>
        /// Compares the straight-line distance between the vectors, strictly below tol, and puts
        /// both vectors in the failure message.
        /// </summary>
        static void Near(Vector3 e, Vector3 a, float tol = 0.01f) { Assert.True((e - a).magnitude < tol, "expected " + e + ", got " + a); }
        static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

        /// <summary>
        /// Must start from the main menu; clicking a locked location leaves the game in Choose
        /// Location, as LocationUnlocks shows for Panama, so Florida has to be unlocked.
        /// </summary>
        void Play(bool survival)
        {
            Click("startButton");
            Click("Florida");
            Click(survival ? "survivalButton" : "freeFishingButton");
        }

        /// <summary>
        /// Goes back to the main menu and opens location selection again, so lock panels and
        /// requirement texts are built from the current PlayerPrefs and requirements.
        /// </summary>
        void Reopen() { Click("returnButton"); Click("startButton"); }

        [Fact] // Only the first set requirement decides, with its text, both ways; the species rule counts every location's fish.
        public void LocationUnlocks()
        {
            // These keys are set before Start so that the first opening of the location screen
            // already sees them.
            PlayerPrefs.SetInt("totalScoreSurvival", 3);
            PlayerPrefs.SetInt("bestScoreSurvival", 10);
            PlayerPrefs.SetInt("Grouper", 1);
            PlayerPrefs.SetInt("Angelfish", 1);
            Start();
            var locs = scene.State<ChooseLocationStateBehaviour>().locations;
            Click("startButton");
            Assert.False(locs[0].lockedPanel.activeSelf);
            // Of the two caught species, only Grouper counts for Florida.
            Assert.Equal("1/4", locs[0].species.text);
            Assert.True(locs[1].lockedPanel.activeSelf);
            // Two species are caught in all, and adding Sailfish later unlocks RedSea, so the rule
            // needs three and the text shows the difference, 1.
            Assert.Equal("Catch 1 more species to unlock", Text("RedSea unlockRequirement"));
            Assert.True(locs[2].lockedPanel.activeSelf);
            // With a total of 3 and a message of 12 more, the total requirement is 15; the best
            // score of 10 plays no part because the total rule is set and decides.
            Assert.Equal("Get 12 more points in survival mode to unlock", Text("Panama unlockRequirement"));
            // Clicking a locked location does not change state.
            Click("Panama");
            Assert.Equal("Choose Location", State);

            // With the total requirement at 0, the best-score rule becomes the first set one. Its
            // text gives the full 5 points, not the 1 still missing from the best of 4.
            LocationLoaderBehaviour.get.locationsInfo[2].totalScoreSurvivalRequirement = 0;
            PlayerPrefs.SetInt("bestScoreSurvival", 4);
            Reopen();
            Assert.True(locs[2].lockedPanel.activeSelf);
            Assert.Equal("Get 5 points in one game in survival mode to unlock", Text("Panama unlockRequirement"));

            // A best of exactly 5 meets the requirement of 5, so equality unlocks; Sailfish brings
            // the species count to three for RedSea.
            PlayerPrefs.SetInt("bestScoreSurvival", 5);
            PlayerPrefs.SetInt("Sailfish", 1);
            Reopen();
            Assert.False(locs[1].lockedPanel.activeSelf);
            Assert.False(locs[2].lockedPanel.activeSelf);
            Click("Panama");
            Assert.Equal("Choose Game Mode", State);
            Assert.Equal("Panama", SessionInfo.currentLocation);

            // The total rule is set again at 15 and met exactly, while a best of 0 would fail the
            // other rule, so only the first set rule decides the unlock.
            LocationLoaderBehaviour.get.locationsInfo[2].totalScoreSurvivalRequirement = 15;
            PlayerPrefs.SetInt("totalScoreSurvival", 15);
            PlayerPrefs.SetInt("bestScoreSurvival", 0);
            // This leaves Choose Game Mode for the location screen, and Reopen then passes through
            // the main menu so the panels are rebuilt.
            Click("returnButton");
            Reopen();
            Assert.False(locs[2].lockedPanel.activeSelf);
        }

        [Fact] // Each location's specials go after its other fish (in reverse order), across the pages.
        public void AlbumOrder()
        {
            Start();
            // Unlocking every fish makes each album slot show a name; making Florida's first fish
            // special should move it behind the other Florida fish.
            AlbumManagerBehaviour.get.UnlockAllFish();
            AnimalLoaderBehaviour.get.GetFishList("Florida")[0].isSpecial = true;
            Click("viewAlbumButton");
            // Reads the six name slots that one album page holds.
            string[] Names() { return Enumerable.Range(1, 6).Select(i => Text("fishName" + i)).ToArray(); }
            Assert.Equal(new[] { "Snapper", "Tarpon", "Sawfish", "Grouper", "Clownfish", "Lionfish" }, Names());
            Click("nextPageButton");
            Assert.Equal(new[] { "Parrotfish", "Manta Ray", "Angelfish", "Sailfish", "Snook", "Whale Shark" }, Names());
            // The second page is the last one, so no next-page button is offered.
            Assert.DoesNotContain("nextPageButton", Buttons());
        }

        [Fact] // A species counts, saves and pops up once (not when PlayerPrefs has it), pop-ups come one at a time, then the all-caught one; angry fish never count.
        public void FirstCatch()
        {
            // Tarpon is already stored, so catching it adds no count and no pop-up.
            PlayerPrefs.SetInt("Tarpon", 1);
            StartGame(false);
            WaitForFish();
            AnimalBehaviour[] fish = AnimalLoaderBehaviour.get.GetFishList("Florida");
            // Five distinct fish are added, and the repeats of indices 0 and 2 add nothing. Taking
            // away the one already stored and the angry one leaves 3.
            foreach (int i in new[] { 0, 0, 4, 2, 2, 1, 3 }) AlbumManagerBehaviour.get.AddFish(fish[i]);
            Assert.Equal(3u, SessionInfo.speciesUnlocked);
            Assert.Equal(1, PlayerPrefs.GetInt("Grouper"));
            Assert.Equal(1, PlayerPrefs.GetInt("Sawfish"));
            // The angry species is never written to PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("Barracuda"));
            var state = scene.State<GameplayStateBehaviour>();
            var popup = state.popup;
            // The first pop-up is showing 0.04 s after the catches.
            host.Wait(0.04f);
            Assert.Equal("Grouper", popup.titleField.text);
            // At 2.4 s the first pop-up is still up, and by 2.6 s the next has replaced it, so
            // each one lasts between 2.4 and 2.6 s.
            host.Wait(2.36f);
            Assert.Equal("Grouper", popup.titleField.text);
            host.Wait(0.2f);
            Assert.Equal("Snapper", popup.titleField.text);
            host.Wait(2.6f);
            // At 5.2 s the third species appears, and it uses the special background.
            Assert.Equal("Sawfish", popup.titleField.text);
            Assert.Same(state.unlockedSpecialBackground, popup.background.sprite);
            host.Wait(2.6f);
            // At 7.8 s the all-caught pop-up has an empty title, its own background and a fully
            // transparent icon.
            Assert.Equal("", popup.titleField.text);
            Assert.Same(state.unlockedAllBackground, popup.background.sprite);
            Assert.Equal(0f, popup.iconImage.color.a);
        }

        [Fact] // Casual games only touch bestScore; survival adds to the total and keeps the best of its games.
        public void SurvivalScores()
        {
            StartGame(false);
            // Sets the kill count directly, forces Game Over and waits 1.1 s of simulated time
            // before the caller reads PlayerPrefs.
            void Over(uint killed)
            {
                SessionInfo.animalsKilled = killed;
                StateMachine.get.ChangeStateTo("Game Over");
                host.Wait(1.1f);
            }
            // A casual score of 7 becomes bestScore, and neither survival key is created.
            Over(7);
            Assert.Equal(7, PlayerPrefs.GetInt("bestScore"));
            Assert.False(PlayerPrefs.HasKey("totalScoreSurvival"));
            Assert.False(PlayerPrefs.HasKey("bestScoreSurvival"));
            foreach (uint killed in new uint[] { 5, 3 })
            {
                // Leaves Game Over for the menu, then starts a survival game through Play(true).
                Click("quitToMenuButton");
                Play(true);
                Over(killed);
            }
            // Total 5 + 3 = 8, best max(5, 3) = 5, and bestScore is still 7 after both survival
            // games.
            Assert.Equal(8, PlayerPrefs.GetInt("totalScoreSurvival"));
            Assert.Equal(5, PlayerPrefs.GetInt("bestScoreSurvival"));
            Assert.Equal(7, PlayerPrefs.GetInt("bestScore"));
        }

        [Fact] // ANGRY picks only angry fish, NORMAL never, each by its probabilityWeight (2, 1, 1 and the special's 0.3).
        public void WeightedPick()
        {
            Start();
            AnimalBehaviour Pick(AnimalsSpawnerBehaviour.AnimalSpawningType type)
            {
                // Each pick is deactivated and destroyed so that picked fish do not pile up in the
                // scene. Unity delays Destroy until the end of the frame, so the component can
                // still be read.
                GameObject go = AnimalLoaderBehaviour.get.LoadRandomFish(type, "Florida");
                go.SetActive(false);
                Object.Destroy(go);
                return go.GetComponent<AnimalBehaviour>();
            }
            AnimalBehaviour[] fish = AnimalLoaderBehaviour.get.GetFishList("Florida");
            // With weights 2, 1, 1 and 0.3, the sum is 4.3, so the expected shares are 2/4.3 ≈
            // 0.465, 1/4.3 ≈ 0.233 and 0.3/4.3 ≈ 0.070.
            fish[0].probabilityWeight = 2f;
            // Thirty ANGRY picks in a row must all be angry fish.
            for (int i = 0; i < 30; i++) Assert.IsType<AngryAnimalBehaviour>(Pick(AnimalsSpawnerBehaviour.AnimalSpawningType.ANGRY));
            const int n = 2000;
            var counts = new Dictionary<string, int>();
            for (int i = 0; i < n; i++)
            {
                AnimalBehaviour f = Pick(AnimalsSpawnerBehaviour.AnimalSpawningType.NORMAL);
                Assert.IsType<AnimalBehaviour>(f);
                counts[f.fishName] = counts.GetValueOrDefault(f.fishName) + 1;
                // Advancing a frame every 100 picks lets the delayed destroys run.
                if (i % 100 == 0) host.Wait(Host.FrameSeconds);
            }
            // Over 2000 picks the 0.465 share has a standard deviation of about 0.011, so the 0.03
            // tolerance is roughly 2.7 deviations.
            foreach (AnimalBehaviour f in fish.Take(4)) Near(f.probabilityWeight / 4.3f, counts[f.fishName] / (float)n, 0.03f);
        }

        [Fact] // Bezier positions by distance and by t, offset by the transform and clamped; segment lengths add up; the sinus path.
        public void Paths()
        {
            Start();
            // Builds a path from pt taken in pairs (position, then tangentPosition); an odd count
            // would index past the end.
            BezierPathCalculator Path(Vector3 at, params Vector3[] pt)
            {
                var go = new GameObject("path");
                go.transform.position = at;
                var path = go.AddComponent<BezierPathCalculator>();
                path.pathPoints = new List<BezierPathCalculator.PathPoint>();
                for (int i = 0; i < pt.Length; i += 2) path.pathPoints.Add(new BezierPathCalculator.PathPoint { position = pt[i], tangentPosition = pt[i + 1] });
                return path;
            }
            // Both points and their tangents lie on the x axis, so the path is a straight run of
            // length 3, shifted by the object's position (1, 2, 3).
            var one = Path(V(1, 2, 3), V(0, 0, 0), V(1, 0, 0), V(3, 0, 0), V(1, 0, 0));
            var two = Path(Vector3.zero, V(0, 0, 0), V(1, 0, 0), V(3, 0, 0), V(1, 0, 0), V(9, 0, 0), V(2, 0, 0));
            // distance is read only after one frame has run.
            host.Wait(Host.FrameSeconds);
            Near(3f, one.distance);
            // Distance 1.5 gives x 0 + 1.5, plus the offset, which is (2.5, 2, 3). Distances of -1
            // and 5 clamp to the start (1, 2, 3) and the end (4, 2, 3).
            Near(V(2.5f, 2, 3), one.GetPositionByDistance(1.5f));
            Near(V(1, 2, 3), one.GetPositionByDistance(-1f));
            Near(V(4, 2, 3), one.GetPositionByDistance(5f));
            Near(V(2.5f, 2, 3), one.GetPositionByT(0.5f));
            Near(V(1, 2, 3), one.GetPositionByT(-1f));
            Near(V(4, 2, 3), one.GetPositionByT(1.5f));
            // The segments 0 to 3 and 3 to 9 measure 3 and 6, which add up to 9.
            Near(9f, two.distance);
            Near(V(1.5f, 0, 0), two.GetPositionByDistance(1.5f));
            // Distance 6 lies 3 units into the second segment, where the uneven tangents make t
            // and distance differ, hence the looser 0.05.
            Near(V(6, 0, 0), two.GetPositionByDistance(6f), 0.05f);
            Near(V(9, 0, 0), two.GetPositionByDistance(20f));
            // t 1.5 is halfway through the second segment. The expected value equals the cubic
            // midpoint of control points 3, 4, 7 and 9: (3 + 12 + 21 + 9) / 8 = 45/8, short of the
            // 6 reached by distance.
            Near(V(45 / 8f, 0, 0), two.GetPositionByT(1.5f));

            // Amplitude 0.5 and wavelength 2.5 are set before the sinusoidal path is created.
            scene.config.powerupStampedeSinusMultiplier = 0.5f;
            scene.config.powerupStampedeSinusLength = 2.5f;
            var sinus = new SinusoidalPathCalculator(Vector3.zero, V(10, 0, 0));
            Near(10f, sinus.distance);
            float top = 0f;
            // The loop stops at 7.5 so that d + 2.5 stays within the path's 10 units. Each step
            // checks that x follows distance, that y stays within ±0.5 and that y repeats after
            // one wavelength.
            for (float d = 0f; d < 7.5f; d += 0.05f)
            {
                Vector3 p = sinus.GetPositionByDistance(d);
                Near(d, p.x, 1e-3f);
                Assert.InRange(p.y, -0.501f, 0.501f);
                Near(p.y, sinus.GetPositionByDistance(d + 2.5f).y, 1e-3f);
                top = Mathf.Max(top, Mathf.Abs(p.y));
            }
            // A peak above 0.49 shows the full amplitude is reached, not only kept within bounds.
            Assert.True(top > 0.49f);
        }

        [Fact] // Multipliers ease in and out by real time (even after slow motion), higher priorities with replacePower 1 override, pause stops time; pitch follows.
        public void TimeMultipliers()
        {
            StartGame(false);
            var time = TimeManagerBehaviour.get;
            // Maps a multiplier linearly onto pitch between audioTimeScaleToPitchMin and 1, so a
            // multiplier of 1 gives pitch 1.
            float Pitch(float m) { return Mathf.Lerp(scene.config.audioTimeScaleToPitchMin, 1f, m); }
            // Duration 1 includes the eases. At 0.5 s the full 0.5 holds; at 0.9 s, halfway
            // through the ease-out from 0.8 to 1.0, the scale is 0.75; by 1.1 s it is exactly 1.
            time.AddTimeScaleMultiplier(new Info { multiplier = 0.5f, realTimeDuration = 1f, realTimeEaseInDuration = 0.2f, realTimeEaseOutDuration = 0.2f });
            host.Wait(0.5f);
            Near(0.5f, Time.timeScale);
            Near(Pitch(0.5f), SoundsManagerBehaviour.get.masterPitch);
            host.Wait(0.4f);
            Near(0.75f, Time.timeScale);
            host.Wait(0.2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, SoundsManagerBehaviour.get.masterPitch);

            // The priority-3 multiplier with replacePower 1 overrides the 0.5. At 0.1 s the scale
            // is between the two values, and by 0.5 s it is the plain 0.2.
            time.AddTimeScaleMultiplier(new Info { multiplier = 0.2f, realTimeDuration = 10f, replacePower = 1f, priority = 3 });
            time.AddTimeScaleMultiplier(new Info { multiplier = 0.5f, realTimeDuration = 10f });
            host.Wait(0.1f);
            Near(0.525f, Time.timeScale);
            host.Wait(0.4f);
            Near(0.2f, Time.timeScale);
            Near(Pitch(0.2f), SoundsManagerBehaviour.get.masterPitch);
            // Pausing brings timeScale to about 0 and pitch to 1; returning restores 0.2 at once.
            Click("pauseButton");
            Assert.InRange(Time.timeScale, 0f, 1e-6f);
            Assert.Equal(1f, SoundsManagerBehaviour.get.masterPitch);
            Click("returnButton");
            Near(0.2f, Time.timeScale);
        }

        [Fact] // A new touch takes over, a mouse press in the same frame wins, only the current pointer's end clears holding.
        public void InputHandOver()
        {
            GameInput input = GameInput.get;
            // Clears any hold left over from earlier frames.
            input.ClearCurrentHold();
            Touch T(int id, float at, TouchPhase phase) { return new Touch { fingerId = id, position = new Vector2(at, at), phase = phase }; }
            // Feeds the given touches and runs a single input update by hand.
            void Frame(params Touch[] touches) { Input.SetTouches(touches); input.Update(); }
            void Is(bool started, bool holding, float at)
            {
                Assert.Equal(started, input.started);
                Assert.Equal(holding, input.holding);
                if (holding) Assert.Equal(new Vector2(at, at), input.position);
            }
            Frame(T(0, 10, TouchPhase.Began));
            Is(true, true, 10);
            // Touch 1 begins while touch 0 is still moving and takes over at 50.
            Frame(T(0, 11, TouchPhase.Moved), T(1, 50, TouchPhase.Began));
            Is(true, true, 50);
            // Touch 0 ends, but it is no longer current, so holding stays on; started is false
            // because nothing new was pressed.
            Frame(T(0, 12, TouchPhase.Ended), T(1, 55, TouchPhase.Stationary));
            Is(false, true, 55);
            Input.mousePosition = new Vector3(200, 200, 0);
            Input.SetMouseButton(true);
            // A mouse press and touch 2 begin in the same frame; the mouse wins at 200.
            Frame(T(1, 56, TouchPhase.Moved), T(2, 70, TouchPhase.Began));
            Is(true, true, 200);
            Input.mousePosition = new Vector3(210, 210, 0);
            Input.SetMouseButton(true);
            // Touch 2 ending leaves the mouse current, so the position follows it to 210.
            Frame(T(2, 71, TouchPhase.Ended));
            Is(false, true, 210);
            Input.mousePosition = new Vector3(220, 220, 0);
            // A new touch takes over from the held mouse.
            Frame(T(4, 90, TouchPhase.Began));
            Is(true, true, 90);
            Input.SetMouseButton(false);
            // Releasing the mouse does not clear the hold, because touch 4 is now current.
            Frame(T(4, 91, TouchPhase.Stationary));
            Is(false, true, 91);
            // The current pointer's end clears holding.
            Frame(T(4, 91, TouchPhase.Ended));
            Is(false, false, 0);
            Input.SetMouseButton(true);
            // With no touches, a mouse press alone starts a hold at the last mouse position, 220.
            Frame();
            Is(true, true, 220);
            Input.SetMouseButton(false);
            Frame();
            Is(false, false, 0);
            // A canceled touch ends the hold just as an ended one does.
            Frame(T(3, 5, TouchPhase.Began));
            Frame(T(3, 5, TouchPhase.Canceled));
            Is(false, false, 0);
        }

        [Fact] // Past maxDeadAnimals the oldest corpse goes, settled ones before falling ones; settled corpses rest kinematic on the terrain top.
        public void CorpseLimit()
        {
            StartGame(false);
            // With at most two corpses, the third kill has to remove one.
            scene.config.maxDeadAnimals = 2;
            var dead = new List<AnimalBehaviour>();
            void Kill()
            {
                // Takes a fish that has spawned, shoots it and kills it falling downward, then
                // runs a frame so the corpse limit is applied.
                AnimalBehaviour f = WaitForFish().fish;
                f.GotShot();
                f.Die(Vector3.down);
                dead.Add(f);
                host.Wait(Host.FrameSeconds);
            }
            Kill(); Kill(); Kill();
            // Unity's == null is true for destroyed objects, which shows the first corpse was
            // removed.
            Assert.True(dead[0] == null);
            Assert.True(dead[1] != null && dead[2] != null);
            bool Settled(AnimalBehaviour f) { return f.GetComponent<Rigidbody>().isKinematic; }
            // Waits up to 500 frames until both corpses have turned kinematic.
            for (int i = 0; i < 500 && !(Settled(dead[1]) && Settled(dead[2])); i++) host.Wait(Host.FrameSeconds);
            foreach (AnimalBehaviour f in dead.Skip(1))
            {
                Assert.True(Settled(f));
                // Settled corpses rest at y -9.5, within 0.05.
                Near(-9.5f, f.transform.position.y, 0.05f);
            }
            // The fourth corpse is still falling, so exactly one of the two settled corpses is
            // removed and the new one stays.
            Kill();
            Assert.Equal(1, dead.Skip(1).Take(2).Count(f => f == null));
            Assert.True(dead[3] != null);
        }

        [Fact] // The curve value is spawns per second (2: one each ~0.5 s); the next loop adds curveFactorAdditionPerLoop (4: each ~0.25 s).
        public void SpawnRate()
        {
            Start();
            // A constant curve of 2 over a 2 s loop, plus an addition of 2, gives 4 spawns per
            // second in the next loop. It is set before Play so the spawner uses it.
            scene.fishSpawner.nextSpawningCurveInfo = new TimeScaledCurveInfo { curve = AnimationCurve.Linear(0, 2, 1, 2), durationFrom = 2, durationTo = 2 };
            scene.fishSpawner.curveFactorAdditionPerLoop = 2;
            Play(false);
            var seen = new HashSet<AnimalBehaviour>();
            var times = new List<float>();
            // Records the time at which each new fish is first seen under the spawner.
            for (int i = 0; i < 190; i++)
            {
                host.Wait(Host.FrameSeconds);
                foreach (AnimalBehaviour f in scene.fishSpawner.GetComponentsInChildren<AnimalBehaviour>())
                    if (seen.Add(f)) times.Add(Time.time);
            }
            float[] gaps = times.Zip(times.Skip(1), (a, b) => b - a).ToArray();
            // The first gaps are about 1/2 s and the last about 1/4 s, each within 0.03.
            Assert.All(gaps.Take(3), g => Near(0.51f, g, 0.03f));
            Assert.All(gaps.Skip(gaps.Length - 3), g => Near(0.26f, g, 0.03f));
        }

        [Fact] // Downloaded values replace the defaults, undeclared states give 0 with a warning; a session above the minimum gets the ad.
        public void ServerSettings()
        {
            // Each setting is one key=value line. The stored session 1 becomes 2 on start, which
            // is above the minimum of 1, so pausing shows an ad.
            StartServer("ad.pause.probability=1\nad.pause.minsessions=1\nad.game.over.probability=0.25\n");
            PlayerPrefs.SetInt("sessionNo", 1);
            StartGame(false);
            DuckHunterModel model = DuckHunterModel.get;
            // Polls until the downloaded values have replaced the defaults.
            WaitFor(() => model.AdProbabilityForState("pause") == 1f, "settings downloaded");
            Assert.Equal(1, model.AdMinSessionsForState("pause"));
            Assert.Equal(0.25f, model.AdProbabilityForState("game.over"));
            // shop and bank are not declared, so each gives 0 and logs its own warning.
            Assert.Equal(0, model.AdMinSessionsForState("shop"));
            Assert.Equal(0f, model.AdProbabilityForState("bank"));
            Assert.Contains("warning: No stateId: shop", Output);
            Assert.Contains("warning: No stateId: bank", Output);
            Click("pauseButton");
            Assert.Contains("ads: interstitial shown (pause)", Output);
            Assert.Equal(2, PlayerSession.GetSessionNo());
            Assert.Equal(2, PlayerPrefs.GetInt("sessionNo"));
        }

        [Fact] // A session not above the state's minimum gets no ad at probability 1; the session is counted once per start.
        public void AdSessionRule()
        {
            // With no stored session this start counts as 1, which is not above the minimum of 1,
            // so neither pause shows an ad at probability 1.
            StartServer("ad.pause.probability=1\nad.pause.minsessions=1\n");
            StartGame(false);
            WaitFor(() => DuckHunterModel.get.AdProbabilityForState("pause") == 1f, "settings downloaded");
            Click("pauseButton");
            Click("returnButton");
            Click("pauseButton");
            Assert.Equal("Pause", State);
            Assert.DoesNotContain("interstitial shown", Output);
            // Pausing and returning do not count a new session.
            Assert.Equal(1, PlayerSession.GetSessionNo());
            Assert.Equal(1, PlayerPrefs.GetInt("sessionNo"));
        }

        [Fact] // Without a server the declared defaults stay (probability 0: never an ad) and a warning tells of the failed download.
        public void NoServerDefaults()
        {
            // The session is counted from 5 to 6 even though the download fails.
            PlayerPrefs.SetInt("sessionNo", 5);
            StartGame(false);
            WaitFor(() => Output.Contains("warning: Settings download failed"), "download failed");
            Assert.Equal(0f, DuckHunterModel.get.AdProbabilityForState("pause"));
            Assert.Equal(0, DuckHunterModel.get.AdMinSessionsForState("pause"));
            Click("pauseButton");
            Assert.Equal("Pause", State);
            Assert.DoesNotContain("interstitial shown", Output);
            Assert.Equal(6, PlayerSession.GetSessionNo());
        }

        [Fact] // Planned actions run after their real seconds while time is paused, once, and not before.
        public void RealtimeDelay()
        {
            Start();
            // Pausing freezes Time.time, while planned actions run on real seconds.
            TimeManagerBehaviour.get.pause = true;
            float start = Time.time;
            int runs = 0;
            RealtimeDelayDelegator.get.Plan(0.5f, () => runs++);
            // Not yet run at 0.46 s, run at 0.52 s and still only once at 1.02 s, while Time.time
            // has not moved.
            host.Wait(0.46f);
            Assert.Equal(0, runs);
            host.Wait(0.06f);
            Assert.Equal(1, runs);
            host.Wait(0.5f);
            Assert.Equal(1, runs);
            Assert.True(Time.time - start < 1e-3f);
        }

        [Fact] // Spawn reuses a despawned instance (once, even if despawned twice) unparented at the new place; Despawn destroys what Spawn didn't make.
        public void SpawnPool()
        {
            var prefab = new GameObject("prefab");
            var holder = new GameObject("holder");
            // The pool is empty, so this Spawn makes a new instance.
            GameObject a = prefab.Spawn(Vector3.zero, Quaternion.identity);
            a.transform.SetParent(holder.transform);
            // Despawning twice must not put the instance into the pool twice.
            a.Despawn();
            a.Despawn();
            Assert.False(a.activeSelf);
            // The pooled instance comes back active, without a parent and at the new position.
            GameObject b = prefab.Spawn(V(1, 2, 3), Quaternion.identity);
            Assert.Same(a, b);
            Assert.True(b.activeSelf);
            Assert.Null(b.transform.parent);
            Near(V(1, 2, 3), b.transform.position);
            // Deactivating by hand does not return b to the pool, and the single pooled entry is
            // already used, so Spawn makes a new object.
            b.SetActive(false);
            Assert.NotSame(a, prefab.Spawn(V(1, 2, 3), Quaternion.identity));
            var other = new GameObject("other");
            // other was not made by Spawn, so Despawn destroys it, which takes effect once a frame
            // has run.
            other.Despawn();
            PlayerLoop.RunFrame(Host.FrameSeconds);
            Assert.True(other == null);
            Assert.True(a != null);
        }
    }
}
