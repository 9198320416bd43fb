// Stand-in for the leaderboard service (Google Play Games on the phone): keeps the best score per
// board in memory and prints what the player would see.
using System;
using System.Collections.Generic;

namespace PlayGames
{
    public class LeaderboardService
    {
        private readonly SortedDictionary<string, int> best = new SortedDictionary<string, int>(StringComparer.Ordinal);

        public void ShowRankings()
        {
            if (best.Count == 0) { Console.WriteLine("leaderboards: none yet"); return; }
            foreach (KeyValuePair<string, int> board in best)
                Console.WriteLine($"leaderboard {board.Key}: best {board.Value}");
        }

        public void ShowRanking(string id)
        {
            Console.WriteLine($"leaderboard {id}: best {GetBest(id)}");
        }

        public void SaveScore(string id, int score)
        {
            if (!best.TryGetValue(id, out int old) || score > old) best[id] = score;
            Console.WriteLine($"leaderboard {id}: score {score} saved");
        }

        public int GetBest(string id)
        {
            return best.TryGetValue(id, out int score) ? score : 0;
        }
    }
}
