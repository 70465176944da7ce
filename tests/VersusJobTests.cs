using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;
using QuizServer;

namespace Quiz.Tests
{
    /// <summary>
    /// Versus challenges between accounts on the server stand-in, each player in his own launch
    /// of the program, one after the other.
    /// </summary>
    public class VersusJobTests : System.IDisposable
    {
        private readonly Server m_server = Game.StartServer();

        public void Dispose()
        {
            m_server.Stop();
            System.Environment.SetEnvironmentVariable("QUIZ_SERVER", null);
        }

        [Fact]
        public void AVersusIsCreatedSavedAndPlayedByTurnsToItsEnd()
        {
            string a = Game.NewDataPath(), b = Game.NewDataPath();
            SignUp(Game.NewDataPath(), "carol");
            long bobId;
            Game game = AliceAndHerFriendBob(a, b, out bobId);
            game.Run("InitializeAGame 1");
            game.Run("SelectFriend 999");
            game.WaitFor("ChallengeAborted");

            Challenge challenge = NewVersus(game, "SelectFriend " + bobId, 5);
            Assert.Equal(bobId, challenge.m_player2.m_id);
            Leave(game, "save_challenge");
            long id = challenge.m_id;
            Assert.True(id > 0);
            game.Run("InitializeAGame 1");
            game.Run("SelectFriend " + bobId);
            game.WaitFor("ChallengeAborted");

            // Bob's turn, highlighted: it changed after his previous sign-in.
            game = SignIn(b, "bob");
            Challenge received = Challenges(game).Single();
            Assert.Equal(id, received.m_id);
            Assert.True(received.IsMyTurn() && received.m_highlighted);
            // The random opponent is Carol: Alice has an unfinished challenge against him.
            Challenge random = NewVersus(game, "SelectARandomGuy", 5);
            Assert.Equal("carol", random.m_player2.m_login);
            Leave(game, "save_challenge");
            game.Run("RefreshChallenges");
            game.WaitFor("ChallengesListChanged");
            Assert.Equal(new[] { id, random.m_id }, Challenges(game).Select(c => c.m_id));

            Turn(game, id, 2);
            for (int round = 2; round <= 3; round++)
            {
                Turn(SignIn(a, "alice"), id, 5);
                game = SignIn(b, "bob");
                Turn(game, id, 2);
            }
            Challenge ended = (Challenge)game.Last("ChallengeEnded")[0];
            Assert.Equal(1500, ended.GetChallengeScoreOf(1));
            Assert.Equal(600, ended.GetChallengeScoreOf(2));
            Player bob = (Player)game.Last("ProfileChanged")[0];
            Assert.Equal((1, 600), (bob.m_defeats, bob.m_highscore));

            game = SignIn(a, "alice");
            Assert.True(Challenges(game).Single().m_ended);
            Player alice = (Player)game.Last("ProfileChanged")[0];
            Assert.Equal((1, 1500), (alice.m_victories, alice.m_highscore));
            // Its playlist is no longer in the catalogue: it opens all the same, marked deleted.
            GLPlaylistsManager.instance.Playlists.RemoveAll(p => p.m_code == "BI1");
            game.Run("EnterChallenge " + id);
            ended = (Challenge)game.WaitFor("ChallengeEntered")[0];
            Assert.Equal(id, ended.m_id);
            Assert.True(ended.m_playlist.IsDeleted);
        }

