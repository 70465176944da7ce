/*
 * Runs a single round for one player number as a frame-driven state machine. LoadRound resets the
 * state and loads each question's clip, and StartRound asks the first unanswered question. On each
 * VUpdate frame the handler then either counts down the pause after an answer or times the current
 * question, raising a tick every second. An answer, a time-out or the end of a mini-game writes
 * the score into that player's Answer and starts the pause. After the pause, NextQuestion moves
 * on, or ends the round and tells GLChallengeHandler. LockRound and LockQuestion freeze and
 * release this countdown around an app pause.
 */
using System.IO;
using UnityEngine;
using SOLLETRO;

namespace Quiz.GameLogic.Challenges
{
    /// <summary>
    /// Plays one round for one player: loads the clips, asks each question this player has not
    /// answered, counts its time down and stores the answers. A question lasts until its score
    /// would reach 0 (SCORE_BASE / SCORE_DEFICIT_PER_SECOND seconds); a mini-game lasts as long.
    /// Each answer is followed by a pause of NEXT_QUESTION_DELAY before the next question or the
    /// end of the round.
    /// </summary>
    public class GLRoundHandler : GameBehaviour
    {
        private const string TRACK_EXTENSION = ".mp3";
        /// <summary>
        /// Cast to float so the division keeps its fraction. A correct answer scores SCORE_BASE
        /// minus SCORE_DEFICIT_PER_SECOND times m_elapsed, which reaches 0 exactly at this
        /// duration.
        /// </summary>
        private const float QUESTION_DURATION = (float)ScoreParams.SCORE_BASE / ScoreParams.SCORE_DEFICIT_PER_SECOND;
        private const float TICK_PERIOD = 1f;
        private const float NEXT_QUESTION_DELAY = 2f;
        /// <summary>
        /// The top score handed to every mini-game when it starts.
        /// </summary>
        private const float MINI_MAX_SCORE = 100f;

        /// <summary>
        /// Set in Awake. LockRound and EndRound reach the challenge handler the same way, through
        /// GLChallengeHandler.instance.
        /// </summary>
        public static GLRoundHandler instance;

        public event RoundHandler RoundLoaded;
        public event RoundHandler RoundStarted;
        public event RoundHandler RoundEnded;
        public event QuestionAnsweredHandler QuestionAnswered;
        public event QuestionTickedHandler QuestionTicked;
        public event QuestionHandler QuestionChanged;
        public event QuestionHandler ClipNotFoundError;
        public event MiniScoreChangedHandler MiniScoreChanged;

        private Round m_round;
        private int m_playerNumber;
        /// <summary>
        /// True from StartRound until EndRound or UnloadRound; LockRound does nothing unless it is
        /// set.
        /// </summary>
        private bool m_playing;
        /// <summary>
        /// While set, VUpdate stops all timing, both the question and the pause before the next
        /// one.
        /// </summary>
        private bool m_locked;

        private Question m_currentQuestion;
        private GLMiniChallenge m_currentMini;
        /// <summary>
        /// Seconds since the current question was asked. The score and the time-out are both
        /// computed from it.
        /// </summary>
        private float m_elapsed;
        private float m_tickTime;
        /// <summary>
        /// A value above 0 means an answer was given and the next question is waiting; VUpdate
        /// counts it down.
        /// </summary>
        private float m_nextQuestionTime;

        internal void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Counts the current question down, or the pause before the next one, while the round is
        /// not locked.
        /// </summary>
        internal override void VUpdate()
        {
            base.VUpdate();

            if (m_locked)
                return;

            // The pause branch returns before any question timing, and m_currentQuestion is null
            // during it, so no tick is raised between questions.
            if (m_nextQuestionTime > 0f)
            {
                m_nextQuestionTime -= Time.deltaTime;
                // The frame that takes the counter to 0 or below asks the next question. The
                // overshoot is dropped, and the counter stays at 0 or below until the next answer
                // sets it again.
                if (m_nextQuestionTime <= 0f)
                    NextQuestion();
                return;
            }

            if (m_currentQuestion == null)
                return;

            m_elapsed += Time.deltaTime;
            m_tickTime += Time.deltaTime;

            // The time-out is checked before the tick, so no tick reports a remaining time of 0 or
            // less.
            if (m_elapsed >= QUESTION_DURATION)
            {
                TimeOut();
            }
            else if (m_tickTime >= TICK_PERIOD)
            {
                // Subtracting instead of zeroing keeps ticks on whole seconds when frames
                // overshoot. With frames of 0.4 s, m_tickTime goes 0.4, 0.8, 1.2, a tick fires and
                // 0.2 carries over.
                m_tickTime -= TICK_PERIOD;
                OnQuestionTicked(QUESTION_DURATION - m_elapsed, TICK_PERIOD);
            }
        }

