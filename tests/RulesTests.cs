/*
 * Checks the rules beneath the command layer: challenges built straight from GLChallengeFactory,
 * rounds driven by Game commands, mini-games stepped on the engine loop, and edge cases in the
 * profile and the playlists. ReadyChallenge and StartRound give a solo challenge on BI1, and
 * between the two calls a test can change stored answers before the first question is asked. Each
 * test builds its own Game on a new data path.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Xunit;

using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;

namespace Quiz.Tests
{
    /// <summary>
    /// The rules GLChallengeFactory and GLRoundHandler rest on, on the built-in playlist BI1.
    /// </summary>
    public class RulesTests
    {
        private static Challenge ReadyChallenge(Game game)
        {
            game.Run("InitializeAGame 0");
            game.Run("SelectPlaylist BI1");
            return (Challenge)game.WaitFor("ChallengeReady")[0];
        }

        private static Question StartRound(Game game)
        {
            // The round has to be loaded before StartRound; the question returned is the first one
            // asked.
            game.Run("LoadChallenge");
            game.WaitFor("RoundLoaded");
            game.Run("StartRound");
            return (Question)game.WaitFor("QuestionChanged")[0];
        }

        [Fact]
        public void AChallengeHasThreeRoundsOfFiveQuestionsWithThreeOtherDistinctOptions()
        {
            // The Game is built only for its setup. The test then works directly on the
            // GLPlaylistsManager and GLProfileManager instances.
            new Game(Game.NewDataPath());
            Playlist playlist = GLPlaylistsManager.instance.LoadPlaylist("BI1");
            GLChallengeFactory factory = new GLChallengeFactory();

            // Fifty builds give random draws many chances to repeat a track or an option.
            for (int n = 0; n < 50; n++)
            {
                factory.CreateChallenge(GLProfileManager.Guest, ChallengeMode.SOLO);
                factory.SetPlaylist(playlist);
                Challenge challenge = factory.Build();

                Assert.Equal(new[] { 1, 2, 3 }, challenge.m_rounds.Select(r => r.m_number));
                foreach (Round round in challenge.m_rounds)
                {
                    Assert.Equal(new[] { 1, 2, 3, 4, 5 }, round.m_questions.Select(q => q.m_number));
                    // Five distinct tracks per round, so no track is asked twice in the same
                    // round.
                    Assert.Equal(5, round.m_questions.Select(q => q.m_track).Distinct().Count());
                    foreach (Question question in round.m_questions)
                    {
                        Assert.Contains(question.m_type, new[] { Track.FIELD_ARTIST, Track.FIELD_NAME, Track.FIELD_YEAR });
                        // The answer is the track's field named by the question type, and the four
                        // choices must be nonempty and all different.
                        Assert.Equal(question.m_track.GetField(question.m_type), question.m_answer);
                        string[] choices = { question.m_answer, question.m_option1, question.m_option2, question.m_option3 };
                        Assert.All(choices, choice => Assert.False(string.IsNullOrEmpty(choice)));
                        Assert.Equal(4, choices.Distinct().Count());
                    }
                }
            }
        }

        [Fact]
        public void TheRoundAsksOnlyTheQuestionsThisPlayerHasNotAnswered()
        {
            Game game = new Game(Game.NewDataPath());
            Challenge challenge = ReadyChallenge(game);
            Question[] questions = challenge.m_rounds[0].m_questions;
            // Questions 0 and 2 are given a score of 50 from player 1 before the round starts.
            // Only questions 1, 3 and 4 may then be asked, and the preset scores must stay
            // untouched.
            questions[0].m_answer1.m_score = 50;
            questions[2].m_answer1.m_score = 50;

            Question question = StartRound(game);
            foreach (int index in new[] { 1, 3, 4 })
            {
                // The first question came from StartRound; each later one arrives with
                // QuestionChanged.
                if (index != 1)
                    question = (Question)game.WaitFor("QuestionChanged")[0];
                Assert.Same(questions[index], question);
                game.Run("AnswerQuestion " + question.m_answer);
                game.WaitFor("QuestionAnswered");
                // No question is running until the next one is asked: a second answer is ignored.
                game.Run("AnswerQuestion " + question.m_answer);
            }

            Assert.Same(challenge.m_rounds[0], game.WaitFor("RoundEnded")[0]);
            // Exactly three asks and three answers, which shows the repeated answers raised
            // nothing.
            Assert.Equal(3, game.m_events.Count(e => e.Key == "QuestionChanged"));
            Assert.Equal(3, game.m_events.Count(e => e.Key == "QuestionAnswered"));
            Assert.Equal(50, questions[0].m_answer1.m_score);
            Assert.Equal(50, questions[2].m_answer1.m_score);
        }

        [Fact]
        public void TheScoreFallsWithTheTimeTakenAndIsZeroWhenWrongOrTimedOut()
        {
            Game game = new Game(Game.NewDataPath());
            ReadyChallenge(game);
            Question question = StartRound(game);
            // The first tick reports 25 and 1.
            Assert.Equal(new object[] { 25f, 1f }, game.WaitFor("QuestionTicked"));

            // Right after 5 s: 100 - 5 * 4.
            game.Step(20, 0.25f);
            game.Run("AnswerQuestion " + question.m_answer);
            // After the first value, the event carries correctness, score, the given answer and
            // the right answer, and the score of 80 is also stored on the answer.
            Assert.Equal(new object[] { false, true, ScoreParams.SCORE_BASE - 5 * ScoreParams.SCORE_DEFICIT_PER_SECOND, question.m_answer, question.m_answer }, game.WaitFor("QuestionAnswered"));
            Assert.Equal(80, question.m_answer1.m_score);
            Assert.Equal(question.m_answer, question.m_answer1.m_givenAnswer);

            // Wrong after 1 s.
            question = (Question)game.WaitFor("QuestionChanged")[0];
            // Four steps of 0.25 s make one second, but a wrong option scores 0 whatever the time.
            game.Step(4, 0.25f);
            game.Run("AnswerQuestion " + question.m_option1);
            Assert.Equal(new object[] { false, false, 0, question.m_option1, question.m_answer }, game.WaitFor("QuestionAnswered"));
            Assert.Equal(0, question.m_answer1.m_score);

            // Left to time out: an empty answer after 25 s.
            question = (Question)game.WaitFor("QuestionChanged")[0];
            // The time is sampled when the third question is asked. WaitFor's 30 s limit lets the
            // 25 s timer run out, and the empty answer still counts as player 1's.
            float askedAt = Time.time;
            Assert.Equal(new object[] { false, false, 0, string.Empty, question.m_answer }, game.WaitFor("QuestionAnswered", 30f));
            Assert.InRange(Time.time - askedAt, 24.9f, 25.1f);
            Assert.Equal(0, question.m_answer1.m_score);
            Assert.True(question.HasBeenAnsweredBy(1));
        }

        [Fact]
        public void AStoppedMiniGameScoresNoMoreInput()
        {
            // The loop is reset, so the 0.2 s step below is the only time that passes after the
            // mini-games stop.
            EngineLoop.Reset();
            GLMiniChallenge[] minis = { new GLMiniTaptap(), new GLMiniShake(), new GLMiniSwipe(), new GLMiniYell() };
            foreach (GLMiniChallenge mini in minis)
            {
                // Each mini-game is started and stopped at once. After 0.2 s, both input overloads
                // must leave its final score at 0.
                mini.VStartMiniChallenge(25f, 100f);
                mini.VStopMiniChallenge();
            }
            EngineLoop.Step(0.2f);
            foreach (GLMiniChallenge mini in minis)
            {
                mini.VProcessInput();
                mini.VProcessInput(0.8f);
                Assert.Equal(0f, mini.VGetFinalScore());
            }
        }

        [Fact]
        public void StatsWithABonusAvatarThatNamesNoSpriteStillChangeTheProfile()
        {
            Game game = new Game(Game.NewDataPath());
            // An empty bonusAvatar must still let the avatar-2 sprite reach the profile that is
            // raised.
            GLProfileManager.instance.RefreshStats(new Dictionary<string, string> { { "avatar", "avatar-2" }, { "bonusAvatar", "" } });
            Assert.Equal("avatar-2", ((Player)game.Last("ProfileChanged")[0]).Avatar.m_sprite);
        }

        [Fact]
        public void AnUnknownPlaylistAbortsTheChallenge()
        {
            Game game = new Game(Game.NewDataPath());
            game.Run("InitializeAGame 0");
            // XYZ names no known playlist: ChallengeAborted follows, and PlaylistSelected is never
            // raised.
            game.Run("SelectPlaylist XYZ");
            game.WaitFor("ChallengeAborted");
            Assert.False(game.Raised("PlaylistSelected"));
        }
    }
}
