/*
 * Drives the life of one challenge at a time and raises an event at each stage; Awake publishes
 * the component in a static field. A new challenge goes through CreateChallenge, SetOpponent and
 * SetPlaylist, which builds it through GLChallengeFactory and makes it current, while an existing
 * one comes in through EnterChallenge. LoadChallenge reloads the playlist, restores question
 * tracks and hands the current round to GLRoundHandler. OnRoundLocked and OnRoundEnded take a
 * round's results, advance turn and round, and buffer a clone of the ended round. LeaveChallenge
 * sends any unsent multiplayer progress through GLChallengesNetwork, unloads the round and clears
 * the current challenge.
 */
using System;
using SOLLETRO;
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Achievements;

namespace Quiz.GameLogic.Challenges
{
	public class GLChallengeHandler : GameBehaviour
	{
        /// <summary>
        /// Assigned in Awake; if several components awake, the last one is kept.
        /// </summary>
        public static GLChallengeHandler instance;

        public event ChallengeHandler ChallengeInitialized;
        public event ChallengeHandler ChallengeAborted;
        public event ChallengeHandler ChallengeReady;
        public event ChallengeHandler ChallengeStarted;
        public event ChallengeHandler ChallengeEnded;
        public event ChallengeHandler ChallengeLeft;
        public event ChallengeHandler ChallengeEntered;

        private GLChallengeFactory m_challengeFactory;
        /// <summary>
        /// Clone of the last ended round. LeaveChallenge sends it with FinishRound for existing
        /// multiplayer challenges and then clears it.
        /// </summary>
        private Round m_bufferedRound;
        
        /// <summary>
        /// Set by SetPlaylist, which stores null when the build fails, or by EnterChallenge.
        /// Cleared by AbortChallenge and LeaveChallenge. Most methods only log a warning while it
        /// is null.
        /// </summary>
        private Challenge m_currentChallenge;
        public Challenge CurrentChallenge
        {
            get { return m_currentChallenge; }
        }

        internal void Awake()
        {
            instance = this;
            // One factory serves every challenge; each CreateChallenge replaces the challenge it
            // holds.
            m_challengeFactory = new GLChallengeFactory();
        }
        
        public void CreateChallenge(Player player1, int challengeMode)
        {
            m_challengeFactory.CreateChallenge(player1, challengeMode);
            // Listeners get the challenge before it has an opponent, a playlist or rounds.
            OnChallengeInitialized(m_challengeFactory.m_challengeOnChain);
        }
        
        public void AbortChallenge()
        {
            // The event carries the factory's challenge, which the factory keeps; only the
            // handler's current challenge is cleared.
            OnChallengeAborted(m_challengeFactory.m_challengeOnChain);
            m_currentChallenge = null;
        }

        public void SetOpponent(Player opponent)
        {
            m_challengeFactory.SetOpponnent(opponent);
        }

        public void SetPlaylist(Playlist playlist)
        {
            m_challengeFactory.SetPlaylist(playlist);
            // ChallengeReady is raised with the factory's challenge whether or not Build
            // succeeded. On failure m_currentChallenge is null, and LoadChallenge then only logs.
            m_currentChallenge = m_challengeFactory.Build();
            OnChallengeReady(m_challengeFactory.m_challengeOnChain);
        }

        public void LoadChallenge()
        {
            if (m_currentChallenge != null)
            {
                try {
                    // The playlist is reloaded by its code. If that throws
                    // PlaylistNotFoundException, no later step runs: no event is raised and no
                    // round is loaded until the caller retries.
                    m_currentChallenge.m_playlist = GLPlaylistsManager.instance.LoadPlaylist(m_currentChallenge.m_playlist.m_code);
                    // Runs after the reload so missing tracks are looked up in the freshly loaded
                    // playlist.
                    RefreshPaths(m_currentChallenge);
                    Round round = m_currentChallenge.m_rounds[m_currentChallenge.m_currentRoundIndex];
                    OnChallengeStarted(m_currentChallenge);
                    // m_currentNumber is the player number; OnRoundEnded uses the same value to
                    // credit the round score.
                    GLRoundHandler.instance.LoadRound(round, m_currentChallenge.m_currentNumber);
                }
                catch(PlaylistNotFoundException)
                {
                    GameManager.instance.LogWarning("CHALLENGE: Playlist " + m_currentChallenge.m_playlist.m_code + " not found. Download first then call this method again.", this);
                }
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: No current challenge. Call enter challenge or initialize a new one first.", this);
            }
        }

        public void StartRound()
        {
            if (m_currentChallenge != null)
            {
                GLRoundHandler.instance.StartRound();
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: No current challenge. Call enter challenge or initialize a new one first.", this);
            }
        }

