using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AO2.Avatars
{
    /// <summary>
    /// Loads a gamer's avatar description asynchronously and falls back to a random avatar when
    /// none is valid.
    /// </summary>
    class FriendsAvatars
    {
        internal AvatarDescription friendsAvatars;

        public void GetGamersAvatar(Gamer gamer)
        {
            // The callback runs later, so friendsAvatars stays null until it completes.
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }

        private void LoadAvatarDescription(IAsyncResult result)
        {
            AvatarDescription avatarDescription = AvatarDescription.EndGetFromGamer(result);

            if (friendsAvatars != avatarDescription)
            {
                friendsAvatars = avatarDescription;

                // If this description is not valid (e.g. no avatar assigned to this
                // player), just make up a random one instead.
                if (!friendsAvatars.IsValid)
                    friendsAvatars = AvatarDescription.CreateRandom();
            }
        }
    }
}
