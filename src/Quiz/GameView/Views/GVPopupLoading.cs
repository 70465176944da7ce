using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameView.Views
{
    // This popup is in charge of locking the ui while the game is waiting for a server response
    public class GVPopupLoading : GVPopup
    {
        // Inspector fields
        const string KEY_MESSAGE = "global.action";

        // Private members
        private tk2dTextMeshLocalized m_action;

        /// <summary>
        /// Time.time when the popup was shown, or -1 while it is hidden; the update check treats -1
        /// as "not counting".
        /// </summary>
        private float m_openedAt;

        private string m_actionValue;

        // Using a string to pass message values to be able to use APIs right away (no enum convertion)
        public string Action
        {
            get { return m_actionValue; }
            // With value "login" the label key becomes "global.action.login"; setting this before
            // references are fetched would dereference a null label.
            set { m_actionValue = value; m_action.LocalizedKey = KEY_MESSAGE + "." + value; }
        }

        const float MAX_TIME = 45.0f;

        #region GameBehaviour functions

        internal override void VAwake()
        {
            base.VAwake();

            m_openedAt = -1.0f;
            m_actionValue = string.Empty;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_action = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Action").gameObject);
        }

        internal override void VUpdate()
        {
            base.VUpdate();

            // Closes whatever popup is active, not necessarily this one, once 45 seconds have
            // passed since VShow.
            if (m_openedAt != -1.0f &&
                    Time.time - MAX_TIME >= m_openedAt)
                GVPopupsManager.instance.HideActivePopup();
        }

        #endregion

        #region GVPopup functions

        public override void VShow()
        {
            base.VShow();

            m_openedAt = Time.time;
        }

        public override void VHide(bool animate)
        {
            base.VHide(animate);

            m_openedAt = -1.0f;
        }

        #endregion
    }
}