        public void EnterChallenge(Challenge challenge)
        {
            m_currentChallenge = challenge;
            // Checked in order: the player's own turn makes it ready to play; otherwise an ended
            // challenge is only entered for viewing. In the remaining case the challenge still
            // stays current, and only a warning is logged.
            if (m_currentChallenge.IsMyTurn())
            {
                OnChallengeReady(m_currentChallenge);
            }
            else if (m_currentChallenge.m_ended)
            {
                OnChallengeEntered(m_currentChallenge);
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: You are not able to enter this challenge.", this);
            }
        }

        public void LoadNextRound()
        {
            if (m_currentChallenge != null)
            {
                // Only solo challenges that have not ended continue here; multiplayer ones return
                // silently. The index was already advanced by OnRoundEnded, and the player number
                // is fixed at 1.
                if (!m_currentChallenge.m_gameMode.Equals(ChallengeMode.SOLO) || m_currentChallenge.m_ended) return;
                Round round = m_currentChallenge.m_rounds[m_currentChallenge.m_currentRoundIndex];
                GLRoundHandler.instance.LoadRound(round, 1);
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: No current challenge. Call enter challenge or initialize a new one first.", this);
            }
        }

        public void LeaveChallenge()
        {
            if (m_currentChallenge != null)
            {
                // Only multiplayer challenges with unsent changes talk to the network, and
                // OnRoundEnded marks those changes. A challenge still from the factory is saved
                // whole. An existing one sends the buffered round with the taunt message through
                // FinishRound and then refreshes the profile stats.
                if (m_currentChallenge.IsMultiPlayer() && !m_currentChallenge.m_upToDate)
                {
                    if (m_currentChallenge.m_fromFactory)
                    {
                        GLChallengesNetwork.instance.SaveChallenge(m_currentChallenge, false, delegate(System.Collections.Generic.List<Achievement> achievements)
                        {
                            GLAchievements.instance.UnlockAchievements(achievements);
                        });
                    }
                    else {
                        m_currentChallenge.m_poked = false;
                        GLChallengesNetwork.instance.FinishRound(m_bufferedRound, m_currentChallenge, m_currentChallenge.m_ended, false,
                                                             GLProfileManager.instance.Profile.m_id, m_currentChallenge.m_tauntMessage,
                                                             delegate(System.Collections.Generic.List<Challenge> challenges, System.Collections.Generic.List<long> deletedChallenges, System.Collections.Generic.List<Achievement> achievements, System.Collections.Generic.Dictionary<string, object> stats)
                                                             {
                                                                 GLAchievements.instance.UnlockAchievements(achievements);
                                                                 // Stats values are turned into strings for
                                                                 // RefreshStats, and null values stay null.
                                                                 System.Collections.Generic.Dictionary<string, string> stringStats = System.Linq.Enumerable.ToDictionary(stats, k => k.Key, k => k.Value != null ? k.Value.ToString() : null);
                                                                 GLProfileManager.instance.RefreshStats(stringStats);
                                                             });
                        // Cleared right after the request is made; the callback does not read it.
                        m_bufferedRound = null;
                    }
                    // Marked up to date at once, without waiting for either network callback.
                    m_currentChallenge.m_upToDate = true;
                }
                else
                {
                    m_currentChallenge.m_upToDate = true;
                }
                // The round is unloaded and the event raised before clearing, so listeners still
                // get the challenge.
                GLRoundHandler.instance.UnloadRound();
                OnChallengeLeft(m_currentChallenge);
                m_currentChallenge = null;
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: No current challenge. Call enter challenge or initialize a new one first.", this);
            }
        }

        public void Taunt(string message)
        {
            if (m_currentChallenge != null)
            {
                // With nothing pending, the taunt goes out as its own request and the challenge is
                // left only in its callback. Otherwise the message is stored so LeaveChallenge
                // sends it along with FinishRound.
                if (m_currentChallenge.m_upToDate)
                {
                    GLChallengesNetwork.instance.Taunt(message, m_currentChallenge.m_id, GLProfileManager.instance.Profile.m_id, delegate()
                    {
                        m_currentChallenge.m_tauntMessage = message;
                        this.LeaveChallenge();
                    });
                }
                else
                {
                    m_currentChallenge.m_tauntMessage = message;
                    this.LeaveChallenge();
                }
            }
            else
            {
                GameManager.instance.LogWarning("CHALLENGE: No current challenge. Call enter challenge or initialize a new one first.", this);
            }
        }

        public void LockRound()
        {
            GLRoundHandler.instance.LockRound();
        }

        public void UnlockRound()
        {
            // Only cancels the anti-cheat request through the network; GLRoundHandler is not
            // called.
            GLChallengesNetwork.instance.CancelAntiCheatRequest();
        }

