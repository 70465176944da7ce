/*
 * Holds every popup found among this object's children, keyed by its m_key, and shows one at a
 * time at m_showPosition. At awake it registers, initializes and hides each popup, and other code
 * reaches the manager through the static instance. Showing a popup closes the current one, dims
 * the screen with the background unless the key is a listed mini-game, and raises PopupChanged.
 * Hiding fades the background out, and VUpdate deactivates it when the fade delay has elapsed.
 */
using SOLLETRO;
using SOLLETRO.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz.GameView.Views
{
    public class GVPopupsManager : GameBehaviour
    {
        // Constants
        private const string KEY_FADE = "Fade";
        private const float ANIM_DELAY = 0.25f;

        /// <summary>
        /// Set in Awake, so the latest manager to wake replaces any earlier one. Popups call it to
        /// close themselves.
        /// </summary>
        public static GVPopupsManager instance;

        // Private members
        private bool m_closing;
        /// <summary>
        /// Seconds left of the background fade-out. VUpdate counts it down only while m_closing is
        /// true.
        /// </summary>
        private float m_timer;
        /// <summary>
        /// World position where ShowPopup places a popup and ShowBackground places the background.
        /// </summary>
        public Vector3 m_showPosition;

        private IDictionary<string, GVPopup> m_popups;
        private GVPopup m_activePopup;

        private Transform m_background;
        private Animator m_backgroundAnimator;

        public event PopupChangedHandler PopupChanged;

        public string ActivePopup
        {
            // Returns an empty string when no popup is open.
            get { return m_activePopup == null ? string.Empty : m_activePopup.m_key; }
        }

        internal void Awake()
        {
            instance = this;
        }

        internal override void VAwake()
        {
            base.VAwake();

            HideBackground(false);
            GetPopups();
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_background = transform.Find("Background");
            m_backgroundAnimator = GameObjectUtils.GetComponent<Animator>(m_background.gameObject);
        }

        #region MonoBehaviour functions

        internal override void VUpdate()
        {
            if (!m_closing)
                return;

            m_timer -= Time.deltaTime;
            if (m_timer <= 0f)
                OnTimerEnded();
        }

        #endregion

        /// <summary>
        /// Shows the chosen popup.
        /// </summary>
        /// <param name="key">The key of the popup</param>
        public void ShowPopup(string key)
        {
            // Unknown keys are ignored, and the current popup stays open.
            if (!m_popups.ContainsKey(key))
                return;

            // Closing the current popup starts the background fade-out. ShowBackground below
            // clears m_closing and cancels that fade. For the listed mini-game keys the fade
            // continues, and the background turns off after 0.25 s.
            HideActivePopup();

            GVPopup popup = m_popups[key];
            if (m_activePopup != null)
                m_activePopup.VHide(true);
            popup.transform.position = m_showPosition;
            popup.VShow();
            m_activePopup = popup;

            switch (key)
            {
                // MINIGAME_SWIPE is not in this list, so it gets the background like the other
                // popups.
                case Popups.MINIGAME_START:
                case Popups.MINIGAME_SHOUT:
                case Popups.MINIGAME_SHAKE:
                case Popups.MINIGAME_TAP:
                    break;
                default:
                    ShowBackground();
                    break;
            }

            // Raised only when a popup is shown; hiding raises no event.
            OnPopupChanged(key);
        }

        /// <summary>
        /// Hide the current popup manually.
        /// </summary>
        public void HideActivePopup()
        {
            // Does nothing when no popup is open.
            if (m_activePopup == null)
                return;

            m_activePopup.VHide(true);
            m_activePopup = null;
            HideBackground(true);
        }

        /// <summary>
        /// Gets the popup corresponding to this key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public GVPopup GetPopup(string key)
        {
            if (m_popups.ContainsKey(key))
                return m_popups[key];

            // Returns null for any key that was not registered, so callers must check for null.
            return null;
        }

        /// <summary>
        /// Adds all the popups present in the altas to the dictionary.
        /// </summary>
        private void GetPopups()
        {
            m_popups = new Dictionary<string, GVPopup>();

            foreach (GVPopup popup in GetComponentsInChildren<GVPopup>())
            {
                // A second popup with an existing key makes Add throw, and a warning is logged.
                // The first popup keeps the key, while the duplicate is still initialized and
                // hidden below.
                try { m_popups.Add(popup.m_key, popup); }
                catch (Exception e) { GameManager.instance.LogWarning("Exception occured when trying to add a new popup ;" + e.Message, this); }

                popup.Initialize();
                popup.VHide(false);
            }
        }

        /// <summary>
        /// Shows the background of the popup.
        /// </summary>
        private void ShowBackground()
        {
            m_closing = false;
            m_background.gameObject.SetActive(true);
            m_background.transform.position = m_showPosition;
            m_backgroundAnimator.SetBool(KEY_FADE, true);
        }

        /// <summary>
        /// Hide the background.
        /// </summary>
        private void HideBackground(bool animate)
        {
            // If the background is already inactive there is nothing to fade, and m_closing is
            // left unchanged.
            if (!m_background.gameObject.activeSelf)
                return;

            // Animated hiding only starts the fade. OnTimerEnded deactivates the object once
            // ANIM_DELAY seconds have passed.
            if (animate == true)
            {
                m_closing = true;
                m_timer = ANIM_DELAY;
                m_backgroundAnimator.SetBool(KEY_FADE, false);
            }
            else
            {
                m_background.gameObject.SetActive(false);
                // Resetting to the local origin undoes the m_showPosition placement made by
                // ShowBackground.
                m_background.transform.localPosition = Vector3.zero;
            }
        }

        private void OnTimerEnded()
        {
            m_closing = false;
            m_background.gameObject.SetActive(false);
            m_background.transform.localPosition = Vector3.zero;
        }

        private void OnPopupChanged(string popup)
        {
            if (PopupChanged != null)
                PopupChanged(popup);
        }
    }
}
