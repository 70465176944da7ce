/*
 * Adds each reported distance to a running total and sets the score to total × 20. For example,
 * 2.5 gives 50, before the clamp to the cap.
 */
namespace Quiz.GameLogic.Challenges
{
    public class GLMiniSwipe : GLMiniChallenge
    {
        private const float SCORE_PER_METER = 20.0f;

        private float m_meterCount;

        protected override string Type
        {
            get { return MiniChallengeType.SWIPE; }
        }

        public override void VStartMiniChallenge(float duration, float maxScore)
        {
            base.VStartMiniChallenge(duration, maxScore);
            m_meterCount = 0;
        }

        public override void VProcessInput(float value)
        {
            base.VProcessInput(value);
            if (!this.m_active)
                return;
            // Negative values shrink the total, so the score can go down.
            m_meterCount += value;
            Score = m_meterCount * SCORE_PER_METER;
        }
    }
}
