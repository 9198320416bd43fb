/*
 * Downloads a settings file for one game and settings version, then applies it to the Settings
 * object created in the constructor. Reads before, without or after a failed download give
 * declared defaults. A download only happens once StartDownloadFromServer is called with a live
 * MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Common.Model
{
    /// <summary>
    /// Settings downloaded from the game server for the declared keys; until (or unless) the
    /// download succeeds, every key gives its default.
    /// </summary>
    public class SafeModel
    {
        public enum Mode
        {
            GET_CONTENT
        }

        /// <summary>
        /// The values of the declared keys: downloaded ones where the server sent them, else the
        /// defaults.
        /// </summary>
        public class Settings
        {
            private ModelDescription description;
            /// <summary>
            /// Only values that parsed in the last applied download; a key missing here falls back
            /// to its declared default.
            /// </summary>
            private Dictionary<string, int> intValues = new Dictionary<string, int>();
            private Dictionary<string, float> floatValues = new Dictionary<string, float>();

            public Settings(ModelDescription description)
            {
                this.description = description;
            }

            /// <summary>
            /// A float key sent as 2.7 gives 2, and -2.7 gives -2, since the cast rounds toward
            /// zero.
            /// </summary>
            public int GetInt(string key)
            {
                ModelDescription.Entry entry;
                // An undeclared key gives 0, even if the server sent it, because Apply drops such
                // keys.
                if (!description.entries.TryGetValue(key, out entry))
                {
                    Debug.LogWarning("Settings: undeclared key " + key);
                    return 0;
                }

                // A float key read as int is truncated.
                if (entry.isFloat)
                    return (int)GetFloat(key);

                int value;
                return intValues.TryGetValue(key, out value) ? value : entry.intDefault;
            }

            public float GetFloat(string key)
            {
                ModelDescription.Entry entry;
                if (!description.entries.TryGetValue(key, out entry))
                {
                    Debug.LogWarning("Settings: undeclared key " + key);
                    return 0f;
                }

                // An int key is read through GetInt and widened, so int 3 reads as 3f. The pair
                // never loops, since each call only hands over to the method matching the key's
                // type.
                if (!entry.isFloat)
                    return GetInt(key);

                float value;
                return floatValues.TryGetValue(key, out value) ? value : entry.floatDefault;
            }

            /// <summary>
            /// Reads "key=value" lines; blank lines and # comments are skipped, undeclared keys
            /// ignored, and a value that does not parse keeps the default.
            /// </summary>
            internal void Apply(string content)
            {
                Dictionary<string, int> newInts = new Dictionary<string, int>();
                Dictionary<string, float> newFloats = new Dictionary<string, float>();

                // Null content leaves both new maps empty, returning every key to its default.
                // Splitting on '\n' also handles CRLF files, because Trim drops the '\r'.
                foreach (string rawLine in (content ?? string.Empty).Split('\n'))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;

                    int separator = line.IndexOf('=');
                    // No '=' gives -1 and a leading '=' gives 0, so neither line has a key. The
                    // first '=' splits, so "a=b=c" gives value "b=c", which then fails to parse.
                    if (separator <= 0)
                    {
                        Debug.LogWarning("Settings: malformed line \"" + line + "\"");
                        continue;
                    }

                    string key = line.Substring(0, separator).Trim();
                    string text = line.Substring(separator + 1).Trim();

                    ModelDescription.Entry entry;
                    // When a key appears twice, the last value that parses wins.
                    if (!description.entries.TryGetValue(key, out entry))
                        continue;

                    if (entry.isFloat)
                    {
                        float value;
                        // InvariantCulture makes "1.5" parse on any device locale; "1,5" fails and
                        // keeps the default.
                        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                            newFloats[key] = value;
                        else
                            Debug.LogWarning("Settings: " + key + " is not a number: " + text);
                    }
                    else
                    {
                        int value;
                        // A sign and spaces are allowed, but "3.0" and "1,000" fail.
                        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                            newInts[key] = value;
                        else
                            Debug.LogWarning("Settings: " + key + " is not an integer: " + text);
                    }
                }

                // Replacing the maps whole means a key sent earlier but missing or unparsable now
                // reverts to its default.
                intValues = newInts;
                floatValues = newFloats;
            }
        }

        public Settings settings { get; private set; }

        private string game;
        private string homeURL;
        private ModelDescription description;
        private Mode mode;

        public SafeModel(string game, string homeURL, ModelDescription description, Mode mode)
        {
            this.game = game;
            this.homeURL = homeURL;
            this.description = description;
            this.mode = mode;
            settings = new Settings(description);
        }

        /// <summary>
        /// The coroutine runs on owner, so it stops if owner is disabled or destroyed.
        /// </summary>
        public void StartDownloadFromServer(MonoBehaviour owner)
        {
            // Each call starts a separate download, and whichever finishes last decides the
            // values.
            owner.StartCoroutine(Download());
        }

        private IEnumerator Download()
        {
            WWW www = new WWW(homeURL + game + "/settings?version=" + description.version);
            yield return www;

            // On failure the current values, whether defaults or an earlier download's, stay as
            // they are.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Settings download failed (" + mode + "), keeping defaults: " + www.error);
                yield break;
            }

            settings.Apply(www.text);
        }
    }
}
