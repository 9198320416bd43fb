// Shared set-up for the tests: each starts from a reset engine, cleared PlayerPrefs and session,
// builds the scene that example/ builds, and drives it with the host's clicks, taps and waits.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gameplay;
using Gameplay.Animals;
using ShootingFish.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShootingFish.Tests
{
    public abstract class GameTest : IDisposable
    {
        /// <summary>A loopback port nothing listens on, so the settings keep their defaults.</summary>
        protected const string NoServer = "http://127.0.0.1:9/";

        protected Host host;
        protected Scene scene;
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;
        Process server;
        protected StringWriter serverOutput = new StringWriter();

        protected GameTest()
        {
            PlayerLoop.Reset();
            Heyzap.HeyzapAds.Reset();
            SessionInfo.Clear();
            SessionInfo.currentLocation = "Florida";
            typeof(Common.Utils.PlayerSession).GetField("sessionNo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            ((System.Collections.IDictionary)typeof(Common.Managers.Manager).GetField("managers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            UnityEngine.Random.InitState(7);
            Environment.SetEnvironmentVariable("SHOOTING_FISH_HOME_URL", NoServer);
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            if (server != null && !server.HasExited) server.Kill();
            Assert.Empty(PlayerLoop.exceptions);
        }

        protected string Output { get { return output.ToString(); } }

        /// <summary>Builds the scene and runs its first frame (the Loading Screen leaves when an ad is ready).</summary>
        protected void Start(bool developer = false)
        {
            scene = SceneBuilder.Build(developer);
            host = new Host(scene);
            host.Wait(0.04f);
        }

        protected void StartGame(bool survival, string location = "Florida")
        {
            Start();
            Click("startButton");
            Click(location);
            Click(survival ? "survivalButton" : "freeFishingButton");
        }

        protected string State { get { return scene.stateMachine.currentState.stateName; } }

        protected void Click(string button) { Assert.True(host.Click(button), "no active button " + button); }

        protected string[] Buttons() { return Object.FindObjectsOfType<Button>().Select(b => b.name).ToArray(); }

        /// <summary>The text of an active Text, or null when none is shown.</summary>
        protected string Text(string name) { return Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name)?.text; }

        protected static bool Active(Component c) { return c.gameObject.activeInHierarchy; }

        /// <summary>Waits until a live fish the predicate takes is on screen, and gives it with its screen point.</summary>
        protected (AnimalBehaviour fish, Vector3 screen) WaitForFish(Func<AnimalBehaviour, bool> which = null, float seconds = 30f)
        {
            for (float t = 0; t < seconds; t += Host.FrameSeconds)
            {
                var found = host.Fish().FirstOrDefault(f => (which == null || which(f.fish)) && f.screen.x > 100 && f.screen.x < Screen.width - 150 && f.screen.y > 50 && f.screen.y < Screen.height - 150);
                if (found.fish != null) return found;
                host.Wait(Host.FrameSeconds);
            }
            throw new Exception("no fish came on screen");
        }

        protected AnimalBehaviour ShootFish(Func<AnimalBehaviour, bool> which = null)
        {
            var (fish, screen) = WaitForFish(which);
            host.Tap(screen.x, screen.y);
            Assert.False(fish.CanBeShot());
            return fish;
        }

        /// <summary>Runs frames, in real time too, until the condition holds (for answers from the server).</summary>
        protected void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                host.Wait(Host.FrameSeconds);
                Thread.Sleep(10);
            }
            Assert.True(condition(), what);
        }

        /// <summary>Starts the game server stand-in on a free loopback port with these settings and points the game at it.</summary>
        protected void StartServer(string settings)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, settings);
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "GameServer.dll")}\" {port} \"{file}\"") { RedirectStandardOutput = true });
            var ready = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => { lock (serverOutput) serverOutput.WriteLine(e.Data); if (e.Data != null && e.Data.Contains("listening")) ready.Set(); };
            server.BeginOutputReadLine();
            Assert.True(ready.Wait(20000), "the game server did not start");
            Environment.SetEnvironmentVariable("SHOOTING_FISH_HOME_URL", $"http://127.0.0.1:{port}/");
        }

        protected string ServerOutput { get { lock (serverOutput) return serverOutput.ToString(); } }
    }
}