        [Fact]
        public void PokeTauntConcedeAndRevenge()
        {
            string a = Game.NewDataPath(), b = Game.NewDataPath();
            long bobId;
            Game game = AliceAndHerFriendBob(a, b, out bobId);
            long aliceId = GLProfileManager.instance.Profile.m_id;
            Challenge challenge = NewVersus(game, "SelectFriend " + bobId, 5);
            // Sent with the leave; then the opponent is poked once, the second poke is not sent.
            game.RunUntilAnswered("Taunt Beat that", "save_challenge");
            game.RunUntilAnswered("Poke " + challenge.m_id, "poke");
            game.Run("Poke " + challenge.m_id);
            game.RunUntilAnswered("RefreshChallenges", "refresh_data");

            game = SignIn(b, "bob");
            Challenge received = Challenges(game).Single();
            Assert.Equal("Beat that", received.m_tauntMessage);
            Assert.True(received.m_poked);
            Assert.Equal(challenge.m_version + 1, received.m_version);
            // Nothing pending: the taunt goes alone, then he leaves.
            game.Run("EnterChallenge " + received.m_id);
            game.WaitFor("ChallengeReady");
            game.RunUntilAnswered("Taunt Never", "send_taunt");
            game.WaitFor("ChallengeLeft");
            game.Run("EnterChallenge " + received.m_id);
            game.WaitFor("ChallengeReady");
            game.Run("ConcedeChallenge");
            game.WaitFor("ChallengeLeft");
            game.WaitFor("ChallengesListChanged");
            Assert.True(Challenges(game).Single().m_ended);
            game.Run("Revenge " + received.m_id);
            Assert.Equal(aliceId, ((Player)game.WaitFor("OpponentSelected")[0]).m_id);
            game.Run("SelectPlaylist BI1");
            Assert.Equal(aliceId, ((Challenge)game.WaitFor("ChallengeReady")[0]).m_player2.m_id);

            game = SignIn(a, "alice");
            received = Challenges(game).Single();
            Assert.True(received.m_ended);
            Assert.Equal("Never", received.m_tauntMessage);
            Assert.Equal(1, ((Player)game.Last("ProfileChanged")[0]).m_victories);
        }

        /// <summary>
        /// The seed makes the first question a mini-game of that type; the inputs come 0.15 s
        /// apart. Taps give 1.4 each; a yell above 0.2 twice its decibels over 0.4 (1 to 12); a
        /// 0.1 s window that saw shakes 1.5; a swipe 20 a metre.
        /// </summary>
        [Theory]
        [InlineData(58, "taptap", "MiniTap,MiniTap,MiniTap", 4.2f)]
        [InlineData(35, "yell", "MiniYell 0.1,MiniYell 0.8", 12.0412f)]
        [InlineData(125, "shake", "MiniShake,MiniShake", 1.5f)]
        [InlineData(102, "swipe", "MiniSwipe 0.5,MiniSwipe 0.25", 15f)]
        public void AMiniGameQuestionScoresItsInput(int seed, string type, string inputs, float expected)
        {
            SignUp(Game.NewDataPath(), "bob");
            Game game = SignUp(Game.NewDataPath(), "alice");
            game.Run("InitializeAGame 1");
            game.Run("SelectARandomGuy");
            game.WaitFor("OpponentSelected");
            Random.InitState(seed);
            game.Run("SelectPlaylist BI1");
            game.Run("LoadChallenge");
            Round round = (Round)game.WaitFor("RoundLoaded")[0];
            game.Run("StartRound");
            Assert.Equal(type, ((Question)game.WaitFor("QuestionChanged")[0]).m_type);
            foreach (string input in inputs.Split(','))
            {
                game.Run(input);
                game.Step(3);
            }
            object[] changed = game.Last("MiniScoreChanged");
            Assert.Equal(type, changed[0]);
            Assert.Equal(expected, (float)changed[1], 3);
            game.Step(520);
            object[] answered = game.WaitFor("QuestionAnswered");
            Assert.Equal(true, answered[0]);
            Assert.Equal(Mathf.CeilToInt(expected), answered[2]);
            Assert.Equal(Mathf.CeilToInt(expected), round.GetRoundScoreOf(1));
        }

