/*
 * Lets the player type a taunt, shows how many characters remain, and checks the text before
 * sending it. Each frame the remaining count is redrawn from the input length. Showing the view
 * clears the field. Sending runs the checks in a fixed order and reports the first failure through
 * FormError as a localization key. Only text that passes every check is raised through
 * SentTauntAction.
 */
namespace Quiz.GameView.Views
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class GVViewChallengeTaunt : GVView
    {
        private tk2dUITextInput m_tauntMessage;
        private tk2dTextMesh m_charsLeftText;

        public event FormErrorHandler FormError;

        public event SendTauntActionHandler SentTauntAction;

        private const int MAX_TAUNT_CHARS = 70;

        private const string ERROR_EMPTY = "form.error.empty";
        private const string ERROR_INVALID_CHAR_BACKSLASH = "form.error.invalidCharBackSlash";
        private const string ERROR_INVALID_CHAR_DOUBLEQUOTE = "form.error.invalidCharDoubleQuote";

        private const string KEY_CHARS_LEFT = "taunt.charsleft";

        protected override void VGetReferences()
        {
            base.VGetReferences();
            this.m_tauntMessage = base.transform.Find("Layout/Content/Textfield").gameObject.GetComponent<tk2dUITextInput>();
            this.m_charsLeftText = base.transform.Find("Layout/Content/Chars left").gameObject.GetComponent<tk2dTextMesh>();
        }

        /// <summary>
        /// Recomputed every frame from the input length, with no clamping. "hello" gives 65, and
        /// input longer than 70 characters gives a negative count.
        /// </summary>
        internal override void VUpdate()
        {
            base.VUpdate();
            int charsLeft = MAX_TAUNT_CHARS - this.m_tauntMessage.Text.Length;
            this.m_charsLeftText.text = charsLeft + " " + SOLLETRO.Localization.Localize.instance.ThatString(KEY_CHARS_LEFT);
        }

        public override void VShow()
        {
            base.VShow();
            // Clearing on every show means a half-typed taunt is dropped when the view is left and
            // reopened.
            this.m_tauntMessage.Text = string.Empty;
            this.OnTextChange();
        }

        private void OnFormError(string localizedKey)
        {
            if(this.FormError != null) {
                this.FormError(localizedKey);
            }
        }

        private void OnSentTauntAction(string taunt)
        {
            if (this.SentTauntAction != null) {
                this.SentTauntAction(taunt);
            }
        }

        private void OnTextChange()
        {

        }

        /// <summary>
        /// Checks run in order: empty, then backslash, then double quote. Each failure raises one
        /// error key and stops. Whitespace-only text passes the empty check, and length is not
        /// checked here. Text that passes is sent unchanged.
        /// </summary>
        private void ACT_SendTaunt()
        {
            string taunt = this.m_tauntMessage.Text;

            if (taunt.Equals(string.Empty)) {
                this.OnFormError(ERROR_EMPTY);
                return;
            }

            if (taunt.Contains("\\")) {
                this.OnFormError(ERROR_INVALID_CHAR_BACKSLASH);
                return;
            }

            if (taunt.Contains("\"")) {
                this.OnFormError(ERROR_INVALID_CHAR_DOUBLEQUOTE);
                return;
            }

            this.OnSentTauntAction(taunt);
        }

        /// <summary>
        /// Returning is left to GVViewsManager, which decides the previous view.
        /// </summary>
        private void ACT_Back()
        {
            GVViewsManager.instance.Back();
        }

        public delegate void SendTauntActionHandler(string taunt);

        public delegate void FormErrorHandler(string errorLocalizedKey);
    }
}
