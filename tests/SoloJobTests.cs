/*
 * Plays solo through the same commands the example types: a first launch on a new data path, then
 * a whole three-round challenge on BI1 whose expected score is added up as it is played.
 */
using System.Collections.Generic;
using System.Linq;

using Xunit;

namespace Quiz.Tests
{
    /// <summary>
    /// The start and a solo challenge on the built-in playlist, typed as into the example.
    /// </summary>
    public class SoloJobTests
    {
        [Fact]
        public void TheFirstLaunchErasesAndLogsOutAndTheNextIsInitializedWithBI1()
        {
            string data = Game.NewDataPath();
            Game first = new Game(data);
            first.WaitFor("Unauthenticated");
            // Even after ten more steps, the first launch never raises GameInitialized; only a
            // second Game on the same path does, with BI1 among its playlists.
            first.Step(10);
            Assert.False(first.Raised("GameInitialized"));

            Game second = new Game(data);
            second.WaitFor("GameInitialized");
            List<Playlist> playlists = (List<Playlist>)second.Last("PlaylistsChanged")[0];
            Assert.Contains(playlists, p => p.m_code == "BI1");
        }

        [Fact]
        public void ASoloChallengePlaysThreeRoundsToItsEnd()
        {
            Game game = new Game(Game.NewDataPath());
            game.Run("InitializeAGame 0");
            game.Run("SelectPlaylist BI1");
            game.Run("LoadChallenge");
            int expected = 0;
            Challenge challenge = null;
            for (int round = 1; round <= 3; round++)
            {
                Assert.Equal(round, ((Round)game.WaitFor("RoundLoaded")[0]).m_number);
                game.Run("StartRound");
                for (int number = 1; number <= 5; number++)
                {
                    Question question = (Question)game.WaitFor("QuestionChanged")[0];
                    Assert.Equal(number, question.m_number);
                    // Right after one second, wrong at once, or left to time out.
                    if (number % 3 == 1)
                    {
                        game.Step(4, 0.25f);
                        game.Run("AnswerQuestion " + question.m_answer);
                        // Questions 1 and 4 of each round are right after one second, so six in
                        // all, each worth SCORE_BASE minus one SCORE_DEFICIT_PER_SECOND. Wrong and
                        // timed-out answers add nothing.
                        expected += ScoreParams.SCORE_BASE - ScoreParams.SCORE_DEFICIT_PER_SECOND;
                    }
                    else if (number % 3 == 2)
                        game.Run("AnswerQuestion " + question.m_option2);
                    // The 30 s limit covers question 3, which is left until its 25 s timer ends.
                    object[] answered = game.WaitFor("QuestionAnswered", 30f);
                    Assert.Equal(number % 3 == 1, answered[1]);
                }
                // The last round ends the challenge before RoundEnded is raised.
                if (round == 3)
                    challenge = (Challenge)game.WaitFor("ChallengeEnded")[0];
                game.WaitFor("RoundEnded");
                if (round < 3)
                    game.Run("LoadNextRound");
            }
            // The total for player 1 must equal the six right answers summed above.
            Assert.Equal(expected, challenge.GetChallengeScoreOf(1));
            game.Run("LeaveChallenge");
            game.WaitFor("ChallengeLeft");
        }
    }
}
