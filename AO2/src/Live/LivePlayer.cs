/*
 * LivePlayer holds one player's state in a live game: position and stick input, shooting,
 * reloading, upgrades, score, and knock-down and revive flags.
 */
using Microsoft.Xna.Framework;

namespace AO2.Live
{
    class LivePlayer
    {
        public bool hasLoaded = false;
        public bool hasStarted = false;
        public float PositionX = 0f;
        public float ThumbstickLeftX = 0f;
        public bool hasUpgraded = false;
        public bool isReloading = false;
        public int Score = 0;
        public float ShootPositionX = 0f;
        public bool shoot = false;
        public bool isKnockedDown = false;
        public bool isPlayerRevived = false;
    }
}
