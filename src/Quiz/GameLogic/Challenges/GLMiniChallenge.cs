/*
 * Base class for short input-driven mini-games. Starting one zeroes the score, stores the duration
 * and the score cap, and marks it active. Subclasses turn raw input into Score, and every write to
 * Score is clamped to between 0 and the cap and raises MiniScoreChanged with the subclass's Type.
 */
using UnityEngine;

/// <summary>
/// String identifiers for the mini-game kinds; each subclass's Type returns one of them, and it is
/// passed along with every score-change event.
/// </summary>
public class MiniChallengeType
{
    public const string BASE    = "base";
    public const string TAPTAP  = "taptap";
    public const string YELL    = "yell";
    public const string SHAKE   = "shake";
    public const string SWIPE   = "swipe";
}

namespace Quiz.GameLogic.Challenges
{
    public abstract class GLMiniChallenge
    {
        protected float     m_duration;
        protected float     m_currentScore;
        protected float     m_maxScore;
        protected string    m_type;

        protected bool      m_active;

        protected abstract string Type
        {
            get;
        }

        public event MiniScoreChangedHandler MiniScoreChanged;
        public bool IsActive
        {
            get { return m_active; }
        }

        protected float Score
        {
            get { return this.m_currentScore; }
            set { this.m_currentScore = ClampScore(value); OnScoreChanged(Type, Score); }
        }

        public virtual void VStartMiniChallenge(float duration, float maxScore)
        {
            // Zeroed before the new cap is stored, so the clamp uses the previous cap; 0 still
            // stays 0. This also raises a score-changed event with 0.
            this.Score = 0;

            this.m_duration = duration;
            this.m_maxScore = maxScore;

            this.m_active = true;
        }

        /// <summary>
        /// Returning here does not stop an override, so each subclass repeats the m_active check
        /// after calling base.
        /// </summary>
        public virtual void VProcessInput()
        {
            if (!this.m_active)
                return;
        }

        public virtual void VProcessInput(float value)
        {
            if (!this.m_active)
                return;
        }

        public virtual void VProcessInput(int value)
        {
            if (!this.m_active)
                return;
        }

        public virtual void VStopMiniChallenge()
        {
            this.m_active = false;
        }

        public virtual float VGetFinalScore()
        {
            return this.Score;
        }

        /// <summary>
        /// With a cap of 100, a value of 120 becomes 100 and -5 becomes 0.
        /// </summary>
        protected float ClampScore(float score)
        {
            return Mathf.Clamp(score, 0, this.m_maxScore);
        }

        private void OnScoreChanged(string type, float score)
        {
            if (this.MiniScoreChanged != null)
            {
                this.MiniScoreChanged(type, score);
            }
        }
    }
}
