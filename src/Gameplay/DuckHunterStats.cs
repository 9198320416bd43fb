/*
 * Wraps a Stats connection: Init creates it and starts its init routine, and each tracking method
 * runs the matching Stats enumerator as a coroutine on this component. stats is assigned only in
 * Init, so the tracking methods need Init to have run first.
 */
using UnityEngine;

namespace Gameplay
{
    public class DuckHunterStats : MonoBehaviourSingleton<DuckHunterStats>
    {
        Common.Connection.Stats stats;

        public override void Init()
        {
            base.Init();

            stats = new Common.Connection.Stats(DuckHunterConnectionInfo.GAME_NAME, DuckHunterConnectionInfo.GetHomeURL());
            StartCoroutine(stats.OnInit(this));
        }

        public void SeeOtherGamesClicked()
        {
            StartCoroutine(stats.TrackSeeOtherGamesClicked());
        }

        public void AdShown()
        {
            StartCoroutine(stats.TrackAdShown());
        }

        public void AdClicked()
        {
            StartCoroutine(stats.TrackAdClicked());
        }
    }
}
