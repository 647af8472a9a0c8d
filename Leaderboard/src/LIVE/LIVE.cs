/*
 * Finds, joins or hosts a networked session and swaps leaderboard and live scores with its other
 * gamers. Each asynchronous create, find or join is wrapped in a ThreadSession held in threads and
 * polled by Update; its completion handler removes it, finishes the call and raises one of this
 * class's events. Because the constructor subscribes the class to its own events, a finished
 * search joins a found session or hosts one, a failed join tries the next session, and a
 * successful join asks the host for its leaderboard. Update also pumps the session and decodes
 * incoming packets, each led by a NetworkState byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using LGSE;
using LGSE.Live;
using LGSE.Helpers;

namespace Leaderboard.LIVE
{
    public class LIVE
    {
        #region Delegates
        public delegate void FiredSessionCreatedEvent(object sender, bool Success, string message);
        public delegate void FiredJoiningSessionEvent(object sender, bool Success);
        public delegate void FiredLeaveSessionEvent(object sender, GamerLeftEventArgs e);
        public delegate void FiredPlayerJoinedSessionEvent(object sender, GamerJoinedEventArgs e);
        public delegate void FiredFindSessionEvent(object sender, bool Success);
        public delegate void FiredReceivedScoreEvent(object sender, Data.ScoreInfo scoreInfo);
        public delegate void FiredReceivedSessionScoreEvent(object sender, Data.ScoreInfo scoreInfo);
        public delegate void FiredGameStartedEvent(object sender);
        #endregion
        #region Events
        public event FiredSessionCreatedEvent CreateSessionEvent;
        public event FiredJoiningSessionEvent JoinSessionEvent;
        public event FiredLeaveSessionEvent PlayerLeftSessionEvent;
        public event FiredPlayerJoinedSessionEvent PlayerJoinedSessionEvent;
        public event FiredFindSessionEvent SearchCompletedSessionEvent;
        /// <summary>
        /// Raised for a leaderboard entry received from another gamer; the gamertag comes from the
        /// packet, not from the sender.
        /// </summary>
        public event FiredReceivedScoreEvent ReceivedScoreInfo;
        /// <summary>
        /// Raised for a live score; the gamertag is the sending gamer's own.
        /// </summary>
        public event FiredReceivedSessionScoreEvent ReceivedSessionScoreInfo;
        public event FiredGameStartedEvent GameStartedEvent;
        #endregion

        #region Fields
        /// <summary>
        /// Session size used by CreateSession(); the three-argument overload overwrites it, along
        /// with privateGamerSlots, before creating.
        /// </summary>
        private int maxGamers = 4;
        private int privateGamerSlots;
        /// <summary>
        /// Passed to BeginCreate as the local-gamer limit, and it caps the list ChooseGamers
        /// builds, so at 1 only the controlling gamer searches.
        /// </summary>
        private int maxLocalPlayers = 1;
        /// <summary>
        /// Pending asynchronous operations; Update polls each one, and each completion handler
        /// removes its own entry.
        /// </summary>
        private List<ThreadSession> threads = new List<ThreadSession>();
        private NetworkState networkState;
        private NetworkSessionType networkSessionType;
        /// <summary>
        /// Shared by every send method, each of which writes the NetworkState byte and payload and
        /// then sends, so one packet must be finished and sent before another is started.
        /// </summary>
        private PacketWriter packetWriter = new PacketWriter();
        private PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Index into AvailableSessions of the session being joined; FindLeaderboardSession sets it
        /// to 0 and each failed join advances it.
        /// </summary>
        private int attemptId;
        /// <summary>
        /// True from the start of any create, find or join until its completion handler runs,
        /// whether the operation succeeded or failed.
        /// </summary>
        public bool isCreatingSession;
        public Data.Scoreboard Scoreboard = new Data.Scoreboard();
        /// <summary>
        /// When set, the search and failed-join handlers stop chaining into further join or create
        /// attempts.
        /// </summary>
        public bool StopTrying = false;
        #endregion

        #region Networking Fields
        public AvailableNetworkSessionCollection AvailableSessions;
        public Microsoft.Xna.Framework.Net.NetworkSession NetworkSession;
        #endregion

        #region Constructor
        /// <summary>
        /// Subscribing to its own events here means those five are never null when raised.
        /// PlayerLeftSessionEvent, PlayerJoinedSessionEvent and GameStartedEvent are raised without
        /// a null check, so they need an outside subscriber before gamers join or leave or a game
        /// starts.
        /// </summary>
        public LIVE(NetworkSessionType sessionType)
        {
            networkSessionType = sessionType;
            
            CreateSessionEvent += new FiredSessionCreatedEvent(LIVE_CreateSessionEvent);
            JoinSessionEvent += new FiredJoiningSessionEvent(LIVE_JoinSessionEvent);
            ReceivedScoreInfo += new FiredReceivedScoreEvent(LIVE_ReceivedScoreInfo);
            SearchCompletedSessionEvent += new FiredFindSessionEvent(LIVE_SearchCompletedSessionEvent);
            ReceivedSessionScoreInfo += new FiredReceivedSessionScoreEvent(LIVE_ReceivedSessionScoreInfo);
        }

        /// <summary>
        /// A live score counts twice: it updates the overall scoreboard and the scores kept for
        /// this session.
        /// </summary>
        void LIVE_ReceivedSessionScoreInfo(object sender, Data.ScoreInfo scoreInfo)
        {
            Scoreboard.AddScore(scoreInfo.GamerTag,scoreInfo.Score,scoreInfo.Wave);
            Scoreboard.AddSessionScore(scoreInfo.GamerTag, scoreInfo.Score, scoreInfo.Wave);
        }

        /// <summary>
        /// Decides the next step after a search: a success with sessions joins the one at
        /// attemptId, which FindLeaderboardSession left at 0; no sessions or a failed search makes
        /// this gamer host a new session instead.
        /// </summary>
        void LIVE_SearchCompletedSessionEvent(object sender, bool Success)
        {
            if(StopTrying)
                return;

            if (Success)
            {
                if (AvailableSessions.Count > 0)
                {
                    JoinSession(AvailableSessions[attemptId]);
                }
                else
                {
                    CreateSession();
                }
            }
            else
            {
                CreateSession();
            }
        }

        void LIVE_ReceivedScoreInfo(object sender, Data.ScoreInfo scoreInfo)
        {
            Scoreboard.AddScore(scoreInfo.GamerTag,scoreInfo.Score,scoreInfo.Wave);
        }


        /// <summary>
        /// A success asks the host for its leaderboard on behalf of the controlling gamer. A
        /// failure tries the next found session: with three found, a failed join at 0 moves to 1,
        /// and a failed join at 2 makes attemptId 3, which is not below the count of 3, so
        /// attemptId resets to 0 and a session is created.
        /// </summary>
        void LIVE_JoinSessionEvent(object sender, bool Success)
        {
            if (Success)
            {
                RequestLeaderboardFromHost(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value]);
            }
            else
            {
                if (StopTrying)
                    return;
                attemptId++;
                if(AvailableSessions != null)
                {
                    if (AvailableSessions.Count <= attemptId)
                    {
                        attemptId = 0;
                        CreateSession();
                        return;
                    }
                }
                else
                {
                    // With no stored results to walk, hosting is the only next step.
                    attemptId = 0;
                    CreateSession();
                    return;
                }
                JoinSession(AvailableSessions[attemptId]);
            }
        }

        void LIVE_CreateSessionEvent(object sender, bool Success, string message)
        {
        }
        #endregion
        #region Update
        /// <summary>
        /// Call every frame. The session is pumped only while someone is signed in; an ended
        /// session or an exception from its Update disposes it, which is why the session is checked
        /// for null again before packets are read.
        /// </summary>
        public void Update(Game game,GameTime gameTime)
        {
            if (Gamer.SignedInGamers.Count > 0)
            {
                if(NetworkSession != null)
                {
                    try
                    {
                        NetworkSession.Update();

                        if (NetworkSession.SessionState == NetworkSessionState.Ended)
                        {
                            LeaveSession();
                        }
                    }
                    catch (Exception exception)
                    {
                        LeaveSession();
                    }

                    if (NetworkSession != null)
                    {
                        foreach (LocalNetworkGamer gamer in NetworkSession.LocalGamers)
                            ReadIncomingPackets(gamer);
                    }
                }
            }

            if (threads.Count > 0)
            {
                // The index loop re-reads Count on each pass, so if a completion handler inside
                // ThreadSession.Update removes its entry or adds a new one, the loop keeps going
                // without the error foreach would raise; an entry shifted down by a removal waits
                // until the next frame.
                for (int i = 0; i < threads.Count; i++)
                {
                    threads[i].Update(game);
                }
            }
        }
        #endregion

        #region Find Session
        /// <summary>
        /// Starts matchmaking: resets the join index and starts a search, whose handlers then join
        /// a found session or host one.
        /// </summary>
        public void FindLeaderboardSession()
        {
            attemptId = 0;

            SearchForSession();
        }

        /// <summary>
        /// Stores the session size for this and any later CreateSession() call, then creates.
        /// </summary>
        public void CreateSession(int MaxGamers, int PrivateSlots, int GroupSize)
        {
            maxGamers = MaxGamers;
            privateGamerSlots = PrivateSlots;

            CreateSession();
        }
        #endregion

        #region CreateSession
        /// <summary>
        /// Leaves any current session first, which also disposes stored search results.
        /// </summary>
        public void CreateSession()
        {
            isCreatingSession = true;
            Info.Write("** Begin Creating Session **", Color.Black);
            Info.Write("** Session Setup : MaxGamers: " + maxGamers + ", PrivateSlots: " + privateGamerSlots + " **",Color.Black);

            if (NetworkSession != null)
                LeaveSession();

            NetworkSessionProperties NetworkProperties = new NetworkSessionProperties();
            // Property slot 0 gets the same value SearchForSession searches with, so searches find
            // sessions created here.
            NetworkProperties[0] = 5;
            // No callback is given; completion is noticed by the ThreadSession that Update polls.
            IAsyncResult asyncresult = NetworkSession.BeginCreate(networkSessionType, maxLocalPlayers, maxGamers, privateGamerSlots, NetworkProperties, null, null);
            ThreadSession thread = new ThreadSession(asyncresult);
            thread.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(CreateSessionOperationCompleted);
            threads.Add(thread);
        }

        /// <summary>
        /// Enables host migration so the session can carry on if its host leaves. A failure is
        /// reported through CreateSessionEvent, whose own handler does nothing, so no retry
        /// follows.
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            isCreatingSession = false;
            threads.Remove((ThreadSession)sender);

            try
            {
                NetworkSession = NetworkSession.EndCreate(e.AsyncResult);
                NetworkSession.AllowHostMigration = true;
                Info.Write("---> Created " + networkSessionType.ToString() + " Session Succesfully",Color.Green);
                AddSessionEvents();
                CreateSessionEvent(this, true, null);
            }
            catch (Exception exception)
            {
                Info.Write("Error Creating Session: " + exception.Message);
                CreateSessionEvent(this, false, exception.Message);
            }
        }
        #endregion
        #region Search Sessions
        /// <summary>
        /// Disposes old results and any current session before starting, so the previous collection
        /// is never read again. ChooseGamers throws GamerPrivilegeException when the controlling
        /// gamer is not signed in, before any search starts.
        /// </summary>
        public void SearchForSession()
        {
            isCreatingSession = true;
            Info.Write("** Searching for Sessions **",Color.Black);

            if (AvailableSessions != null)
            {
                AvailableSessions.Dispose();
                AvailableSessions = null;
            }

            if (NetworkSession != null)
                LeaveSession();

            IEnumerable<SignedInGamer> gamers = ChooseGamers(GameHelper.ControllingPlayer.Value);
            NetworkSessionProperties NetworkProperties = new NetworkSessionProperties();
            NetworkProperties[0] = 5;

            // Matches sessions of the same type whose property slot 0 equals the value
            // CreateSession sets.
            IAsyncResult asyncresult = NetworkSession.BeginFind(networkSessionType, gamers, NetworkProperties, null, null);

            ThreadSession thread = new ThreadSession(asyncresult);
            thread.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(SearchCompleted);
            threads.Add(thread);
        }

        /// <summary>
        /// A successful search may still return an empty collection; the search handler then hosts
        /// instead of joining.
        /// </summary>
        void SearchCompleted(object sender, OperationCompletedEventArgs e)
        {
            isCreatingSession = false;
            threads.Remove((ThreadSession)sender);

            try
            {
                AvailableSessions = NetworkSession.EndFind(e.AsyncResult);
                Info.Write("Finished searching, Found: " + AvailableSessions.Count + " sessions");
                SearchCompletedSessionEvent(this, true);
            }
            catch (Exception exception)
            {
                Info.Write("Error Searching for session: " + exception, Color.Red);
                SearchCompletedSessionEvent(this, false);
            }
        }
        #endregion
        #region Join Session
        /// <summary>
        /// Does not leave any current session itself; in the matchmaking chain SearchForSession has
        /// already left it.
        /// </summary>
        public void JoinSession(AvailableNetworkSession session)
        {
            isCreatingSession = true;
            Info.Write("** Joining Session : " + session.HostGamertag + " **",Color.Black);

            IAsyncResult asyncresult = NetworkSession.BeginJoin(session,null, null);
            ThreadSession thread = new ThreadSession(asyncresult);
            thread.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(JoinSession_OperationCompleted);
            threads.Add(thread);
        }

        /// <summary>
        /// On failure the retry handler runs, and may start the next join, before the error is
        /// logged.
        /// </summary>
        void JoinSession_OperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            isCreatingSession = false;
            threads.Remove((ThreadSession)sender);

            try
            {
                NetworkSession = NetworkSession.EndJoin(e.AsyncResult);
                // The found sessions are kept until a join succeeds, so a failed join can try the next.
                AvailableSessions.Dispose();
                AvailableSessions = null;
                Info.Write("---> Session " + NetworkSession.Host.Gamertag + " Joined", Color.Green);
                AddSessionEvents();
                JoinSessionEvent(this, true);
            }
            catch (Exception exception)
            {
                JoinSessionEvent(this, false);
                Info.Write("Error Joining Session: " + exception.Message, Color.Red);
            }
        }
        #endregion

        #region Add Sessions Event
        /// <summary>
        /// Runs once for each newly created or joined session so that its joins, leaves, end and
        /// host changes reach the handlers below.
        /// </summary>
        void AddSessionEvents()
        {
            NetworkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(NetworkSession_GamerJoined);
            NetworkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(NetworkSession_GamerLeft);
            NetworkSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(NetworkSession_SessionEnded);
            NetworkSession.HostChanged += new EventHandler<HostChangedEventArgs>(NetworkSession_HostChanged);
        }

        void NetworkSession_HostChanged(object sender, HostChangedEventArgs e)
        {
            Info.Write("Host changed to " + e.NewHost.Gamertag);
        }

        void NetworkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            Info.Write("Session Ended");
        }

        void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            Info.Write(e.Gamer.Gamertag + " has left the session");
            PlayerLeftSessionEvent(this, e);
        }

        /// <summary>
        /// The controlling gamer's own join is not reported outward, but every gamer, local or
        /// remote, gets a new AO2.Live.LivePlayer tag, which the packet and start-up code cast and
        /// rely on. Voice to every remote gamer is switched off again on each join, so newcomers
        /// are covered too.
        /// </summary>
        void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag != e.Gamer.Gamertag)
                PlayerJoinedSessionEvent(this, e);

            Info.Write(e.Gamer.Gamertag + " joined session");

            e.Gamer.Tag = new AO2.Live.LivePlayer();

            foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
            {
                foreach (NetworkGamer remote in NetworkSession.RemoteGamers)
                {
                    local.EnableSendVoice(remote, false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the gamer list for BeginFind with the controlling gamer first. With
        /// maxLocalPlayers at 1 the list already holds one gamer when the loop starts, so it breaks
        /// at once and only that gamer is returned. With a higher cap, a player match admits only
        /// gamers on Live with online privileges; a non-guest goes in front of a guest controlling
        /// gamer, and otherwise a gamer is added only when its Tag is the int 1.
        /// </summary>
        private IEnumerable<SignedInGamer> ChooseGamers(PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamerList = new List<SignedInGamer>();

            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            if (gamer == null)
            {
                throw new GamerPrivilegeException();
            }

            gamerList.Add(gamer);

            foreach (SignedInGamer newGamer in Gamer.SignedInGamers)
            {
                if (gamerList.Count >= maxLocalPlayers)
                    break;

                if (newGamer != gamer)
                {
                    if (networkSessionType != NetworkSessionType.PlayerMatch || ((newGamer.IsSignedInToLive && newGamer.Privileges.AllowOnlineSessions)))
                    {
                        if (gamer.IsGuest && !newGamer.IsGuest && gamerList[0] == gamer)
                        {
                            gamerList.Insert(0, newGamer);
                        }
                        else if (newGamer.Tag != null && (int)newGamer.Tag == 1)
                        {
                            gamerList.Add(newGamer);
                        }
                    }
                }
            }

            return gamerList;
        }

        /// <summary>
        /// Stored search results are disposed here only when a session existed; SearchForSession
        /// disposes them itself for the other case.
        /// </summary>
        public void LeaveSession()
        {
            if (NetworkSession != null)
            {
                Info.WriteError("Disposed Session");
                NetworkSession.Dispose();
                NetworkSession = null;
                if (AvailableSessions != null)
                {
                    Info.WriteError("Disposed AvailableSessions");
                    AvailableSessions.Dispose();
                    AvailableSessions = null;
                }
            }
        }

        #region Send / Recieve Data
        /// <summary>
        /// Drains every queued packet for this local gamer each frame. Packets from local gamers
        /// are skipped; otherwise the first byte picks the case, and payload fields are read in the
        /// order the send methods write them.
        /// </summary>
        void ReadIncomingPackets(LocalNetworkGamer localGamer)
        {
            while (localGamer.IsDataAvailable)
            {
                NetworkGamer sender;

                localGamer.ReceiveData(packetReader, out sender);

                // The sender is null when that gamer has left the session since sending.
                if (sender != null && !sender.IsLocal)
                {
                    // Kept in a field, so it holds the kind of the last packet read.
                    networkState = (NetworkState)packetReader.ReadByte();
                    AO2.Live.LivePlayer remotePlayer = sender.Tag as AO2.Live.LivePlayer;
                    AO2.Live.LivePlayer localPlayer = localGamer.Tag as AO2.Live.LivePlayer;
                    if (remotePlayer == null)
                    {
                        Info.Write("Error with " + localGamer.Gamertag);
                    }
                    Data.ScoreInfo scoreInfo = new Data.ScoreInfo();
                    switch (networkState)
                    {
                        case NetworkState.requestLeaderboard:
                            // Someone wants to see our leaderboard
                            Info.Write(sender.Gamertag + " has requested your Leaderboards.");
                            // Each leaderboard and friends score goes to the requester alone, one
                            // packet per score.
                            foreach (Data.ScoreInfo leaderboard in Scoreboard.LeaderboardScores)
                            {
                                SendLeaderboardScoresTo(localGamer, sender, leaderboard);
                            }
                            foreach (Data.ScoreInfo leaderboard in Scoreboard.FriendsScores)
                            {
                                SendLeaderboardScoresTo(localGamer, sender, leaderboard);
                            }
                            

                            // The requester is then asked to broadcast its own scores, so a single
                            // request ends with both sides' scores shared across the session.
                            packetWriter.Write((byte)NetworkState.requestUpdateAll);
                            localGamer.SendData(packetWriter, SendDataOptions.Reliable, sender);
                            break;
                        // Sending with no recipient goes to the whole session; the !sender.IsLocal
                        // check drops copies that reach local gamers.
                        case NetworkState.requestUpdateAll:
                            Info.Write(sender.Gamertag + " has requested you update everyone with your scores");
                            foreach (Data.ScoreInfo leaderboard in Scoreboard.LeaderboardScores)
                            {
                                SendLeaderboardScoresTo(localGamer, leaderboard);
                            }
                            foreach (Data.ScoreInfo leaderboard in Scoreboard.FriendsScores)
                            {
                                SendLeaderboardScoresTo(localGamer, leaderboard);
                            }
                            break;
                        // The gamertag is read from the payload, so one gamer can pass on other
                        // players' entries; the score is added through ReceivedScoreInfo.
                        case NetworkState.sendLeaderboard:
                            scoreInfo.GamerTag = packetReader.ReadString();
                            scoreInfo.Score = packetReader.ReadInt32();
                            scoreInfo.Wave = packetReader.ReadInt16();
                            ReceivedScoreInfo(this, scoreInfo);
                            break;
                        // A live score carries no gamertag, so the sender's is used, and the score
                        // is also stored on the sender's tag.
                        case NetworkState.sendScore:
                            scoreInfo.GamerTag = sender.Gamertag;
                            scoreInfo.Score = packetReader.ReadInt32();
                            scoreInfo.Wave = packetReader.ReadInt16();
                            remotePlayer.Score = scoreInfo.Score;
                            ReceivedSessionScoreInfo(this, scoreInfo);
                            break;
                        case NetworkState.gameLoaded:
                            remotePlayer.hasLoaded = true;
                            break;
                        case NetworkState.startGame:
                            // The hasStarted guard raises GameStartedEvent only once, even if
                            // StartTheGame already ran here or the message arrives twice.
                            if (!localPlayer.hasStarted)
                            {
                                localPlayer.hasStarted = true;
                                GameStartedEvent(this);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the local gamer matching the given signed-in gamer sends, and only to the host,
        /// whose reply starts the exchange handled in ReadIncomingPackets.
        /// </summary>
        public void RequestLeaderboardFromHost(SignedInGamer gamer)
        {
            Info.Write("Request Leaderboards from Host");
            foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
            {
                if (local.SignedInGamer == gamer)
                {
                    packetWriter.Write((byte)NetworkState.requestLeaderboard);
                    local.SendData(packetWriter, SendDataOptions.Reliable, NetworkSession.Host);
                }
            }
        }

        /// <summary>
        /// Packet layout: kind byte, gamertag string, Int32 score, Int16 wave; the sendLeaderboard
        /// case in ReadIncomingPackets reads them in this order.
        /// </summary>
        public void SendLeaderboardScoresTo(LocalNetworkGamer from, NetworkGamer toGamer, Data.ScoreInfo scoreInfo)
        {
            packetWriter.Write((byte)NetworkState.sendLeaderboard);
            packetWriter.Write(scoreInfo.GamerTag);
            packetWriter.Write(scoreInfo.Score);
            packetWriter.Write((short)scoreInfo.Wave);

            from.SendData(packetWriter, SendDataOptions.Reliable, toGamer);
        }

        /// <summary>
        /// Same packet as the overload above, but with no recipient it goes to every gamer in the
        /// session.
        /// </summary>
        public void SendLeaderboardScoresTo(LocalNetworkGamer from, Data.ScoreInfo scoreInfo)
        {
            packetWriter.Write((byte)NetworkState.sendLeaderboard);
            packetWriter.Write(scoreInfo.GamerTag);
            packetWriter.Write(scoreInfo.Score);
            packetWriter.Write((short)scoreInfo.Wave);

            from.SendData(packetWriter, SendDataOptions.Reliable);
        }

        /// <summary>
        /// Does nothing without a session. The payload omits the gamertag because receivers take it
        /// from the sender.
        /// </summary>
        public void SendMyNewScore(SignedInGamer gamer, int score, int wave)
        {
            if (NetworkSession != null)
            {
                foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
                {
                    if (local.SignedInGamer == gamer)
                    {
                        packetWriter.Write((byte)NetworkState.sendScore);
                        packetWriter.Write(score);
                        // The wave is narrowed to 16 bits, so a wave of 40000 would be sent as
                        // -25536.
                        packetWriter.Write((short)wave);
                        
                        local.SendData(packetWriter, SendDataOptions.Reliable);
                    }
                }
            }
        }

        /// <summary>
        /// The host starts both sides once the other gamer has loaded; called every frame, it
        /// sends only once.
        /// </summary>
        public void StartTheGame()
        {
            foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
            {
                AO2.Live.LivePlayer localPlayer = local.Tag as AO2.Live.LivePlayer;
                // Returning at a gamer already started also skips GameStartedEvent, so the local
                // event fires only on the first call; the other side raises its own event from the
                // startGame packet.
                if (localPlayer.hasStarted)
                    return;
                localPlayer.hasStarted = true;
                packetWriter.Write((byte)NetworkState.startGame);
                local.SendData(packetWriter, SendDataOptions.Reliable);
            }
            GameStartedEvent(this);
        }

        /// <summary>
        /// Tells the host that this side has loaded; called every frame, it sends only once.
        /// </summary>
        public void SendGameLoadedReady()
        {
            foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
            {
                AO2.Live.LivePlayer localPlayer = local.Tag as AO2.Live.LivePlayer;
                if (localPlayer.hasLoaded)
                    return;
                // Sets the flag on the local tag; the receiver sets hasLoaded on its own copy of
                // this gamer's tag when the gameLoaded packet arrives.
                localPlayer.hasLoaded = true;
                packetWriter.Write((byte)NetworkState.gameLoaded);
                local.SendData(packetWriter, SendDataOptions.Reliable);
            }
        }

        /// <summary>
        /// Sends one sendLeaderboard packet per score to the host, which adds each one through
        /// ReceivedScoreInfo; an empty list sends nothing.
        /// </summary>
        public void SendMyLeaderboardToHost(SignedInGamer gamer, List<Data.ScoreInfo> scores)
        {
            foreach (LocalNetworkGamer local in NetworkSession.LocalGamers)
            {
                if (local.SignedInGamer == gamer)
                {
                        foreach (Data.ScoreInfo leaderboard in scores)
                        {
                            
                            packetWriter.Write((byte)NetworkState.sendLeaderboard);
                            packetWriter.Write(leaderboard.GamerTag);
                            packetWriter.Write(leaderboard.Score);
                            packetWriter.Write((short)leaderboard.Wave);
                            
                            local.SendData(packetWriter, SendDataOptions.Reliable,NetworkSession.Host);
                        }
                }
            }
        }
        #endregion
    }
}
