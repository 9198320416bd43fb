namespace Common.Managers
{
    /// <summary>
    /// Holds the leaderboard service (Google Play Games on the phone).
    /// </summary>
    public class SocialPlatformManager : Manager
    {
        public PlayGames.LeaderboardService social = new PlayGames.LeaderboardService();
    }
}