        public void OnRoundEnded(Round round)
        {
            // Passing true lets ChangeRoundState advance the version and the round index, which
            // the lock path does not.
            bool challengeEnded = this.ChangeRoundState(ref round, true);
            m_currentChallenge.AddScoreTo(m_currentChallenge.m_currentNumber, round.GetRoundScoreOf(m_currentChallenge.m_currentNumber));
            // The unsent flag and the cleared taunt message make LeaveChallenge send this round.
            m_currentChallenge.m_upToDate = false;
            m_currentChallenge.m_tauntMessage = string.Empty;
            if(challengeEnded)
            {
                m_currentChallenge.m_ended = true;
                OnChallengeEnded(m_currentChallenge);
            }
            // Built from local time with the current culture's short date and long time formats.
            m_currentChallenge.m_lastUpdate.m_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            // The clone is what LeaveChallenge later sends through FinishRound.
            m_bufferedRound = ObjectCopier.Clone(round);
        }

        public void OnRoundLocked(Round round)
        {
            // The round's turn and closed flag still change, but the challenge's version and round
            // index do not. Existing multiplayer challenges send the round at once with the lock
            // flag set and no callback.
            bool challengeEnded = this.ChangeRoundState(ref round, false);
            if(m_currentChallenge.IsMultiPlayer() && !m_currentChallenge.m_fromFactory)
            {
                GLChallengesNetwork.instance.FinishRound(round, m_currentChallenge, challengeEnded, true, GLProfileManager.instance.Profile.m_id, null, null);
            }
        }

        /// <summary>
        /// In multiplayer a round has two turns: after turn 1 it passes to turn 2, and after turn 2
        /// it closes. Solo rounds close after one play. A closed round advances the index while it
        /// is below 2; at index 2, the third round, the challenge ends. For example, multiplayer at
        /// index 2 and turn 2 closes the round and returns true. The multiplayer version rises on
        /// each call with affectChallenge set.
        /// </summary>
        private bool ChangeRoundState(ref Round round, bool affectChallenge)
        {
            bool challengeEnded = false;
            if(m_currentChallenge.m_gameMode.Equals(ChallengeMode.MULTIPLAYER))
            {
                m_currentChallenge.m_version = !affectChallenge ? m_currentChallenge.m_version : m_currentChallenge.m_version + 1;
                if (round.m_currentTurn.Equals(1))
                {
                    round.m_currentTurn = 2;
                }
                else
                {
                    round.m_closed = true;
                    if (m_currentChallenge.m_currentRoundIndex < 2)
                    {
                        m_currentChallenge.m_currentRoundIndex = !affectChallenge ? m_currentChallenge.m_currentRoundIndex : m_currentChallenge.m_currentRoundIndex + 1;
                    }
                    else
                    {
                        challengeEnded = true;
                    }
                }
            }
            else
            {
                round.m_closed = true;
                if (m_currentChallenge.m_currentRoundIndex < 2)
                {
                    m_currentChallenge.m_currentRoundIndex = !affectChallenge ? m_currentChallenge.m_currentRoundIndex : m_currentChallenge.m_currentRoundIndex + 1;
                }
                else
                {
                    challengeEnded = true;
                }
            }
            return challengeEnded;
        }

        /// <summary>
        /// Fills only questions whose track is null, looking each up in the challenge's playlist by
        /// the song ID that Generate stored in m_trackPath.
        /// </summary>
        private void RefreshPaths(Challenge challenge)
        {
            foreach(Round round in challenge.m_rounds)
            {
                foreach(Question question in round.m_questions)
                {
                    if(question.m_track == null)
                    {
                        question.m_track = challenge.m_playlist.GetTrack(question.m_trackPath);
                    }
                }

            }
        }

        #region Callbacks
        /// <summary>
        /// Each helper raises its event only when there are subscribers, and handlers run
        /// synchronously inside the calling method.
        /// </summary>
        private void OnChallengeInitialized(Challenge challenge)
        {
            if(this.ChallengeInitialized != null)
            {
                this.ChallengeInitialized(challenge);
            }
        }

        private void OnChallengeReady(Challenge challenge)
        {
            if (this.ChallengeReady != null)
            {
                this.ChallengeReady(challenge);
            }
        }

        private void OnChallengeAborted(Challenge challenge)
        {
            if (this.ChallengeAborted != null)
            {
                this.ChallengeAborted(challenge);
            }
        }

        private void OnChallengeStarted(Challenge challenge)
        {
            if (this.ChallengeStarted != null)
            {
                this.ChallengeStarted(challenge);
            }
        }

        private void OnChallengeEnded(Challenge challenge)
        {
            if (this.ChallengeEnded != null)
            {
                this.ChallengeEnded(challenge);
            }
        }

        private void OnChallengeEntered(Challenge challenge)
        {
            if (this.ChallengeEntered != null)
            {
                this.ChallengeEntered(challenge);
            }
        }

        private void OnChallengeLeft(Challenge challenge)
        {
            if (this.ChallengeLeft != null)
            {
                this.ChallengeLeft(challenge);
            }
        }
        #endregion
    }
}
