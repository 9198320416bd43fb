/*
 * Provides the game name and the home URL for server calls: the SHOOTING_FISH_HOME_URL environment
 * variable wins, otherwise a debug build gets the test domain and a release build the release
 * domain.
 */
using UnityEngine;

namespace Gameplay
{
    public static class DuckHunterConnectionInfo
    {
        public static string GAME_NAME = "shooting.fish";

        public static string GetHomeURL()
        {
            if (System.Environment.GetEnvironmentVariable("SHOOTING_FISH_HOME_URL") != null)
                return System.Environment.GetEnvironmentVariable("SHOOTING_FISH_HOME_URL");
            string testDomain = "http://dev.game-host.example/";
            string releaseDomain = "http://mobile.game-host.example/";

            if (Debug.isDebugBuild)
                return testDomain;
            else
                return releaseDomain;
        }
    }
}
