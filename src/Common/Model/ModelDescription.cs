using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// The settings keys a model knows, each with its type and default, for one settings version.
    /// </summary>
    public class ModelDescription
    {
        internal class Entry
        {
            public bool isFloat;
            public int intDefault;
            public float floatDefault;
        }

        public readonly int version;

        internal Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        public ModelDescription(int version)
        {
            this.version = version;
        }

        // Declaring a key again replaces its type and default.
        public void AddDescription(string key, int defaultValue)
        {
            entries[key] = new Entry { isFloat = false, intDefault = defaultValue };
        }

        public void AddDescription(string key, float defaultValue)
        {
            entries[key] = new Entry { isFloat = true, floatDefault = defaultValue };
        }
    }
}
