using System;
using UnityEngine;

namespace Locations
{
    /// <summary>
    /// The locations of the scene: their unlock requirements, scenery and player start.
    /// </summary>
    public class LocationLoaderBehaviour : MonoBehaviourSingleton<LocationLoaderBehaviour>
    {
        [Serializable]
        public class LocationInfo
        {
            public string name;

            // Unlock requirements; ChooseLocationStateBehaviour uses the first one above 0.
            public int fishUnlockedRequirement;
            public int totalScoreSurvivalRequirement;
            public int bestScoreSurvivalRequirement;

            public GameObject scenery;
            public Transform playerStart;
        }

        public LocationInfo[] locationsInfo = new LocationInfo[0];

        public LocationInfo GetLocationInfo(string name)
        {
            LocationInfo info = FindLocationInfo(name);
            if (info == null)
            {
                Debug.LogWarning("No location named " + name);
            }
            return info;
        }

        /// <summary>
        /// Shows only this location's scenery, then places the player at its start.
        /// </summary>
        public void LoadLocationAndInitialize(string name)
        {
            LocationInfo info = FindLocationInfo(name);
            if (info == null)
            {
                Debug.LogWarning("Cannot load unknown location " + name);
                return;
            }

            // Others are hidden first, so scenery shared with another location stays shown.
            foreach (LocationInfo location in locationsInfo)
            {
                if (location != null && location != info && location.scenery != null)
                {
                    location.scenery.SetActive(false);
                }
            }
            if (info.scenery != null)
            {
                info.scenery.SetActive(true);
            }

            Gameplay.Player.PlayerBehaviour.get.InitializeWithPositionAndRotationFrom(info.playerStart);
        }

        private LocationInfo FindLocationInfo(string name)
        {
            if (locationsInfo == null)
            {
                return null;
            }

            foreach (LocationInfo location in locationsInfo)
            {
                if (location != null && location.name == name)
                {
                    return location;
                }
            }
            return null;
        }
    }
}
