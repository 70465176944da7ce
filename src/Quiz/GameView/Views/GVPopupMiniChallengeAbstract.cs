/*
 * Base for mini-challenge popups. Showing resets the displayed score to zero and marks the
 * challenge active, and subclasses read m_active to gate their input and events. The Score setter
 * writes the number and calls VOnScoreChanged so subclasses can react. VShowScore ends the
 * challenge, plays the score animation and picks a cheer key based on the displayed score.
 */
using SOLLETRO;
using SOLLETRO.Utils;
using Lib.Utils.Timer;
using UnityEngine;

namespace Quiz.GameView.Views
{
    public abstract class GVPopupMiniChallengeAbstract : GVPopup
    {
        // Inspector fields
        private const string KEY_HIGH_BASE = "popup.minigame.score.high.";
        private const string KEY_LOW = "popup.minigame.score.low";
        private const string KEY_SHOW_SCORE = "Show score";

        // Private members
        private tk2dTextMeshLocalized m_cheers;
        protected string m_miniChallengeKey;
        /// <summary>
        /// True from VShow until VShowScore; subclasses ignore input while it is false.
        /// </summary>
        protected bool m_active;

        private tk2dTextMesh m_score;
        public virtual int Score
        {
            // Score is write-only, and the label text is its only store. VShowScore parses that
            // text back into a number.
            set { m_score.text = value.ToString(); VOnScoreChanged(value); }
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_score = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Content/Score/Background/Number").gameObject);
            m_cheers = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Score Title").gameObject);
        }

        #region GVPopup functions

        public override void VShow()
        {
            base.VShow();

            Score = 0;
            m_active = true;
        }

        public virtual void VShowScore()
        {
            m_animator.SetTrigger(KEY_SHOW_SCORE);
            m_active = false;

            int score = int.Parse(m_score.text);

            // A score of 50 or more shows the cheer built from KEY_HIGH_BASE plus the subclass's
            // m_miniChallengeKey. Any lower score uses the single shared low key.
            if (score >= 50)
                m_cheers.LocalizedKey = KEY_HIGH_BASE + m_miniChallengeKey;
            else
                m_cheers.LocalizedKey = KEY_LOW;
        }

        #endregion

        protected virtual void VOnScoreChanged(int score)
        {
        }
    }
}
