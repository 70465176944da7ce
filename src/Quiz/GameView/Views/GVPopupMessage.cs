/*
 * Shows a localized message popup in one of three layouts: a single OK button, a yes/no
 * confirmation, or a confirmation with a text input field. Callers set WaitingAction, add optional
 * arguments with AddArg, choose a message key through one of the SetMessage overloads, and set
 * Mode to toggle the containers. The button callbacks end the interaction. In confirm mode
 * ACT_Confirm raises ConfirmAction with the action and its arguments, and in input mode it raises
 * ValidateInputAction with the typed text. ACT_Cancel and ACT_OK close the popup through
 * GVPopupsManager.
 */
using SOLLETRO;
using SOLLETRO.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// Displays a message to the player.
    /// </summary>
    public class GVPopupMessage : GVPopup
    {
        // Constants
        public const int MODE_CONFIRM = 0;
        /// <summary>
        /// Modes are plain ints. Mode changes the layout only for 0, 1 and 2, and ACT_Confirm uses
        /// the stored mode to choose which event to raise.
        /// </summary>
        public const int MODE_MESSAGE = 1;
        public const int MODE_INPUT = 2;

        // Inspector fields
        private const string KEY_MESSAGE = "global.message";
        private const string KEY_CONFIRM_BASE = "popup.confirm";
        private const string KEY_CANCEL_BASE = "popup.cancel";

        // Private members
        private string m_confirmAction;

        private tk2dTextMeshLocalized m_message;
        private tk2dTextMeshLocalized m_confirmLabel;
        private tk2dTextMeshLocalized m_cancelLabel;

        private GameObject m_okContainer;
        private GameObject m_confirmContainer;

        /// <summary>
        /// Named arguments collected by AddArg and passed unchanged to ConfirmAction handlers. They
        /// are cleared at the end of ACT_Confirm.
        /// </summary>
        private Dictionary<string, string> m_confirmArgs;

        private tk2dUITextInput m_inputText;
        private int m_mode;

        /// <summary>
        /// Raised by ACT_Confirm only while the mode is MODE_CONFIRM.
        /// </summary>
        public event ConfirmActionHandler ConfirmAction;
        /// <summary>
        /// Raised by ACT_Confirm only while the mode is MODE_INPUT, carrying the text typed in the
        /// input field.
        /// </summary>
        public event ValidateInputActionHandler ValidateInputAction;

        #region GameBehaviour functions

        internal override void VAwake()
        {
            base.VAwake();

            m_confirmAction = string.Empty;
            m_confirmArgs = new Dictionary<string, string>();
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_message = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Message").gameObject);
            m_confirmLabel = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Confirmation/Button Yes container/Background/Label").gameObject);
            m_cancelLabel = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Confirmation/Button No container/Background/Label").gameObject);
            m_okContainer = transform.Find("Content/Button OK container").gameObject;
            m_confirmContainer = transform.Find("Content/Confirmation").gameObject;
            m_inputText = GameObjectUtils.GetComponent<tk2dUITextInput>(transform.Find("Content/Input").gameObject);
        }

        internal override void VStart()
        {
            base.VStart();

            // Every popup starts in the OK layout, so a caller that wants confirmation or input
            // must set Mode after start.
            Mode = MODE_MESSAGE;
        }

        #endregion

        /// <summary>
        /// Sets the key of the action to wait for
        /// </summary>
        public string WaitingAction
        {
            get { return m_confirmAction; }
            // The setter also relabels both buttons: the value "quit" gives the keys
            // "popup.confirm.quit" and "popup.cancel.quit". ACT_Confirm and ACT_Cancel later reset
            // the stored action to empty without relabeling.
            set
            {
                m_confirmAction = value;
                m_confirmLabel.LocalizedKey = KEY_CONFIRM_BASE + "." + m_confirmAction;
                m_cancelLabel.LocalizedKey = KEY_CANCEL_BASE + "." + m_confirmAction;
            }
        }

        /// <summary>
        /// Sets the Mode of the popup : YesNo, Ok or Input
        /// </summary>
        public int Mode
        {
            // Write-only. Any other value is still stored, which makes ACT_Confirm raise no event,
            // but the current layout stays as it was.
            set
            {
                m_mode = value;
                if (value.Equals(MODE_CONFIRM))
                    SetupConfirm();
                else if (value.Equals(MODE_MESSAGE))
                    SetupOk();
                else if (value.Equals(MODE_INPUT))
                    SetupInput();
            }
        }

        /// <summary>
        /// Add an argument to fill out parts of the label of the popup text
        /// </summary>
        public void AddArg(string key, string arg)
        {
            // A repeated key replaces the earlier argument instead of throwing, as Dictionary.Add
            // alone would.
            if (m_confirmArgs.ContainsKey(key))
                m_confirmArgs[key] = arg;
            else
                m_confirmArgs.Add(key, arg);
        }

        private void SetupConfirm()
        {
            m_okContainer.SetActive(false);
            m_confirmContainer.SetActive(true);
            m_inputText.gameObject.SetActive(false);
            // The message sits at y 0.4 when only buttons are shown. SetupInput raises it to 1.0
            // to make room for the text field.
            m_message.transform.localPosition = new Vector3(0.0f, 0.4f, 0.0f);
        }

        private void SetupOk()
        {
            m_okContainer.SetActive(true);
            m_confirmContainer.SetActive(false);
            m_inputText.gameObject.SetActive(false);
            m_message.transform.localPosition = new Vector3(0.0f, 0.4f, 0.0f);
        }

        private void SetupInput()
        {
            m_okContainer.SetActive(false);
            // Input mode reuses the yes/no confirmation buttons and adds the text field.
            m_confirmContainer.SetActive(true);
            m_inputText.gameObject.SetActive(true);
            m_message.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
        }

        /// <summary>
        /// Sets the message resource key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="messageType"></param>
        public void SetMessage(string key, string messageType)
        {
            m_message.LocalizedKey = key;
        }

        public void SetMessage(string key, int min, int max)
        {
            // Random.Range with ints excludes its upper bound, hence max + 1. With min 1 and max
            // 3, the key gets suffix .1, .2 or .3 at random.
            m_message.LocalizedKey = key + "." + Random.Range(min, max + 1);
        }

        public void SetMessage(int code, string messageType)
        {
            // nbLabels is the number of alternative wordings for the error code; -1 means a single
            // key with no variant suffix.
            int nbLabels = -1;
            switch (code)
            {
                case ErrorCode.DATABASE_ERROR:
                    // A database error is shown with the wording of a malformed answer, so the
                    // code used in the key is replaced.
                    code = ErrorCode.ANSWER_MALFORMED;
                    nbLabels = 2;
                    break;
                case ErrorCode.ANSWER_MALFORMED:
                    nbLabels = 2;
                    break;
                case ErrorCode.DATA_INCORRECT:
                    nbLabels = 2;
                    break;
                case ErrorCode.REQUEST_TIMEOUT:
                    nbLabels = 6;
                    break;
                case ErrorCode.UNKNOW:
                    nbLabels = 2;
                    break;
                case ErrorCode.HOST_UNREACHABLE:
                    nbLabels = 4;
                    break;
                case ErrorCode.CLIP_NOT_FOUND:
                    nbLabels = 6;
                    break;
                default:
                    nbLabels = -1;
                    break;
            }

            // Keys follow global.message.<messageType>.<code>, optionally followed by .<variant>.
            // For REQUEST_TIMEOUT with MessType.ERROR, the variant is picked at random from 1 to
            // 6. A code with no case here gets no variant part.
            m_message.LocalizedKey = KEY_MESSAGE + "." + messageType + "." + code + (!nbLabels.Equals(-1) ? "." + Random.Range(1, nbLabels + 1) : string.Empty);
        }

        #region Actions

        private void ACT_Confirm()
        {
            // Dispatch follows the mode that was set last. In MODE_MESSAGE, or with no subscriber,
            // confirming only resets state. The popup is not hidden here.
            if (m_mode.Equals(MODE_CONFIRM) &&
                    ConfirmAction != null)
                ConfirmAction(m_confirmAction, m_confirmArgs);
            else if (m_mode.Equals(MODE_INPUT) &&
                    ValidateInputAction != null)
                ValidateInputAction(m_confirmAction, m_inputText.Text);

            // State is reset only after the event, so handlers still see the action, the arguments
            // and the typed text.
            m_inputText.Text = string.Empty;
            m_confirmAction = string.Empty;
            m_confirmArgs.Clear();
        }

        private void ACT_Cancel()
        {
            // Cancel raises no event; it clears the typed text and the action before closing.
            m_inputText.Text = string.Empty;
            m_confirmAction = string.Empty;

            GVPopupsManager.instance.HideActivePopup();
        }

        private void ACT_OK()
        {
            GVPopupsManager.instance.HideActivePopup();
        }

        #endregion

        public delegate void ConfirmActionHandler(string action, Dictionary<string, string> args);
        public delegate void ValidateInputActionHandler(string action, string value);
    }

    /// <summary>
    /// String values used as the messageType segment of the message keys built by SetMessage.
    /// </summary>
    public class MessType
    {
        public const string ERROR = "error";
        public const string SUCCESS = "success";
    }
}
