/*
 * Holds session state in static fields shared across the game; Clear resets the counters but keeps
 * location and game mode.
 */
using UnityEngine;

namespace Gameplay {
	public static class SessionInfo {

		public enum GameMode {
			SURVIVE,
			CASUAL
		}

		public static string currentLocation = "Florida";
		public static GameMode gameMode;
		public static uint animalsOnScreen;
		public static uint animalsKilled;
		public static uint speciesUnlocked;

		public static void Clear() {
			animalsOnScreen = 0;
			animalsKilled = 0;
			speciesUnlocked = 0;
		}

	}
}
