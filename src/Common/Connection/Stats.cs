/*
 * Builds one GET request per event, carrying the game, the event name and the player's session
 * number, and hands it back as a coroutine for the caller to run. A failed request is only logged
 * as a warning.
 */
using System.Collections;
using Common.Utils;
using UnityEngine;

namespace Common.Connection
{
    /// <summary>
    /// Coroutines that report one event each to the game server's stats endpoint.
    /// </summary>
    public class Stats
    {
        private string game;
        private string homeURL;

        public Stats(string game, string homeURL)
        {
            this.game = game;
            this.homeURL = homeURL;
        }

        public IEnumerator OnInit(MonoBehaviour owner)
        {
            return Track("init");
        }

        public IEnumerator TrackSeeOtherGamesClicked()
        {
            return Track("see.other.games");
        }

        public IEnumerator TrackAdShown()
        {
            return Track("ad.shown");
        }

        public IEnumerator TrackAdClicked()
        {
            return Track("ad.clicked");
        }

        /// <summary>
        /// Nothing is sent until the returned enumerator is run, for example by StartCoroutine,
        /// because an iterator's body starts on its first MoveNext.
        /// </summary>
        private IEnumerator Track(string eventName)
        {
            // The game is appended straight to homeURL, so homeURL needs its trailing slash:
            // "base/" and "g" give "base/g/stats?event=init&session=3".
            WWW www = new WWW(homeURL + game + "/stats?event=" + eventName + "&session=" + PlayerSession.GetSessionNo());
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Stats: sending " + eventName + " failed: " + www.error);
            }
        }
    }
}
