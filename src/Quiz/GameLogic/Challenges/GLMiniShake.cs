/*
 * Scores shaking in windows of 0.1 seconds. Each shake adds to a counter capped at RoundToInt(16 ×
 * 0.1) = 2. A window is only closed and scored when a shake arrives at least 0.1 seconds after it
 * opened.
 */
using UnityEngine;

namespace Quiz.GameLogic.Challenges
{
    public class GLMiniShake : GLMiniChallenge
    {
        private const float MAX_SCORE_PER_SECOND = 15.0f;
        private const int MAX_SHAKE_PER_SECONDS = 16;
        private const float CHECK_FREQUENCY_IN_SECONDS = 0.1f;

        private int m_currentShakeCount;
        private float m_windowStart;

        protected override string Type
        {
            get { return MiniChallengeType.SHAKE; }
        }

        public override void VStartMiniChallenge(float duration, float maxScore)
        {
            base.VStartMiniChallenge(duration, maxScore);
            this.ResetParameters();
        }

        public override void VProcessInput()
        {
            base.VProcessInput();
            if (!this.m_active)
                return;

            // The counter is incremented before scoring, so a window being scored always holds at
            // least one shake.
            m_currentShakeCount = Mathf.Clamp(this.m_currentShakeCount + 1, 0, Mathf.RoundToInt((float)GLMiniShake.MAX_SHAKE_PER_SECONDS * GLMiniShake.CHECK_FREQUENCY_IN_SECONDS));

            if (Time.time - CHECK_FREQUENCY_IN_SECONDS >= this.m_windowStart)
                this.ComputeScore();
        }

        private void ComputeScore()
        {
            // Count 1 gives RoundToInt(1 / 1.6) = 1 and count 2 gives RoundToInt(1.25) = 1, so
            // every scored window adds 15 × 0.1 × 1 = 1.5 points.
            this.Score += GLMiniShake.MAX_SCORE_PER_SECOND * GLMiniShake.CHECK_FREQUENCY_IN_SECONDS * Mathf.RoundToInt((float)this.m_currentShakeCount / ((float)GLMiniShake.MAX_SHAKE_PER_SECONDS * GLMiniShake.CHECK_FREQUENCY_IN_SECONDS));
            this.ResetParameters();
        }

        private void ResetParameters()
        {
            this.m_windowStart = Time.time;
            this.m_currentShakeCount = 0;
        }
    }
}
