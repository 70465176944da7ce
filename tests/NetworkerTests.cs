/*
 * Checks two Networker rules, response caching and buffering while the server is down, by calling
 * network components directly rather than through Game. The constructor points QUIZ_SERVER at a
 * free local port before any server listens, so a test may begin with the server down and call
 * StartServer later. Watch hooks RequestSent and NetworkError into m_sent and m_errors, which the
 * assertions count. Until advances EngineLoop frames so that callbacks run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;
using Xunit;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;
using QuizServer;

namespace Quiz.Tests
{
    /// <summary>
    /// The Networker rules, through the real networks on a GameObject and the server stand-in
    /// in-process on a free port, QUIZ_SERVER pointing at it.
    /// </summary>
    public class NetworkerTests : IDisposable
    {
        /// <summary>
        /// The port is chosen once per instance and reused by StartServer, so the address set in
        /// the constructor stays correct.
        /// </summary>
        private readonly int m_port = Server.FreePort();
        private readonly Server m_server = new Server();
        private readonly List<string> m_sent = new List<string>();
        private readonly List<int> m_errors = new List<int>();
        /// <summary>
        /// Set by StartServer, so Dispose stops only a server that was started.
        /// </summary>
        private bool m_started;

        public NetworkerTests()
        {
            Environment.SetEnvironmentVariable("QUIZ_SERVER", "http://127.0.0.1:" + m_port);
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            if (GLAccountsNetwork.instance != null)
                GLAccountsNetwork.instance.Logout(null);
            if (m_started)
                m_server.Stop();
            Environment.SetEnvironmentVariable("QUIZ_SERVER", null);
            EngineLoop.Reset();
        }

        [Fact]
        public void CachedRequestIsAnsweredFromTheCacheUntilClearCacheOrItsLifetimeEnds()
        {
            StartServer();
            GLAccountsNetwork network = Watch(new GameObject("network").AddComponent<GLAccountsNetwork>());
            Player friend = SignUp(network, "cachefriend");
            Player me = SignUp(network, "cacheme");
            Player signedIn = null;
            // Both accounts exist before this sign-in; the callback's first argument is the
            // signed-in player.
            network.Authenticate("cacheme", "pw", string.Empty, string.Empty, string.Empty, (player, achievements) => signedIn = player);
            Until(() => signedIn != null);

            Assert.Empty(RefreshFriends(network, me));
            Player added = null;
            network.AddFriend(me.m_id, friend.m_id, player => added = player);
            Until(() => added != null);

            // Within the 30 s lifetime: the old list, and nothing sent.
            Assert.Empty(RefreshFriends(network, me));
            // The cached answer sent no second get_friends: still one request in total.
            Assert.Equal(1, Sent("get_friends"));

            network.ClearCache();
            Assert.Equal("cachefriend", Assert.Single(RefreshFriends(network, me)).m_login);
            Assert.Equal(2, Sent("get_friends"));

            // 31 s of frame time passes the lifetime, so the next refresh goes to the server,
            // making three requests.
            EngineLoop.Step(31f);
            RefreshFriends(network, me);
            Assert.Equal(3, Sent("get_friends"));
        }

        [Fact]
        public void BufferedRequestWaitsWhileTheServerIsDownAndIsSentByFlushBuffer()
        {
            // Watch requires a GLAccountsNetwork, so GLChallengesNetwork derives from it.
            GLChallengesNetwork network = Watch(new GameObject("network").AddComponent<GLChallengesNetwork>());
            List<Playlist> playlists = null;

            // A silent playlists fetch is buffered.
            network.GetPlaylists(true, list => playlists = list);
            // No server listens yet, so the request fails with HOST_UNREACHABLE and waits in
            // BufferQueue instead of reaching the callback.
            Until(() => m_errors.Count > 0);
            Assert.Equal(ErrorCode.HOST_UNREACHABLE, m_errors[0]);
            Assert.Equal("get_playlists", Assert.Single(network.BufferQueue).m_action);
            Assert.Null(playlists);

            StartServer();
            // FlushBuffer resends the queued request now that the server is up, empties the queue
            // and delivers the list to the original callback.
            network.FlushBuffer();
            Until(() => playlists != null);
            Assert.Empty(network.BufferQueue);
            Assert.Contains(playlists, p => p.m_code == "JZ1" && p.m_achievement.m_id == 10);
        }

        private void StartServer()
        {
            m_server.Start(m_port);
            m_started = true;
        }

        /// <summary>
        /// Generic, so the caller gets back its own concrete network type.
        /// </summary>
        private T Watch<T>(T network) where T : GLAccountsNetwork
        {
            network.RequestSent += request => m_sent.Add(request.m_action);
            network.NetworkError += (message, code) => m_errors.Add(code);
            return network;
        }

        private int Sent(string action)
        {
            return m_sent.FindAll(a => a == action).Count;
        }

        private Player SignUp(GLAccountsNetwork network, string login)
        {
            Player player = null;
            // Id 0 creates a new account; the callback receives the saved player.
            network.SaveAccount(0, login, login + "@example.org", "pw", string.Empty, true, p => player = p);
            Until(() => player != null);
            return player;
        }

        private List<Player> RefreshFriends(GLAccountsNetwork network, Player me)
        {
            List<Player> friends = null;
            network.RefreshFriends(me.m_id, list => friends = list);
            Until(() => friends != null);
            return friends;
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after ten seconds.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            // The deadline is wall-clock time; each pass steps 0.05 s of frame time and sleeps 5
            // ms so the server's response can arrive.
            DateTime deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "Timed out.");
                EngineLoop.Step(0.05f);
                Thread.Sleep(5);
            }
        }
    }
}