        [Fact]
        public void APauseBuffersTheRoundAResumeCancelsItAndAKilledProgramSendsItAtTheNextSignIn()
        {
            string a = Game.NewDataPath(), b = Game.NewDataPath();
            long bobId;
            Game game = AliceAndHerFriendBob(a, b, out bobId);
            Challenge challenge = NewVersus(game, "SelectFriend " + bobId, 5);
            Leave(game, "save_challenge");

            game = SignIn(b, "bob");
            game.Run("EnterChallenge " + challenge.m_id);
            game.WaitFor("ChallengeReady");
            game.Run("LoadChallenge");
            game.WaitFor("RoundLoaded");
            game.Run("StartRound");
            game.Run("AnswerQuestion " + ((Question)game.WaitFor("QuestionChanged")[0]).m_answer);
            game.WaitFor("QuestionChanged");
            game.Run("pause");
            Assert.Equal("finish_round", GLChallengesNetwork.instance.BufferQueue.Single().m_action);
            // Locked: 30 s pass and the question does not run out.
            game.Step(600);
            Assert.Single(game.m_events, e => e.Key == "QuestionAnswered");
            game.Run("resume");
            Assert.Empty(GLChallengesNetwork.instance.BufferQueue);
            // The question running at the pause ends as timed out.
            Assert.Equal(0, game.WaitFor("QuestionAnswered")[2]);
            game.WaitFor("QuestionChanged");
            game.Run("pause");

            // Killed while paused: the next launch signs him in and sends the round.
            game = new Game(b);
            game.RunUntilAnswered(null, "finish_round");
            game = SignIn(a, "alice");
            challenge = Challenges(game).Single();
            Assert.Equal(1, challenge.m_currentRoundIndex);
            Assert.Equal(100, challenge.m_player2Score);
            Assert.True(challenge.IsMyTurn());
        }

        private static Game SignUp(string data, string login)
        {
            return Game.SignIn(data, "SaveAccount " + login + " " + login + "@quiz.test secret True");
        }

        private static Game AliceAndHerFriendBob(string a, string b, out long bobId)
        {
            SignUp(b, "bob");
            bobId = GLProfileManager.instance.Profile.m_id;
            Game game = SignUp(a, "alice");
            game.Run("AddFriend " + bobId);
            game.WaitFor("FriendAdded");
            return game;
        }

        /// <summary>
        /// A new launch of a player who signed in before.
        /// </summary>
        private static Game SignIn(string data, string login)
        {
            return Game.SignIn(data, "Login " + login + " secret");
        }

        /// <summary>
        /// The list as the last ChallengesListChanged gave it.
        /// </summary>
        private static List<Challenge> Challenges(Game game)
        {
            return new List<Challenge>((List<Challenge>)game.Last("ChallengesListChanged")[0]);
        }

        /// <summary>
        /// A versus on BI1 against the opponent the command selects, its first turn played.
        /// </summary>
        private static Challenge NewVersus(Game game, string opponent, int right)
        {
            game.Run("InitializeAGame 1");
            game.Run(opponent);
            game.WaitFor("OpponentSelected");
            // A seed that gives no mini-game: the answers decide the scores.
            Random.InitState(2);
            game.Run("SelectPlaylist BI1");
            Challenge challenge = (Challenge)game.WaitFor("ChallengeReady")[0];
            Play(game, right);
            return challenge;
        }

        /// <summary>
        /// Enters the challenge, plays this player's turn and leaves.
        /// </summary>
        private static void Turn(Game game, long id, int right)
        {
            game.Run("EnterChallenge " + id);
            game.WaitFor("ChallengeReady");
            Play(game, right);
            Leave(game, "finish_round");
        }

        /// <summary>
        /// Loads and plays the round answering at once (100 each): the first questions right, the
        /// others wrong, none of them a mini-game.
        /// </summary>
        private static void Play(Game game, int right)
        {
            Assert.DoesNotContain(game.PlayRound(right).m_questions, q => q.IsAMiniChallenge());
        }

        private static void Leave(Game game, string action)
        {
            game.RunUntilAnswered("LeaveChallenge", action);
            game.WaitFor("ChallengeLeft");
        }
    }
}
