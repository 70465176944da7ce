/*
 * Each tap while active increments a counter and sets the score to count × 1.4; ten taps give 14,
 * clamped to the cap.
 */
namespace Quiz.GameLogic.Challenges
{
    public class GLMiniTaptap : GLMiniChallenge
    {
        private const float SCORE_PER_TAP = 1.4f;

        private int m_tapCount;

        protected override string Type
        {
            get { return MiniChallengeType.TAPTAP; }
        }

        public override void VStartMiniChallenge(float duration, float maxScore)
        {
            base.VStartMiniChallenge(duration, maxScore);
            this.m_tapCount = 0;
        }

        public override void VProcessInput()
        {
            base.VProcessInput();
            if (!this.m_active)
                return;
            this.Score = ++this.m_tapCount * SCORE_PER_TAP;
        }
    }
}