        public void LoadRound(Round round, int playerNumber)
        {
            // Clears anything left from a previous round, including a running mini-game and a
            // pending pause.
            UnloadRound();
            m_round = round;
            m_playerNumber = playerNumber;

            foreach (Question question in round.m_questions)
            {
                // Mini-game questions have no clip to load.
                if (question.IsAMiniChallenge())
                    continue;

                question.m_clip = LoadClip(question.m_track);
                // A missing clip raises ClipNotFoundError, but the round still loads and the
                // question stays in it.
                if (question.m_clip == null)
                    OnClipNotFoundError(question);
            }

            OnRoundLoaded(round);
        }

        public void StartRound()
        {
            m_playing = true;
            OnRoundStarted(m_round);
            // Needs m_round, so StartRound must follow LoadRound.
            NextQuestion();
        }

        public void UnloadRound()
        {
            // Cancels a pending pause, so a countdown left from the old round cannot call
            // NextQuestion once m_round is null.
            m_nextQuestionTime = 0f;
            StopMini();
            m_currentQuestion = null;
            m_round = null;
            m_playing = false;
            m_locked = false;
        }

        /// <summary>
        /// The app is paused: the countdown stops and a copy of the round is handed to the
        /// challenge handler, so the live round keeps its turn.
        /// </summary>
        public void LockRound()
        {
            // Ignored outside play, for example before StartRound or after the round ended.
            if (!m_playing)
                return;

            m_locked = true;
            GLChallengeHandler.instance.OnRoundLocked(ObjectCopier.Clone(m_round));
        }

        /// <summary>
        /// The app is back: the running question ends as a time-out would.
        /// </summary>
        public void LockQuestion()
        {
            // Clears the lock first, so VUpdate runs again. If the app was paused between
            // questions, the waiting pause simply resumes.
            m_locked = false;
            if (m_currentQuestion != null)
                TimeOut();
        }

        public void AnswerCurrentQuestion(string answer)
        {
            // Ignored when no question is running (for example during the pause) and for
            // mini-games, which end only through TimeOut.
            if (m_currentQuestion == null || m_currentQuestion.IsAMiniChallenge())
                return;

            // An ordinal, case-sensitive comparison; answer must not be null. The empty answer
            // from a time-out matches only an empty m_answer.
            bool success = answer.Equals(m_currentQuestion.m_answer);
            // Had SCORE_BASE been 1000 with a deficit of 100 per second, a right answer after 2.5
            // s would score 750. The score is not negative, because VUpdate times the question out
            // as soon as m_elapsed reaches the duration.
            int score = success ? Mathf.RoundToInt(ScoreParams.SCORE_BASE - ScoreParams.SCORE_DEFICIT_PER_SECOND * m_elapsed) : 0;
            EndQuestion(false, success, score, answer);
        }

        public void MiniTap()
        {
            // Tap and shake both send the mini-game its input without a value. Input that arrives
            // when no mini-game is running is dropped.
            if (m_currentMini != null)
                m_currentMini.VProcessInput();
        }

        public void MiniShake()
        {
            if (m_currentMini != null)
                m_currentMini.VProcessInput();
        }

        public void MiniSwipe(float value)
        {
            // Swipe and yell pass their amount through to the mini-game.
            if (m_currentMini != null)
                m_currentMini.VProcessInput(value);
        }

        public void MiniYell(float value)
        {
            if (m_currentMini != null)
                m_currentMini.VProcessInput(value);
        }

        /// <summary>
        /// A built-in track is a Resources path; a downloaded one is a file path without its
        /// extension.
        /// </summary>
        private AudioClip LoadClip(Track track)
        {
            // A null track gives a null clip, which LoadRound reports as ClipNotFoundError.
            if (track == null)
                return null;

            if (track.m_local)
                return Resources.Load<AudioClip>(track.m_path);

            string path = track.m_path + TRACK_EXTENSION;
            // Checked with File.Exists first, so a missing download gives null instead of a failed
            // load.
            return File.Exists(path) ? new WWW("file://" + path).audioClip : null;
        }

        /// <summary>
        /// Asks the first question this player has not answered, or ends the round.
        /// </summary>
        private void NextQuestion()
        {
            // Scans from the start each time and takes questions in list order. A round that
            // already holds some of this player's answers resumes at the first unanswered
            // question.
            foreach (Question question in m_round.m_questions)
            {
                if (!question.HasBeenAnsweredBy(m_playerNumber))
                {
                    m_currentQuestion = question;
                    // Both timers restart for every question.
                    m_elapsed = 0f;
                    m_tickTime = 0f;
                    OnQuestionChanged(question);
                    // The mini-game starts after QuestionChanged, so listeners learn of the new
                    // question first.
                    if (question.IsAMiniChallenge())
                        StartMini(question.m_type);
                    // The first tick carries the full duration straight away, so a display can
                    // show it before the first second passes.
                    OnQuestionTicked(QUESTION_DURATION, TICK_PERIOD);
                    return;
                }
            }

            EndRound();
        }

