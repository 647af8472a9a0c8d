/*
 * Holds a player's level, which starts at 1, and high score.
 */
namespace Leaderboard.LIVE
{
    internal class LivePlayer
    {
        public short Level = 1;
        public int HiScore;

        public LivePlayer() { }
    }
}
