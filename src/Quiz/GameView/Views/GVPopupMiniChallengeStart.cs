using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// Notice for challenges description
    /// </summary>
    public class GVPopupMiniChallengeStart : GVPopup
    {
        // Inspector fields
        private const string BASE_TITLE = "popup.minigame.title.";
        private const string BASE_INSTRUCTIONS = "popup.minigame.instructions.";

        // Private members
        private tk2dTextMeshLocalized m_title;

        private tk2dTextMeshLocalized m_instructions;

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_title = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Title").gameObject);
            m_instructions = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Instructions").gameObject);
        }

        /// <summary>
        /// Setups the popup for a certain type of mini-challenges
        /// </summary>
        /// <param name="miniChallengeType"></param>
        public void Setup(string miniChallengeType)
        {
            // Both keys are suffixed with the same type, e.g. "shake" gives
            // "popup.minigame.title.shake".
            m_title.LocalizedKey = BASE_TITLE + miniChallengeType;
            m_instructions.LocalizedKey = BASE_INSTRUCTIONS + miniChallengeType;
        }
    }
}
