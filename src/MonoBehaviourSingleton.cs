using UnityEngine;

/// <summary>
/// Gives the one instance of T: the scene's own if there is one, else a new GameObject with T.
/// Init runs once on each instance handed out this way.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
{
    private static T instance;

    private bool initialized;

    public static T get
    {
        get
        {
            // Unity's == treats a destroyed object as null, so a new scene finds its own instance.
            if (instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found == null)
                {
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                // Cached before Init, so an Init that reads get does not look again.
                instance = found;
                MonoBehaviourSingleton<T> singleton = found;
                if (!singleton.initialized)
                {
                    singleton.initialized = true;
                    singleton.Init();
                }
            }

            return instance;
        }
    }

    // The scene's own instance is got as it wakes, so its Init runs at the start.
    private void Awake()
    {
        T self = get;
    }

    public virtual void Init()
    {
    }
}
