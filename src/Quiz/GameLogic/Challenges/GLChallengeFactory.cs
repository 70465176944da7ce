/*
 * Builds a challenge in steps. CreateChallenge starts one with the first player as current player,
 * and SetOpponnent and SetPlaylist fill in the rest. Build then checks the data and fills three
 * rounds of five questions each. At most once per build, and only in multiplayer, a question
 * becomes a randomly chosen mini game. Every other question gets a field type drawn by the
 * playlist weights and three wrong options, taken first from one of the chosen track's reference
 * lists and then from the playlist's full track list. The challenge being built sits in a public
 * field that callers read after each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameLogic.Challenges
{
	public class GLChallengeFactory
    {
        /// <summary>
        /// The challenge under construction. It is null until CreateChallenge runs, so
        /// SetOpponnent, SetPlaylist and CreateQuestion dereference it only after that call.
        /// </summary>
        public Challenge m_challengeOnChain;
        /// <summary>
        /// Set when a mini game question is placed and reset at the start of Build, so one build
        /// holds at most one mini game across all fifteen questions.
        /// </summary>
        private bool m_miniAdded;

        public GLChallengeFactory() { }

        public void CreateChallenge(Player player1, int gameMode)
        {
            m_challengeOnChain = new Challenge(player1, gameMode, true);
            m_challengeOnChain.CurrentPlayer = player1;
        }

        public void SetOpponnent(Player opponent)
        {
            m_challengeOnChain.m_player2 = opponent;
        }

        public void SetPlaylist(Playlist playlist)
        {
            m_challengeOnChain.m_playlist = playlist;
        }

        public Challenge Build()
        {
            // Reset here, not in CreateChallenge, because a factory can be built from more than
            // once.
            m_miniAdded = false;
            // On missing data Build returns null instead of a partial challenge, and the challenge
            // keeps whatever rounds it had before.
            if (!VerifyRaw())
            {
                GameManager.instance.LogWarning("Challenge factory: Not able to build the current challenge because it lacks necessary data.");
                return null;
            }

            // Round numbers passed on are 1, 2 and 3, while the array index runs from 0.
            Round[] rounds = new Round[3];
            for(int i = 0; i < 3; i++)
            {
                rounds[i] = CreateRound(i + 1);
            }
            m_challengeOnChain.m_rounds = rounds;
            return m_challengeOnChain;
        }

        /// <summary>
        /// Requires a challenge and a playlist. Multiplayer also needs both players, and solo needs
        /// only the first; any other mode passes with just a playlist.
        /// </summary>
        private bool VerifyRaw()
        {
            if(m_challengeOnChain == null)
            {
                return false;
            }
            if(m_challengeOnChain.m_playlist == null)
            {
                return false;
            }
            if (m_challengeOnChain.m_gameMode.Equals(ChallengeMode.MULTIPLAYER) && (m_challengeOnChain.m_player1 == null || m_challengeOnChain.m_player2 == null))
            {
                return false;
            }
            if (m_challengeOnChain.m_gameMode.Equals(ChallengeMode.SOLO) && m_challengeOnChain.m_player1 == null)
            {
                return false;
            }
            return true;
        }

        private Round CreateRound(int number)
        {
            Question[] questions = new Question[5];
            // Collects the tracks already used in this round so CreateQuestion can avoid repeats.
            // It starts empty for each round, so a track may appear again in a later round.
            List<Track> roundTracks = new List<Track>();
            for (int i = 0; i < 5; i++)
            {
                questions[i] = CreateQuestion(i + 1, roundTracks);
                roundTracks.Add(questions[i].m_track);
            }

            return new Round(number, questions, 1, false);
        }

        private Question CreateQuestion(int number, List<Track> roundTracks)
        {
            Question question = new Question();
            question.m_number = number;
            Playlist playlist = m_challengeOnChain.m_playlist;
            // The value lies in 0 to 100, so each question has roughly a 3% chance of becoming the
            // mini game, provided none was added yet and the challenge is multiplayer.
            float rnd = UnityEngine.Random.Range(0f, 100f);
            if (rnd <= 3f && !m_miniAdded && m_challengeOnChain.IsMultiPlayer())
            {
                //mini game
                string mini = MiniChallengeType.YELL;
                // Four equal bands of 25: for example, 60 falls past 50 but not past 75 and gives
                // SWIPE.
                float miniRnd = UnityEngine.Random.Range(0f, 100f);
                if(miniRnd <= 25f)
                {
                    mini = MiniChallengeType.YELL;
                }
                else if(miniRnd <= 50f)
                {
                    mini = MiniChallengeType.SHAKE;
                }
                else if(miniRnd <= 75f)
                {
                    mini = MiniChallengeType.SWIPE;
                }
                else
                {
                    mini = MiniChallengeType.TAPTAP;
                }

                question.m_type = mini;
                m_miniAdded = true;
            }
            else
            {
                // The weights become cumulative break points. With artist 2, title 3 and year 5,
                // the points are 2, 5 and 10. A draw of 4.2 in the range 0 to 10 gives FIELD_NAME,
                // and a draw of 7 gives FIELD_YEAR.
                float artistBreakPoint = playlist.m_weightedArtist;
                float titleBreakPoint = playlist.m_weightedTitle + artistBreakPoint;
                float yearBreakPoint = playlist.m_weightedYear + titleBreakPoint;
                float typeRnd = UnityEngine.Random.Range(0f, yearBreakPoint);
                string type = Track.FIELD_ARTIST;
                if (typeRnd <= artistBreakPoint)
                {
                    type = Track.FIELD_ARTIST;
                }
                else if (typeRnd <= titleBreakPoint)
                {
                    type = Track.FIELD_NAME;
                }
                else if (typeRnd <= yearBreakPoint)
                {
                    type = Track.FIELD_YEAR;
                }
                // Candidate tracks come from the values of m_realTracksIndex, not from the
                // m_allTracksIndex list used for wrong options.
                List<Track> tracks = new List<Track>(playlist.m_realTracksIndex.Values);
                Track track = tracks[UnityEngine.Random.Range(0, tracks.Count)];
                int watchDog = 0;
                // Redraws happen only when the playlist has at least five tracks; with fewer, a
                // repeat within the round is accepted. After 26 redraws the loop logs a warning
                // and keeps the last pick, even if it repeats.
                while(tracks.Count >= 5 && roundTracks.Contains(track))
                {
                    track = tracks[UnityEngine.Random.Range(0, tracks.Count)];
                    watchDog++;
                    if (watchDog > 25)
                    {
                        GameManager.instance.LogWarning("Tried to many times to get a chosen track.");
                        break;
                    }
                }
                this.Generate(ref question, track, playlist, type);
            }

            return question;
        }

        /// <summary>
        /// Stores the chosen track, its song ID and the field type, and takes the correct answer
        /// from the track's field. It then fills three wrong options, shuffled, into the option
        /// fields; the answer stays only in m_answer.
        /// </summary>
        public void Generate(ref Question question, Track chosenTrack, Playlist playlist, string type)
        {
            List<Track> realTrackList = playlist.m_allTracksIndex;
            question.m_trackPath = chosenTrack.m_songID;
            question.m_track = chosenTrack;
            question.m_type = type;
            question.m_answer = chosenTrack.GetField(type);
            string[] options = new string[3];
            // Picks one of the chosen track's reference lists at random as the first source of
            // wrong options.
            List<Track> searchList = chosenTrack.m_refLists[MathsUtils.RandomInteger(0, chosenTrack.m_refLists.Count - 1)];
            //search for tracks with same quality
            int index = 0;
            int watchDog = 0;
            // At most two options come from the reference list, and never more than its size minus
            // one. A list of 3 or more gives 2, a list of 2 gives 1, and a list of 1 gives 0,
            // which skips this loop.
            int randomEnd = Mathf.Clamp(searchList.Count - 1, 0, 2);
            while (index < randomEnd)
            {
                Track random = searchList[MathsUtils.RandomInteger(0, searchList.Count - 1)];
                // A candidate is taken only if it is a different track, its field differs from the
                // answer, and its value is not already among the options. Unfilled slots are still
                // null.
                if (!random.Equals(chosenTrack) && !chosenTrack.GetField(type).Equals(random.GetField(type)) && !options.Contains(random.GetField(type)))
                {
                    options[index] = random.GetField(type);
                    index++;
                }
                watchDog++;
                // The watchdog is shared with the next loop and never reset. This loop stops after
                // 36 tries, and the second loop stops once the combined count passes 70.
                if (watchDog > 35)
                {
                    GameManager.instance.LogWarning("Looped more than 50 times in first loop. It's enough. Track: " + chosenTrack.m_songID + " and question type: " + type + ".");
                    break;
                }
            }
            //complete with random in real list
            while (index < 3)
            {
                Track random = realTrackList[MathsUtils.RandomInteger(0, realTrackList.Count - 1)];
                if (!random.Equals(chosenTrack) && !chosenTrack.GetField(type).Equals(random.GetField(type)) && !options.Contains(random.GetField(type)))
                {
                    options[index] = random.GetField(type);
                    index++;
                }
                watchDog++;
                if (watchDog > 70)
                {
                    GameManager.instance.LogWarning("Looped more than 50 times in second loop. It's enough.");
                    break;
                }
            }

            // Any slots still empty are filled from the full list without the distinctness checks,
            // so all three options are always set.
            for(; index < 3; index++)
            {
                Track random = realTrackList[MathsUtils.RandomInteger(0, realTrackList.Count - 1)];
                options[index] = random.GetField(type);
            }
            MathsUtils.ShuffleArray(ref options);

            question.m_option1 = options[0];
            question.m_option2 = options[1];
            question.m_option3 = options[2];
        }
    }
}
