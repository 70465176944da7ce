/*
 * Adds points for each input sample above 0.2. The points are 2 × force, where force is
 * 20·log10(value / 0.4) clamped to between 1 and 12.
 */
using UnityEngine;

namespace Quiz.GameLogic.Challenges
{
    public class GLMiniYell : GLMiniChallenge
    {
        private const float RMS_THRESHOLD       = 0.20f;
        private const float MULTIPLIER_FORCE    = 0.4f;
        private const float RMS_TOP             = 0.8f;
        private const float SCORE_INCREMENT     = 2;

        protected override string Type
        {
            get { return MiniChallengeType.YELL; }
        }

        public override void VProcessInput(float value)
        {
            base.VProcessInput(value);
            if (!this.m_active)
                return;

            if (value > RMS_THRESHOLD)
            {
                // A value of 0.8 gives 20·log10(2) ≈ 6.02, about 12 points; 0.3 gives a negative
                // log, which is clamped to 1, so 2 points.
                float force = Mathf.Clamp(20 * Mathf.Log10(value / MULTIPLIER_FORCE), 1, 12);
                this.Score += force * SCORE_INCREMENT;
            }
        }
    }
}
