using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// Counts app starts in PlayerPrefs; the count is taken once per start, on the first call.
    /// </summary>
    public static class PlayerSession
    {
        private const string SESSION_NO_KEY = "sessionNo";

        // 0 until this start has been counted.
        private static int sessionNo;

        public static int GetSessionNo()
        {
            if (sessionNo == 0)
            {
                sessionNo = PlayerPrefs.GetInt(SESSION_NO_KEY, 0) + 1;
                PlayerPrefs.SetInt(SESSION_NO_KEY, sessionNo);
            }
            return sessionNo;
        }
    }
}
