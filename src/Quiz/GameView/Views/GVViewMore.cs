/*
 * Drives the "more" screen: account buttons, navigation, and a hidden unlock sequence on the coin
 * and gift buttons. The edit, disconnect and achievements buttons are shown only when the current
 * player is not the guest. Tapping the coin three times and then the gift unlocks the hidden
 * feature. The unlock is stored as a PlayerPrefs key, so it lasts across sessions and is replayed
 * silently each time the view is shown. Every other action resets the tap count, so the coin taps
 * must lead straight into the gift tap.
 */
using UnityEngine;
using SOLLETRO.Utils;
using Quiz.GameView.States;

namespace Quiz.GameView.Views
{

    public class GVViewMore : GVView
    {

        public event ActionPerformedHandler DisconnectedAction;

        private Transform m_disconnectButton;
        private Transform m_editButton;
        private Transform m_achievementsButton;

        private tk2dUIScrollableArea m_scrollable;

        /// <summary>
        /// Counts consecutive coin taps, from none up to the third.
        /// </summary>
        private enum UnlockPhase
        {
            // tap coin n times then tap gift to unlock
            NONE = 0,
            COIN_ST = 1,
            COIN_ND = 2,
            COIN_RD = 3

        }

        /// <summary>
        /// Only whether this PlayerPrefs key exists matters; its stored value is an empty string.
        /// </summary>
        const string eggUnlocked = "eggUnlocked";
        const float eggTime = 3f;
        UnlockPhase m_phase;
        float m_timer;

        private Animator m_buttonGiftAnimator;

        /// <summary>
        /// True when the key exists. Setting true writes the key; setting false deletes it.
        /// </summary>
        bool EasterEggUnlocked
        {
            get
            {
                return PlayerPrefs.HasKey(eggUnlocked);
            }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetString(eggUnlocked, string.Empty);
                }
                else
                {
                    PlayerPrefs.DeleteKey(eggUnlocked);
                }

                
            }
        }

        internal override void VAwake()
        {
            base.VAwake();
            GVStatesManager.instance.CurrentPlayerChanged += OnCurrentPlayerChanged;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();
            m_disconnectButton = transform.Find("Layout/Scrollable/Content/Disconnect");
            m_editButton = transform.Find("Layout/Scrollable/Content/Edit");
            m_achievementsButton = transform.Find("Layout/Scrollable/Content/Achievements");
            m_scrollable = GameObjectUtils.GetComponent<tk2dUIScrollableArea>(transform.Find("Layout").gameObject);
            m_buttonGiftAnimator = GameObjectUtils.GetComponent<Animator>(transform.Find("Layout/Scrollable/Content/Gift").gameObject);
        }

        public override void VShow()
        {
            base.VShow();
            // Each showing starts the tap count over and sets the scroll value back to 0.
            m_phase = UnlockPhase.NONE;
            m_scrollable.Value = 0;

            if (EasterEggUnlocked)
            {
                // Restores the already-unlocked gift state without sounds, using the "Unlocked"
                // trigger.
                UnlockEasterEgg(false);
            }
        }

        private void SetupLoggedOut()
        {
            m_disconnectButton.gameObject.SetActive(false);
            m_editButton.gameObject.SetActive(false);
            m_achievementsButton.gameObject.SetActive(false);
            m_scrollable.ContentLength = 0f;
        }

        private void SetupLoggedIn()
        {
            m_disconnectButton.gameObject.SetActive(true);
            m_editButton.gameObject.SetActive(true);
            m_achievementsButton.gameObject.SetActive(true);
            m_scrollable.ContentLength = 0f;
        }

        void UnlockEasterEgg(bool animate)
        {
            // With animate true this plays the "Unlock" trigger and AudioSources 1 and 2. With
            // false it only sets "Unlocked". The object needs at least three AudioSource
            // components, indexed in component order, with index 0 being the coin tap sound.
            string anim = animate ? "Unlock" : "Unlocked";
            if (animate)
            {
                GameObjectUtils.GetComponents<AudioSource>(gameObject)[1].Play();
                GameObjectUtils.GetComponents<AudioSource>(gameObject)[2].Play();
                
            } 
            
            // Saved before the trigger, so the next gift tap opens the sounds popup instead.
            EasterEggUnlocked = true;
            m_buttonGiftAnimator.SetTrigger(anim);
        }

        #region EVENTS
        private void OnCurrentPlayerChanged(Player player)
        {
            // Only the guest id gets the reduced layout; any other player gets the full one.
            if (player.m_id.Equals(PlayerId.GUEST))
            {
                SetupLoggedOut();
            }
            else
            {
                SetupLoggedIn();
            }
        }
        #endregion

        #region ACTIONS
        private void ACT_Coin()
        {
            GameObjectUtils.GetComponents<AudioSource>(gameObject)[0].Play();
            // Traced: the first tap sets COIN_ST, the second COIN_ND, the third COIN_RD. A fourth
            // tap falls to the default and resets to NONE, so a fourth coin tap means counting
            // starts again.
            switch (m_phase)
            {
                case UnlockPhase.NONE:
                    m_phase = UnlockPhase.COIN_ST;
                    break;
                case UnlockPhase.COIN_ST:
                    m_phase = UnlockPhase.COIN_ND;
                    break;
                case UnlockPhase.COIN_ND:
                    m_phase = UnlockPhase.COIN_RD;
                    break;
                default:
                    m_phase = UnlockPhase.NONE;
                    break;
            }
        }

        private void ACT_Gift()
        {
            // The unlocked check comes first, so once unlocked the gift always opens the sounds
            // popup, whatever the phase.
            if (EasterEggUnlocked)
            {
                GVPopupsManager.instance.ShowPopup(Popups.EASTEREGG_SOUNDS);
            }
            else if (m_phase == UnlockPhase.COIN_RD)
            {                
                // The phase is left at COIN_RD here; this has no effect, because the unlocked
                // check now takes precedence.
                UnlockEasterEgg(true);
            }
            else
            {
                // A gift tap that is too early breaks the sequence and shows the normal gift
                // popup.
                m_phase = UnlockPhase.NONE;
                GVPopupsManager.instance.ShowPopup(Popups.GIFT);
            }
        }

        private void ACT_Rate()
        {
            // Each non-coin action clears the tap count, so it cannot lead to an unlock.
            m_phase = UnlockPhase.NONE;
            Application.OpenURL("market://details?id=com.example.quizapp");
        }

        private void ACT_Disconnect()
        {
            m_phase = UnlockPhase.NONE;
            if (DisconnectedAction != null)
            {
                DisconnectedAction();
            }
        }

        private void ACT_Back()
        {
            m_phase = UnlockPhase.NONE;
            GVViewsManager.instance.SwitchToMenu();
        }

        private void ACT_Edit()
        {
            m_phase = UnlockPhase.NONE;
            GVViewsManager.instance.SwitchToView(View.ACCOUNT_EDIT);
        }

        private void ACT_Information()
        {
            m_phase = UnlockPhase.NONE;
            GVViewsManager.instance.SwitchToView(View.INFORMATION);
        }

        private void ACT_Achievements()
        {
            m_phase = UnlockPhase.NONE;
            GVViewsManager.instance.SwitchToView(View.ACHIEVEMENTS);
        }
        #endregion
    }
}
