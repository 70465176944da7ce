/*
 * Drives the game from start to finish through text commands and awaits the events it raises,
 * against a server that each test starts and stops. Every test uses a fresh data path. The SignUp,
 * EnterMyTurn and NewChallenge helpers chain the Run and WaitFor pairs that a flow needs. An
 * account must be signed in before NewChallenge, and each EnterMyTurn call changes which account
 * is signed in. Written redirects console output so the tests can check what sharing, metrics and
 * native calls printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using Xunit;

using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.States;
using QuizServer;

namespace Quiz.Tests
{
    /// <summary>
    /// Leaderboards, achievements, sharing, metrics and what survives a restart, typed as into the
    /// example against the server stand-in. Two accounts take turns in one launch (Logout, Login),
    /// answering at once.
    /// </summary>
    public class ProgressJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each [Fact], so every test gets its own
        /// server, and Dispose stops it.
        /// </summary>
        private readonly Server m_server = Game.StartServer();

        public void Dispose()
        {
            m_server.Stop();
            // The environment variable is process-wide and outlives this instance, so it is
            // cleared once the server has stopped.
            Environment.SetEnvironmentVariable("QUIZ_SERVER", null);
        }

        /// <summary>
        /// Bob signs up first and then alice, who stays signed in. She creates a challenge, plays
        /// one round with PlayRound(5) and saves it, and her round score as player 1 is kept for
        /// the AT_SCORE check.
        /// </summary>
        [Fact]
        public void GetLeaderboardGivesRowsSortedByScoreAndMyRankWithMyLogin()
        {
            Game game = SignUp(Game.NewDataPath(), "bob", "alice");
            NewChallenge(game);
            int score = game.PlayRound(5).GetRoundScoreOf(1);
            game.RunUntilAnswered("LeaveChallenge", "save_challenge");

            // Every Leaderboard name is queried, plus the playlist code BI1. Each must list both
            // accounts in descending score order, and the second event value, the caller's own
            // rank, must name alice.
            foreach (string board in Enum.GetNames(typeof(Leaderboard)).Append("BI1"))
            {
                game.Run("GetLeaderboard " + board);
                object[] ranks = game.WaitFor("RanksReceived");
                List<Rank> top = (List<Rank>)ranks[0];
                Assert.Equal(2, top.Count);
                Assert.Equal(top.OrderByDescending(r => r.m_score), top);
                Assert.Equal("alice", ((Rank)ranks[1]).m_login);
                // Alice is asserted ahead of bob only on these boards. On the others, only the
                // descending order is checked.
                if (board == "AT_SCORE" || board == "PE_SCORE" || board == "BI1")
                    Assert.Equal(new[] { "alice", "bob" }, top.Select(r => r.m_login));
                // On AT_SCORE, the top row's score must equal the score of the one round played.
                if (board == "AT_SCORE")
                    Assert.Equal(score, top[0].m_score);
            }
        }

        /// <summary>
        /// The catalogue of 11 entries must start locked with zero progress. Bob then wins a whole
        /// challenge, and ending it must unlock ids 1 and 10 exactly once, unlock playlist JZ1 and
        /// set the 3-victories avatar achievement to a third.
        /// </summary>
        [Fact]
        public void AchievementsShowProgressAndUnlockOnceWithAFinishedChallenge()
        {
            Game game = SignUp(Game.NewDataPath(), "bob", "alice");
            List<Achievement> catalogue = (List<Achievement>)game.Last("AchievementsListChanged")[0];
            Assert.Equal(11, catalogue.Count);
            Assert.All(catalogue, a => Assert.True(!a.m_unlocked && a.m_progress == 0f));
            Achievement avatar = catalogue.Single(a => a.m_id == 2);
            Assert.Equal("3 victories ", avatar.m_how);
            Assert.Equal("Avatar: " + Avatar.GetAvatarByLevel(1).m_name, avatar.m_what);
            Achievement playlist = catalogue.Single(a => a.m_id == 10);
            Assert.Equal("1 challenge played ", playlist.m_how);
            Assert.Equal("Playlist: " + Jz1(game).m_name, playlist.m_what);

            // Alice loses every round to bob, who ends the challenge.
            NewChallenge(game);
            game.PlayRound(0);
            game.RunUntilAnswered("LeaveChallenge", "save_challenge");
            // Turns 1, 3 and 5 belong to alice and turns 2, 4 and 6 to bob, three each. Bob plays
            // PlayRound(5) every time and alice PlayRound(0).
            for (int turn = 2; turn <= 6; turn++)
            {
                EnterMyTurn(game, turn % 2 == 0 ? "bob" : "alice");
                game.PlayRound(turn % 2 == 0 ? 5 : 0);
                // The sixth turn completes the challenge, so it is not left until ChallengeEnded
                // and JZ1's locked state have been checked below.
                if (turn < 6)
                    game.RunUntilAnswered("LeaveChallenge", "finish_round");
            }
            Assert.True(game.Raised("ChallengeEnded"));
            Assert.True(Jz1(game).m_locked);
            // The event count is taken before leaving, so the Single check below sees only events
            // raised from this point on.
            int before = game.m_events.Count;
            // Leaving the finished challenge sends finish_round, and the reply unlocks
            // achievements for bob, the account now signed in.
            game.RunUntilAnswered("LeaveChallenge", "finish_round");
            List<Achievement> unlocked = (List<Achievement>)game.WaitFor("AchievementsUnlocked")[0];
            Assert.Equal(new[] { 1, 10 }, unlocked.Select(a => a.m_id).OrderBy(id => id));
            Assert.False(Jz1(game).m_locked);
            // A refresh and ten more steps give the game the chance to raise AchievementsUnlocked
            // a second time; the Single assertion shows it did not.
            game.Run("RefreshChallenges");
            game.WaitFor("ChallengesListChanged");
            game.Step(10);
            Assert.Single(game.m_events.Skip(before), e => e.Key == "AchievementsUnlocked");
            Player bob = (Player)game.Last("ProfileChanged")[0];
            Assert.Equal("avatar-0", bob.m_avatar.m_sprite);
            catalogue = (List<Achievement>)game.Last("AchievementsListChanged")[0];
            // One victory out of three gives a progress of 1/3, about 0.333, compared to three
            // decimals.
            Assert.Equal(1f / 3f, catalogue.Single(a => a.m_id == 2).m_progress, 3);
        }

        [Fact]
        public void FBShareAndTwitterShareSendTheLocalizedDrawVictoryOrDefeatText()
        {
            // The Facebook credentials are read from the environment, so they are set before the
            // game starts and cleared again in finally.
            Environment.SetEnvironmentVariable("FB_USER_ID", "fb-alice");
            Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", "fb-token");
            Game game = SignUp(Game.NewDataPath(), "bob", "alice");
            try
            {
                // Sharing can only be observed as printed text (linkName, OpenURL), so console
                // output is captured throughout.
                using (Written written = new Written())
                {
                    // Facebook is signed in first, once.
                    NewChallenge(game);
                    // No round has been played yet, so both players are at 0 and the draw text is
                    // sent.
                    game.Run("FBShare");
                    Assert.Contains(game.m_events, e => e.Key == "OperationStarted" && (string)e.Value[0] == "fb_login");
                    Assert.Contains("linkName=\"A draw on the music quiz!\" linkDescription=\"bob and I both scored 0 on the playlist ", written.ToString());

                    // After the round alice leads by her score to 0, so both shares send the
                    // victory text. The tweet text is URL-encoded, with + in place of each space.
                    int score = game.PlayRound(5).GetRoundScoreOf(1);
                    game.Run("FBShare");
                    game.Run("TwitterShare");
                    Assert.Contains("linkName=\"I won on the music quiz!\" linkDescription=\"I beat bob " + score + " to 0 on the playlist ", written.ToString());
                    Assert.Contains("OpenURL http://twitter.com/intent/tweet?text=I+beat+bob+" + score + "+to+0+on+", written.ToString());
                    // Still only one fb_login operation: the second FBShare does not sign in
                    // again.
                    Assert.Single(game.m_events, e => e.Key == "OperationStarted" && (string)e.Value[0] == "fb_login");
                    game.RunUntilAnswered("LeaveChallenge", "save_challenge");

                    // Bob plays his round scoring 0 and shares from his side, so the text is the
                    // defeat one, naming alice as the winner.
                    EnterMyTurn(game, "bob");
                    game.PlayRound(0);
                    game.Run("FBShare");
                    game.Run("TwitterShare");
                    Assert.Contains("linkName=\"I lost on the music quiz...\" linkDescription=\"alice beat me " + score + " to 0 on the playlist ", written.ToString());
                    Assert.Contains("OpenURL http://twitter.com/intent/tweet?text=alice+beat+me+" + score + "+to+0+on+", written.ToString());
                }
            }
            finally
            {
                game.Run("Logout");
                Environment.SetEnvironmentVariable("FB_USER_ID", null);
                Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", null);
            }
        }

        /// <summary>
        /// LogView and AndroidActiveBluetooth can only be observed through the lines they print, so
        /// no sign-up is needed, only captured output.
        /// </summary>
        [Fact]
        public void LogViewAndAndroidActiveBluetoothAreWrittenOut()
        {
            Game game = new Game(Game.NewDataPath());
            using (Written written = new Written())
            {
                game.Run("LogView HOME");
                game.Run("AndroidActiveBluetooth");
                Assert.Contains("METRICS: view HOME.", written.ToString());
                Assert.Contains("AndroidJava ch.calraria.dtqnativeplugin.MyMainActivity.mContext.activeBluetooth()", written.ToString());
            }
        }

        /// <summary>
        /// Pause must write the four data files, and Exit must write them again after they have
        /// been deleted. A new Game on the same path must restore the signed-in account and send
        /// the buffered save once the server is back.
        /// </summary>
        [Fact]
        public void PauseAndExitSaveWhatTheNextLaunchRestoresAndSends()
        {
            string data = Game.NewDataPath();
            string[] files = { DataFile.CHALLENGES, DataFile.PLAYER, DataFile.CHALLENGES_BUFFER, DataFile.ACCOUNTS_BUFFER };
            Game game = SignUp(data, "bob", "alice");
            NewChallenge(game);
            game.PlayRound(5);

            // The server goes down: the new challenge's save waits in the buffer.
            m_server.Stop();
            game.Run("LeaveChallenge");
            game.WaitFor("NetworkError");
            game.Run("pause");
            // Pause must have written all four files: the buffer holds the unsent save_challenge,
            // PLAYER holds the signed-in login and CHALLENGES holds the opponent.
            Assert.All(files, f => Assert.True(File.Exists(Path.Combine(data, f))));
            Assert.Contains("save_challenge", File.ReadAllText(Path.Combine(data, DataFile.CHALLENGES_BUFFER)));
            Assert.Contains("\"alice\"", File.ReadAllText(Path.Combine(data, DataFile.PLAYER)));
            Assert.Contains("\"bob\"", File.ReadAllText(Path.Combine(data, DataFile.CHALLENGES)));
            // The files are deleted so that the check after Exit shows Exit wrote them itself.
            foreach (string file in files)
                File.Delete(Path.Combine(data, file));
            game.Run("resume");
            game.Run("Exit");
            Assert.True(Application.quitRequested);
            Assert.All(files, f => Assert.True(File.Exists(Path.Combine(data, f))));

            // Next launch, server back: alice signs in and the queued save is sent: the server's
            // copy takes the place of the saved local -1 copy.
            m_server.Start(m_server.Port);
            Game next = new Game(data);
            // No Login command is run: Authenticated's second value carries the player restored
            // from the saved data.
            Assert.Equal("alice", ((AuthenticatedEventArgs)next.WaitFor("Authenticated")[1]).Player.m_login);
            next.WaitFor("ChallengesListChanged");
            next.Run("RefreshChallenges");
            List<Challenge> challenges = (List<Challenge>)next.WaitFor("ChallengesListChanged")[0];
            // The sent save gives the challenge a positive server id, now waiting on bob, and no
            // -1 copy is left.
            Assert.Contains(challenges, c => c.m_id > 0 && c.Opponent.m_login == "bob" && !c.IsMyTurn());
            Assert.DoesNotContain(challenges, c => c.m_id == -1);
        }

        /// <summary>
        /// A first launch, the accounts created one after the other; the last stays signed in.
        /// </summary>
        private static Game SignUp(string data, params string[] logins)
        {
            Game game = new Game(data);
            game.WaitFor("Unauthenticated");
            foreach (string login in logins)
            {
                // Each login is compared by value with the first, so a later entry equal to it
                // would skip the Logout.
                if (login != logins[0])
                {
                    game.Run("Logout");
                    game.WaitFor("Unauthenticated");
                }
                // The arguments are the login, an email built from it, the password pw and true.
                // Every account shares pw, which EnterMyTurn's Login relies on.
                game.Run("SaveAccount " + login + " " + login + "@example.org pw true");
                game.WaitFor("Authenticated");
                game.WaitFor("ChallengesListChanged");
            }
            return game;
        }

        /// <summary>
        /// Signs the player in and enters the challenge whose turn is his.
        /// </summary>
        private static Challenge EnterMyTurn(Game game, string login)
        {
            game.Run("Logout");
            game.WaitFor("Unauthenticated");
            game.Run("Login " + login + " pw");
            game.WaitFor("Authenticated");
            // Picks the first challenge whose turn belongs to this player; First throws if there
            // is none.
            Challenge mine = ((List<Challenge>)game.WaitFor("ChallengesListChanged")[0]).First(c => c.IsMyTurn());
            game.Run("EnterChallenge " + mine.m_id);
            game.WaitFor("ChallengeReady");
            return mine;
        }

        /// <summary>
        /// Unlike the solo InitializeAGame 0, this takes an opponent from SelectARandomGuy on
        /// playlist BI1, and it needs a signed-in account.
        /// </summary>
        private static void NewChallenge(Game game)
        {
            game.Run("InitializeAGame 1");
            game.Run("SelectARandomGuy");
            game.WaitFor("OpponentSelected");
            game.Run("SelectPlaylist BI1");
            game.WaitFor("ChallengeReady");
        }

        private static Playlist Jz1(Game game)
        {
            // Reads the most recent PlaylistsChanged list, so m_locked reflects the last event
            // raised. Single throws unless there is exactly one JZ1.
            return ((List<Playlist>)game.Last("PlaylistsChanged")[0]).Single(p => p.m_code == "JZ1");
        }

        /// <summary>
        /// The console and the log, captured while it lives; the server's thread writes there too.
        /// </summary>
        private sealed class Written : IDisposable
        {
            /// <summary>
            /// The previous writers are kept so that Dispose can restore them, which means every
            /// Written must be disposed, as the using blocks do.
            /// </summary>
            private readonly TextWriter m_out = Console.Out, m_error = Console.Error;
            private readonly StringWriter m_text = new StringWriter();
            private readonly TextWriter m_writer;

            public Written()
            {
                // The server's thread writes here as well, so writes go through a synchronized
                // wrapper, and ToString locks that same wrapper before it reads the buffer.
                m_writer = TextWriter.Synchronized(m_text);
                Console.SetOut(m_writer);
                Console.SetError(m_writer);
            }

            public override string ToString()
            {
                lock (m_writer)
                    return m_text.ToString();
            }

            public void Dispose()
            {
                Console.SetOut(m_out);
                Console.SetError(m_error);
            }
        }
    }
}
