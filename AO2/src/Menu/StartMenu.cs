/*
 * Shows the title screen and handles the Start press that signs a player in and prepares the
 * session. Update slides the press-start image in over one second. On a Start press from any
 * controller, it records that controller and calls SignIn. SignIn opens the sign-in guide when no
 * profile is signed in on that controller. Otherwise it places the camera, sets rich presence,
 * loads friends' avatars, seeds the scoreboard and asks for a storage device. Reset clears the
 * controlling player and the friend list so the screen can be entered again.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using EasyStorage;
using LGSE.Forms;
using LGSE.SoundEngine;
using LGSE.Globals;
using LGSE.Helpers;

using LeaderboardLive;
using Microsoft.Xna.Framework.Net;
using AO2.Avatars;

namespace AO2.Menu
{
    /// <summary>
    /// Pairs a friend with a random Guid so the friend list can be shuffled by sorting on it.
    /// </summary>
    class FriendOrder
    {
        public FriendGamer friend;
        public Guid guid;
    }
    class StartMenu
    {
        //Variables
        FadeTimer moveUp = new FadeTimer();
        Texture2D logo;
        Texture2D pressStart;
        SpriteFont font;
        /// <summary>
        /// Set by the first GetFriendsAvatars call. Reset leaves it set, so avatars load only once
        /// per StartMenu instance.
        /// </summary>
        bool onceTimeLoadOnly = false;

        #region Initialization
        /// <summary>
        /// To load the content to the start menu.
        /// </summary>
        public void LoadContent(Game game)
        {
            logo = game.Content.Load<Texture2D>("Menu/Loading");
            pressStart = game.Content.Load<Texture2D>("Menu/PressStart");
            font = game.Content.Load<SpriteFont>(@"Fonts/MenuFont");
        }
        #endregion

        #region Reset
        /// <summary>
        /// Resets the start menu.
        /// </summary>
        public void Reset()
        {
            GameHelper.ControllingPlayer = null;
            Main.LeaderboardLive.Scoreboard.Friends = null;
            // Returning the timer to 0 replays the press-start slide-in.
            moveUp.TransitionPosition = 0;
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the start menu.
        /// </summary>
        public void Update(GameTime gameTime, SharedSaveDevice sharedSaveDevice, bool isLoading)
        {
            // While loading, neither the animation nor input is processed.
            if (isLoading == true)
                return;

            //Update the fade
            moveUp.UpdateTransition(gameTime, TimeSpan.FromSeconds(1), 1);

            //Check for input
            PlayerIndex playerIndex;
            // Passing null accepts Start from any controller, and the pressing controller's index
            // becomes the controlling player.
            if (InputState.IsNewButtonPress(Buttons.Start, null, out playerIndex))
            {
                GameHelper.ControllingPlayer = playerIndex;
                SignIn(sharedSaveDevice);
            }
        }
        /// <summary>
        /// This is to sign in the player
        /// </summary>
        public void SignIn(SharedSaveDevice sharedSaveDevice)
        {
            // Check we have a valid gamer by reading the Gamertag property...
            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] == null)
            {
                // bad deal, no gamer. Attempt to get one again
                GameHelper.ControllingPlayer = null;
                // ControllingPlayer was cleared above, so the next Start press retries. The
                // one-pane sign-in guide opens only if the guide is not already showing.
                if (!Guide.IsVisible)
                    Guide.ShowSignIn(1, false);
            }
            else
            {
                //Lets start the game
                Main.Camera.Place(new Vector3(0.5367695f, -2.007785f, -3.656758f), new Vector3(0.003240099f, -0.04539102f, -0.9989641f), new Vector3(0, -1, 0));

                //Change rich presence
                Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Presence.PresenceMode = GamerPresenceMode.SurvivalMode;

                // Friends' avatars load before the scoreboard's friend list is set.
                GetFriendsAvatars();

                // Guests and profiles not signed in to Live get no friend list on the scoreboard.
                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive == true && Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest == false)
                {
                    Main.LeaderboardLive.Scoreboard.Friends = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends();
                }
                else
                {
                    Main.LeaderboardLive.Scoreboard.Friends = null;
                }
                // The player's own gamertag goes onto both the overall and the session board with
                // score 0.
                Main.LeaderboardLive.Scoreboard.AddScore(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, 0, 1);
                Main.LeaderboardLive.Scoreboard.AddSessionScore(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, 0, 1);
                // The overall board is then filled with 22 fixed names. Their scores fall from
                // 5000 to 100, and their third argument falls from 25 to 4.
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer01", 5000, 25);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer02", 4500, 24);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer03", 3000, 23);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer04", 2000, 22);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer05", 1800, 21);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer06", 1700, 20);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer07", 1600, 19);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer08", 1500, 18);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer09", 1400, 17);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer10", 1300, 16);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer11", 1200, 15);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer12", 1100, 14);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer13", 1000, 13);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer14", 900, 12);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer15", 800, 11);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer16", 700, 10);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer17", 600, 9);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer18", 500, 8);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer19", 400, 7);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer20", 300, 6);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer21", 200, 5);
                Main.LeaderboardLive.Scoreboard.AddScore("SampleGamer22", 100, 4);

                // Storage selection is requested last, after the session data above is in place.
                sharedSaveDevice.PromptForDevice();
            }
        }

        /// <summary>
        /// Draws the start menu.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isLoadingGame)
        {
            spriteBatch.Begin();

            //Draw the background
            spriteBatch.Draw(logo, new Vector2(0, 0), Color.White);

            if (isLoadingGame == false)
            {
                // The image is centred on x 640 and rises from y 720 to 545 while fading in, both
                // along a SmoothStep curve. At timer 0.5 it is halfway, at y 632.5.
                spriteBatch.Draw(pressStart,
                    new Vector2(640 - (pressStart.Width / 2), MathHelper.SmoothStep(720, 545, moveUp.TransitionPosition)),
                    Color.White * MathHelper.SmoothStep(0, 1, moveUp.TransitionPosition));
            }

            spriteBatch.End();
        }
        #endregion

        public void GetFriendsAvatars()
        {
            if (onceTimeLoadOnly == false)
            {
                onceTimeLoadOnly = true;

                // Any exception is discarded. Slots filled before it keep their values, and there
                // is no retry because the flag is already set.
                try
                {
                    //We need to shuffle the for loop
                    FriendCollection friends = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends();

                    // Each friend is paired with a new random Guid for the shuffle below.
                    var shuffle = new List<FriendOrder>();

                    //Get the guid
                    for (int i = 0; i < friends.Count; i++)
                    {
                        FriendOrder f = new FriendOrder();
                        f.friend = friends[i];
                        f.guid = Guid.NewGuid();
                        shuffle.Add(f);
                    }


                    // Sorting on fresh random Guids yields a shuffled copy; the original
                    // collection keeps its order.
                    shuffle = shuffle.OrderBy(x => x.guid).ToList<FriendOrder>();

                    // Every slot first gets a random avatar. The first friends.Count slots are
                    // then replaced with the shuffled friends' avatars, so extra slots keep random
                    // ones and friends beyond the array length are left out.
                    for (int i = 0; i < Main.FriendsAvatarDescriptions.Length; i++)
                    {
                        Main.FriendsAvatarDescriptions[i] = new FriendsAvatars();
                        Main.FriendsAvatarDescriptions[i].friendsAvatars = AvatarDescription.CreateRandom();
                        if (i < friends.Count)
                        {
                            Main.FriendsAvatarDescriptions[i].GetGamersAvatar(shuffle[i].friend);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
