namespace GameUI
{
    /// <summary>
    /// Set in the scene; developer builds show the debug-only UI.
    /// </summary>
    public class DeveloperModeBehaviour : MonoBehaviourSingleton<DeveloperModeBehaviour>
    {
        public bool isDeveloper;
    }
}
