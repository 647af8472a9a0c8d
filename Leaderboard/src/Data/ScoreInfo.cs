/*
 * Holds one leaderboard entry: a gamertag, its score and the wave at which that score was reached.
 */
namespace Leaderboard.Data
{
    public class ScoreInfo
    {
        public string GamerTag;
        public int Score;
        public int Wave; 

        public ScoreInfo()
        {
        }

        public ScoreInfo(string gamertag, int score, int wave)
        {
            this.GamerTag = gamertag;
            this.Score = score;
            this.Wave = wave;
        }

    }
}
