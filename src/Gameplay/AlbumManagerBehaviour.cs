/*
 * Tracks which fish species are unlocked, caching each name's state in a dictionary backed by
 * PlayerPrefs keys equal to fishName. AddFish unlocks a species the first time it is seen, counts
 * it in SessionInfo and queues popups on the gameplay HUD when gameplay is current. It also queues
 * an all-unlocked popup when the current location's list becomes complete. The count and
 * AllUnlocked helpers read PlayerPrefs directly and skip AngryAnimalBehaviour entries.
 * UnlockAllFish runs AddFish over every location's list.
 */
using UnityEngine;
using System.Collections.Generic;
using GameUI.States;
using Gameplay.Animals;
using Locations;

namespace Gameplay
{
    public class AlbumManagerBehaviour : MonoBehaviourSingleton<AlbumManagerBehaviour>
    {
        /// <summary>
        /// Stored in PlayerPrefs as its int value: LOCKED is 0 and UNLOCKED is 1.
        /// </summary>
        public enum FishAlbumState
        {
            LOCKED,
            UNLOCKED,
        }

        private Dictionary<string, FishAlbumState> fishAlbum = new Dictionary<string, FishAlbumState>();

        private void Awake()
        {
        }

        public void AddFish(AnimalBehaviour fish)
        {
            // Angry animals are never recorded in the album.
            if (fish is AngryAnimalBehaviour)
                return;

            FishAlbumState fishState;
            if (!fishAlbum.TryGetValue(fish.fishName, out fishState))
            {
                if (PlayerPrefs.HasKey(fish.fishName))
                {
                    fishState = (FishAlbumState)PlayerPrefs.GetInt(fish.fishName);
                }
                else
                {
                    fishState = FishAlbumState.LOCKED;
                }

                // The cache is written as UNLOCKED right away, but the local fishState still holds
                // the loaded value, so a newly seen locked species still runs the unlock block
                // below.
                fishAlbum.Add(fish.fishName, FishAlbumState.UNLOCKED);
            }

            // A species that is already unlocked is skipped, so repeat catches neither count again
            // nor show a popup.
            if (fishState != FishAlbumState.UNLOCKED)
            {
                FishAlbumState newState = FishAlbumState.UNLOCKED;

                SessionInfo.speciesUnlocked++;

                if (StateMachine.get.CurrentStateIs<GameplayStateBehaviour>())
                {
                    StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().AddFishUnlockedPopup(fish);
                }

                // Persisted before the all-unlocked check below, so this fish counts toward it.
                PlayerPrefs.SetInt(fish.fishName, (int)newState);
                fishAlbum[fish.fishName] = newState;

                var listToUse = AnimalLoaderBehaviour.get.GetCurrentLocationFishList();
                if (AllUnlocked(listToUse) && StateMachine.get.CurrentStateIs<GameplayStateBehaviour>())
                {
                    StateMachine.get.GetCurrentStateAs<GameplayStateBehaviour>().AddUnlockedAllPopup();
                }
            }
        }

        public FishAlbumState GetFishState(AnimalBehaviour fish)
        {
            FishAlbumState fishState;
            if (!fishAlbum.TryGetValue(fish.fishName, out fishState))
            {
                if (PlayerPrefs.HasKey(fish.fishName))
                {
                    fishState = (FishAlbumState)PlayerPrefs.GetInt(fish.fishName);
                }
                else
                {
                    fishState = FishAlbumState.LOCKED;
                }

                // The loaded state is cached, so later calls skip PlayerPrefs for this name.
                fishAlbum.Add(fish.fishName, fishState);
            }

            return fishState;
        }

        public int CountAll(string locationName)
        {
            var fishList = AnimalLoaderBehaviour.get.GetFishList(locationName);
            return CountAll(fishList);
        }

        public int CountUnlocked(string locationName)
        {
            var fishList = AnimalLoaderBehaviour.get.GetFishList(locationName);
            return CountUnlocked(fishList);
        }

        public bool AllUnlocked(string locationName)
        {
            var fishList = AnimalLoaderBehaviour.get.GetFishList(locationName);
            return AllUnlocked(fishList);
        }

        private bool AllUnlocked(AnimalBehaviour[] fishList)
        {
            // A null list counts as not complete.
            if (fishList == null) return false;
            foreach (AnimalBehaviour fish in fishList)
            {
                if (fish is AngryAnimalBehaviour)
                    continue;

                // A missing key counts as locked.
                if(!PlayerPrefs.HasKey(fish.fishName) ||
                    PlayerPrefs.GetInt(fish.fishName) != (int)FishAlbumState.UNLOCKED)
                {
                    return false;
                }
            }

            return true;
        }

        private int CountUnlocked(AnimalBehaviour[] fishList)
        {
            // A null list gives 0, just like an empty one.
            if (fishList == null) return 0;

            int count = 0;
            foreach (AnimalBehaviour fish in fishList)
            {
                if (fish is AngryAnimalBehaviour)
                    continue;

                if (PlayerPrefs.HasKey(fish.fishName) &&
                    PlayerPrefs.GetInt(fish.fishName) == (int)FishAlbumState.UNLOCKED)
                {
                    count += 1;
                }
            }

            return count;
        }

        private int CountAll(AnimalBehaviour[] fishList)
        {
            if (fishList == null) return 0;

            int count = 0;
            foreach (AnimalBehaviour fish in fishList)
            {
                if (fish is AngryAnimalBehaviour)
                    continue;

                count++;
            }

            return count;
        }

        public void UnlockAllFish()
        {
            foreach (LocationLoaderBehaviour.LocationInfo locationInfo in LocationLoaderBehaviour.get.locationsInfo)
            {
                AnimalBehaviour[] fishList = AnimalLoaderBehaviour.get.GetFishList(locationInfo.name);

                // Each fish goes through AddFish, so newly unlocked species still increment
                // speciesUnlocked and queue popups if gameplay is current.
                foreach (var fish in fishList)
                {
                    AddFish(fish);
                }
            }
        }
    }
}
