// Stand-in for the Unity engine's runtime services: Time (one clock driven by the host's frames),
// Input (state the host sets for the next frame), Screen, Debug, Application, PlayerPrefs (kept in
// a file the host names), Resources (assets the host registers), WWW (a real HTTP GET) and
// LayerMask. Members marked host-only are not Unity's: they stand for what the device does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, fixedTimeValue;

        public static float time { get; private set; }
        public static float fixedTime { get { return fixedTimeValue; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void BeginFrame(float realSeconds)
        {
            frameCount++;
            realtimeSinceStartup += realSeconds;
            unscaledDeltaTime = realSeconds;
            frameTime += realSeconds * timeScale;
            deltaTime = realSeconds * timeScale;
        }

        internal static void BeginFixedStep()
        {
            fixedTimeValue += fixedDeltaTime;
            time = fixedTimeValue;
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixedSteps()
        {
            time = frameTime;
            deltaTime = unscaledDeltaTime * timeScale;
        }

        internal static void Reset()
        {
            frameTime = fixedTimeValue = time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        static Touch[] currentTouches = new Touch[0];
        static bool mouseDown, mouseHeld, mouseUp;
        static KeyCode keyUp;

        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
        public static int touchCount { get { return currentTouches.Length; } }
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Only button 0 is tracked in this stub, so buttons 1 and 2 always read false, unlike
        /// Unity, which also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        /// <summary>
        /// Only the one key the host set can read as released in a frame here, whereas Unity
        /// reports every key let go in that frame.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && key == keyUp; }

        /// <summary>Host-only: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { currentTouches = touches; }

        /// <summary>Host-only: presses (true) or releases (false) mouse button 0 for the next frame.</summary>
        public static void SetMouseButton(bool pressed)
        {
            mouseDown = pressed && !mouseHeld;
            mouseUp = !pressed && mouseHeld;
            mouseHeld = pressed;
        }

        /// <summary>Host-only: a key released in the next frame.</summary>
        public static void SetKeyUp(KeyCode key) { keyUp = key; }

        internal static void EndFrame()
        {
            currentTouches = new Touch[0];
            mouseDown = mouseUp = false;
            keyUp = KeyCode.None;
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>Settable here so the host can give the device's size.</summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub; in Unity it is true only in development builds and in the
        /// editor.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        /// <summary>
        /// These write to the console, marking warnings and errors with only a text prefix, whereas
        /// Unity writes to its own log with a log type.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("error: " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the address here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    /// <summary>Kept in memory, and in a file when the host names one.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        /// <summary>Host-only: the file that keeps the values between starts (null: memory only, cleared).</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }

        /// <summary>
        /// Every change is written to the file at once here, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public static class Resources
    {
        static List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        /// <summary>Host-only: registers an asset (a prefab GameObject, a sprite...) under a path like "Fish/Models/Florida/Tuna".</summary>
        public static void Add(string path, Object asset) { assets.Add(new KeyValuePair<string, Object>(path.Trim('/'), asset)); }

        internal static void Clear() { assets.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            path = path.Trim('/');
            return assets.Where(a => a.Key == path).Select(a => As<T>(a.Value)).FirstOrDefault(a => a != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Trim('/');
            return assets.Where(a => a.Key.StartsWith(path + "/") && a.Key.IndexOf('/', path.Length + 1) < 0)
                .Select(a => As<T>(a.Value)).Where(a => a != null).ToArray();
        }

        static T As<T>(Object asset) where T : Object
        {
            if (asset is T t) return t;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null;
        }
    }

    /// <summary>A real HTTP GET, done when the answer or the error is in.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly Task task;

        public string url { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                text = "";
                error = e.Message;
            }
        }

        /// <summary>
        /// Does nothing in this stub, so the request keeps running; Unity's Dispose cancels a
        /// download that is still in progress.
        /// </summary>
        public void Dispose() { }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>A stable index per name: the built-in layers, then each new name in turn.</summary>
        public static int NameToLayer(string layerName)
        {
            // In this stub an unknown name is given the next free index, up to 32 layers, whereas
            // Unity returns -1 for any name not defined in the project.
            int index = names.IndexOf(layerName);
            if (index >= 0) return index;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
