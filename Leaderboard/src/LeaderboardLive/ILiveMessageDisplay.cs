using Microsoft.Xna.Framework;

namespace LeaderboardLive
{
    /// <summary>
    /// Shows short notices (new personal bests, gamers joining and leaving) over the game.
    /// </summary>
    public interface ILiveMessageDisplay
    {
        void ShowMessage(string message, params object[] parameters);
        void ShowMessage(string message, Color color, params object[] parameters);
    }
}