        private void StartMini(string type)
        {
            // type must be one of the four cases here; m_currentMini is then used right away.
            switch (type)
            {
            case MiniChallengeType.TAPTAP:
                m_currentMini = new GLMiniTaptap();
                break;
            case MiniChallengeType.YELL:
                m_currentMini = new GLMiniYell();
                break;
            case MiniChallengeType.SHAKE:
                m_currentMini = new GLMiniShake();
                break;
            case MiniChallengeType.SWIPE:
                m_currentMini = new GLMiniSwipe();
                break;
            }

            // Re-raises the mini-game's score changes as this handler's MiniScoreChanged. StopMini
            // removes the subscription.
            m_currentMini.MiniScoreChanged += OnMiniScoreChanged;
            // A mini-game gets the same time as a question and is ended by TimeOut.
            m_currentMini.VStartMiniChallenge(QUESTION_DURATION, MINI_MAX_SCORE);
        }

        private void StopMini()
        {
            if (m_currentMini == null)
                return;

            m_currentMini.VStopMiniChallenge();
            // Unsubscribed, so a mini-game that has been stopped can no longer reach this
            // handler's listeners.
            m_currentMini.MiniScoreChanged -= OnMiniScoreChanged;
            m_currentMini = null;
        }

        /// <summary>
        /// A question runs out with an empty answer; a mini-game ends with its score.
        /// </summary>
        private void TimeOut()
        {
            if (m_currentQuestion.IsAMiniChallenge())
            {
                // Rounded up as the view shows it.
                int score = Mathf.CeilToInt(m_currentMini.VGetFinalScore());
                // Any positive score counts as success. A final score of 0.2 rounds up to 1 and
                // succeeds; only exactly 0 fails. The given answer is empty.
                EndQuestion(true, score > 0, score, string.Empty);
            }
            else
            {
                AnswerCurrentQuestion(string.Empty);
            }
        }

        private void EndQuestion(bool miniChallenge, bool success, int score, string givenAnswer)
        {
            Question question = m_currentQuestion;
            // The score lands in the Answer object this question holds for the player, not in a
            // copy.
            Answer answer = question.GetAnswerOf(m_playerNumber);
            answer.m_givenAnswer = givenAnswer;
            answer.m_score = score;

            StopMini();
            // Cleared before QuestionAnswered is raised, so a listener that answers again is
            // ignored.
            m_currentQuestion = null;
            OnQuestionAnswered(miniChallenge, success, score, givenAnswer, question.m_answer);

            // Starts the pause; VUpdate calls NextQuestion when it runs out.
            m_nextQuestionTime = NEXT_QUESTION_DELAY;
        }

        private void EndRound()
        {
            m_playing = false;
            Round round = m_round;
            // The challenge handler is told before the RoundEnded listeners hear of it.
            GLChallengeHandler.instance.OnRoundEnded(round);
            OnRoundEnded(round);
        }

        #region Callbacks
        /// <summary>
        /// Each of these methods raises its event only when it has subscribers, because invoking a
        /// null event throws.
        /// </summary>
        private void OnRoundLoaded(Round round)
        {
            if (RoundLoaded != null)
                RoundLoaded(round);
        }

        private void OnRoundStarted(Round round)
        {
            if (RoundStarted != null)
                RoundStarted(round);
        }

        private void OnRoundEnded(Round round)
        {
            if (RoundEnded != null)
                RoundEnded(round);
        }

        private void OnQuestionAnswered(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer)
        {
            if (QuestionAnswered != null)
                QuestionAnswered(miniChallenge, success, score, givenAnswer, trueAnswer);
        }

        private void OnQuestionTicked(float time, float frequency)
        {
            if (QuestionTicked != null)
                QuestionTicked(time, frequency);
        }

        private void OnQuestionChanged(Question question)
        {
            if (QuestionChanged != null)
                QuestionChanged(question);
        }

        private void OnClipNotFoundError(Question question)
        {
            if (ClipNotFoundError != null)
                ClipNotFoundError(question);
        }

        private void OnMiniScoreChanged(string miniChallengeType, float currentScore)
        {
            if (MiniScoreChanged != null)
                MiniScoreChanged(miniChallengeType, currentScore);
        }
        #endregion
    }
}
