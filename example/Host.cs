// The host's commands: frames of game time, taps on screen pixels, button presses, the Android
// back key, and a look at what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Gameplay.Animals;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ShootingFish.Example
{
    /// <summary>
    /// Drives a built Scene from outside. Each input command injects a button press, touch or key,
    /// then runs at least one fixed frame so the game has reacted before the next command is read.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// The fixed frame step for all game time the host runs. Wait turns a duration into a whole
        /// number of these frames.
        /// </summary>
        public const float FrameSeconds = 0.02f;

        public readonly Scene scene;

        public Host(Scene scene) { this.scene = scene; }

        public void Wait(float seconds)
        {
            // Rounds to the nearest frame count and runs that many frames. For example, 1 second
            // is 1 / 0.02 = 50 frames. Zero, negative, or sub-half-frame waits run nothing.
            for (int i = (int)Math.Round(seconds / FrameSeconds); i > 0; i--) PlayerLoop.RunFrame(FrameSeconds);
        }

        public bool Click(string name)
        {
            // Matches on GameObject name and the enabled flag only. Several states create a button
            // named returnButton, so when more than one is enabled the first one found is the one
            // invoked.
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.enabled);
            if (button == null) return false;
            // Calls the listeners directly rather than simulating a touch. The frame that follows
            // lets their effects run.
            button.onClick.Invoke();
            Wait(FrameSeconds);
            return true;
        }

        public void Tap(float x, float y)
        {
            // A tap is a press on one frame and a release on the next, both as finger 0 at the
            // same screen-pixel position.
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Began });
            Wait(FrameSeconds);
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Ended });
            Wait(FrameSeconds);
        }

        public void Back()
        {
            // Escape key-up is how Unity reports the Android back key.
            Input.SetKeyUp(KeyCode.Escape);
            Wait(FrameSeconds);
        }

        /// <summary>Live fish in front of the camera with their screen positions.</summary>
        public (AnimalBehaviour fish, Vector3 screen)[] Fish()
        {
            // Keeps only enabled fish that report they can be shot, and projects them to screen
            // pixels. Positive z keeps fish in front of the camera. x and y may still fall outside
            // the screen.
            return Object.FindObjectsOfType<AnimalBehaviour>().Where(f => f.enabled && f.CanBeShot())
                .Select(f => (f, Camera.main.WorldToScreenPoint(f.transform.position))).Where(f => f.Item2.z > 0).ToArray();
        }

        public string Look()
        {
            var text = new StringBuilder();
            text.AppendLine("state: " + scene.stateMachine.currentState.stateName);
            text.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Where(b => b.enabled).Select(b => b.name)));
            // Skips empty texts and joins multi-line texts with " / ", so each text takes exactly
            // one output line.
            foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
                text.AppendLine("  " + t.name + ": " + t.text.Replace("\n", " / "));
            foreach (var (fish, screen) in Fish())
            {
                bool onScreen = screen.x >= 0 && screen.x < Screen.width && screen.y >= 0 && screen.y < Screen.height;
                // Invariant culture and the {n:0} format print whole pixel numbers the same way on
                // any machine locale.
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  fish {0} at {1:0} {2:0}{3}", fish.fishName, screen.x, screen.y, onScreen ? "" : " (off screen)"));
            }
            return text.ToString();
        }

        /// <summary>Runs one typed command and gives what it has to say.</summary>
        public string Run(string line)
        {
            // Splits only at the first space, so "tap 100 200" gives the command "tap" and the
            // rest "100 200". A blank line gives no words and no output.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    // A missing or non-numeric duration makes float.Parse throw. Nothing here
                    // catches it.
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "";
                case "click":
                    return Click(rest) ? "" : "no active button named " + rest;
                case "tap":
                    string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // "tap" with fewer than two numbers throws when the second coordinate is read.
                    Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                    return "";
                case "back":
                    Back();
                    return "";
                case "look":
                    return Look();
                default:
                    return "commands: wait S, click NAME, tap X Y, back, look";
            }
        }
    }
}
