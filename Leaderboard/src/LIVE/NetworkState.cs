/*
 * Packet kinds; their order fixes the byte each one is sent as.
 */
namespace Leaderboard.LIVE
{
    public enum NetworkState
    {
        requestLeaderboard,
        sendLeaderboard,
        sendScore,
        requestUpdateAll,
        gameLoaded,
        startGame
    }
}
