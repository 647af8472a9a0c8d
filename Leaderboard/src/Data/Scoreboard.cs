/*
 * Keeps score lists for a session, for the controlling player's friends and for the whole
 * leaderboard, plus that player's personal best. AddSessionScore and AddScore route each score
 * through AddUpdateSortScore, which keeps one entry per gamertag, sorted by descending score and
 * capped at MaxRec. Fields marked XmlIgnore are left out of XML serialization.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using LGSE.Helpers;
using LGSE;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Leaderboard.Data
{
    public class Scoreboard
    {
        /// <summary>
        /// Largest number of entries a list keeps; entries past this index are dropped after each
        /// sort.
        /// </summary>
        const int MaxRec = 100;

        public delegate void FiredEvent(object sender);
        public event FiredEvent NewPersonalBest;

        [XmlIgnore]
        public FriendCollection Friends;
        public List<ScoreInfo> LeaderboardScores = new List<ScoreInfo>();
        public List<ScoreInfo> FriendsScores = new List<ScoreInfo>();
        [XmlIgnore]
        public List<ScoreInfo> SessionBest = new List<ScoreInfo>();
        public ScoreInfo PersonalBest = new ScoreInfo();

        public Scoreboard()
        {
            // The empty handler means the event is not null when CheckForPersonalBest raises it
            // without a null check.
            NewPersonalBest += new FiredEvent(Scoreboard_NewPersonalBest);
        }

        void Scoreboard_NewPersonalBest(object sender)
        {
        }
        public void AddSessionScore(string gamertag, int score, int wave)
        {
            AddUpdateSortScore(ref SessionBest, gamertag, score, wave);
            CheckForPersonalBest(ref gamertag, ref score, ref wave);
        }
        public void CheckForPersonalBest(ref string gamertag, ref int score, ref int wave)
        {
            // Only the controlling player's own scores count, and the comparison is <=, so
            // equalling the current best also overwrites it and raises NewPersonalBest.
            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag == gamertag && PersonalBest.Score <= score)
            {
                PersonalBest.GamerTag = gamertag;
                PersonalBest.Score = score;
                PersonalBest.Wave = wave;
                NewPersonalBest(this);
            }
        }
        public void AddScore(string gamertag, int score, int wave)
        {
            // Friends, and the player too according to CheckIfFriend, go into both lists; every
            // other gamertag goes only into the overall leaderboard.
            if(CheckIfFriend(gamertag))
                AddUpdateSortScore(ref FriendsScores, gamertag, score, wave);
            AddUpdateSortScore(ref LeaderboardScores, gamertag, score, wave);
        }
        /// <summary>
        /// The list is passed by ref because sorting builds a new list that has to replace the
        /// caller's field.
        /// </summary>
        private void AddUpdateSortScore(ref List<ScoreInfo> scoreboard, string gamertag, int score, int wave)
        {
            // SingleOrDefault throws if two entries share this gamertag, so each list must hold at
            // most one entry per tag.
            var info = scoreboard.Where(r => r.GamerTag == gamertag).SingleOrDefault();

            bool sort = false;
            if (info != null)
            {
                // Only a higher score replaces an entry, together with the wave it was reached at.
                if (info.Score < score) {
                    info.Score = score;
                    info.Wave = wave;
                    sort = true;
                }
            }
            else
            {
                scoreboard.Add(new ScoreInfo(gamertag, score, wave));
                sort = true;
            }
            if (sort) {
                // Sorting happens only after a change. For example, adding to a full list of 100
                // gives 101 entries, and RemoveRange then drops the single lowest one at index
                // 100.
                scoreboard = scoreboard.OrderByDescending(x => x.Score).ToList();
                if (scoreboard.Count > MaxRec)
                            scoreboard.RemoveRange(MaxRec, scoreboard.Count - MaxRec);
            }
        }
        private bool CheckIfFriend(string gamertag)
        {
            // The player's own gamertag counts as a friend, so their scores always reach
            // FriendsScores.
            if (gamertag == Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                return true;
            try
            {
                // The friend list is checked only for a player signed in to Live who is not a
                // guest; any exception is logged and the gamertag is treated as not a friend.
                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                    if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                        if (Friends != null && Friends.Count > 0)
                            foreach (FriendGamer friend in Friends)
                                if(friend.Gamertag == gamertag)
                                    return true;
            }
            catch (Exception exc)
            {
                Info.Write("CheckIfFriend - Error: " + exc);
            }

            return false;
        }
    }
}
