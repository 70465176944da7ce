using SOLLETRO;
using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// Popup in charge of the Tap mini-Game
    /// 
    /// Mecanism : the player have to tap the screen with the thumb as fast as possible, trying to punch the opponent to lower his life bar.
    /// </summary>
	public class GVPopupMiniChallengeTap : GVPopupMiniChallengeAbstract
    {
        const string KEY_PUNCH = "Punch";
        const string KEY_KO = "KO";

        // Private members
        private tk2dClippedSprite m_lifeBar;

        public event ActionPerformedHandler TapAction;

        #region GameBehaviour functions

        internal override void VAwake()
        {
            base.VAwake();

            m_miniChallengeKey = MiniChallengeType.TAPTAP;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_lifeBar = GameObjectUtils.GetComponent<tk2dClippedSprite>(transform.Find("Content/Players/Opponent/Lifebar/Life").gameObject);
        }

        #endregion

        #region GVPopup functions

        public override void VShow()
        {
            base.VShow();

            m_lifeBar.ClipRect = new Rect(0f, 0f, 1f, 1f);
            m_animator.ResetTrigger(KEY_KO);
            m_animator.ResetTrigger(KEY_PUNCH);
        }

        #endregion

        protected override void VOnScoreChanged(int score)
        {
            base.VOnScoreChanged(score);

            // The life bar shrinks as the score grows: score 25 shows 75% of the bar; scores above
            // 100 give a negative width.
            m_lifeBar.ClipRect = new Rect(0f, 0f, 1f - score / 100f, 1f);

            // KO triggers only at exactly 100.
            if (score.Equals(100))
                m_animator.SetTrigger(KEY_KO);
        }

        void ACT_Tap()
        {
            if (m_active)
            {
                // Taps after the score is shown are ignored because VShowScore clears m_active.
                m_animator.SetTrigger(KEY_PUNCH);

                if (TapAction != null)
                    TapAction();
            }
        }
    }
}
