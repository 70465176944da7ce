/*
 * Shared base for the screens shown after a challenge ends. Each time the current challenge
 * changes, it shows or hides the taunt panel, the taunt button and the revenge button, and fills
 * in the opponent's taunt. Button handlers named ACT_… raise the share, leave and revenge events
 * for whatever controller listens. Taunting is the exception: it switches straight to the taunt
 * view.
 */
namespace Quiz.GameView.Views
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using SOLLETRO.Utils;

    public class GVViewChallengeEndAbstract : GVView
    {
        public event ActionPerformedHandler FBShareAction;

        public event ActionPerformedHandler TwitterShareAction;

        public event ActionPerformedHandler LeaveAction;

        public event ActionPerformedHandler RevengeAction;

        private const string KEY_TAUNT_BASE = "challenge.turnStart.taunt";
        private GameObject m_tauntButton;
        private GameObject m_revengeButton;
        private GameObject m_tauntContainer;
        private tk2dTextMesh m_tauntMessage;
        private tk2dTextMesh m_tauntLabel;

        internal override void VAwake()
        {
            base.VAwake();
            // Subscribed in VAwake, so GVStatesManager.instance must already be assigned by its
            // Awake.
            States.GVStatesManager.instance.CurrentChallengeChanged += this.OnCurrentChallengeChanged;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();
            // Children are found by hierarchy path. Renaming or moving any of these objects makes
            // Find return null, and the .gameObject access then throws.
            this.m_tauntButton = base.transform.Find("Layout/Scrollable/Content/Button Taunt container/Taunt").gameObject;
            this.m_revengeButton = base.transform.Find("Layout/Scrollable/Bottom/Revenge").gameObject;
            this.m_tauntContainer = base.transform.Find("Layout/Scrollable/Content/Taunted").gameObject;
            this.m_tauntMessage = base.transform.Find("Layout/Scrollable/Content/Taunted/Text").gameObject.GetComponent<tk2dTextMesh>();
            this.m_tauntLabel = base.transform.Find("Layout/Scrollable/Content/Taunted/Background/Title").gameObject.GetComponent<tk2dTextMesh>();
        }

        /// <summary>
        /// A null challenge is ignored, so the panels keep whatever state they had. The received
        /// taunt shows when one exists and m_currentNumber is not 2. The taunt button shows only
        /// when m_currentNumber is 2 and no taunt exists yet. So with number 2 and no taunt, the
        /// button shows and the panel hides. With number 1 and a taunt, the panel shows and the
        /// button hides.
        /// </summary>
        protected void OnCurrentChallengeChanged(Challenge challenge)
        {
            if ((challenge != null))
            {
                bool tauntShown = challenge.HasATaunt();
                tauntShown &= !challenge.m_currentNumber.Equals(2);

                this.m_tauntContainer.SetActive(tauntShown);
                // The label is the opponent's login, a space, then the localized taunt string.
                this.m_tauntLabel.text = challenge.Opponent.m_login + " " + SOLLETRO.Localization.Localize.instance.ThatString(KEY_TAUNT_BASE);
                this.m_tauntMessage.text = challenge.m_tauntMessage;
                m_tauntButton.SetActive(challenge.m_currentNumber.Equals(2) && !challenge.HasATaunt());
                // Revenge is hidden whenever the opponent's m_openedChallenge flag is set.
                m_revengeButton.SetActive(!challenge.Opponent.m_openedChallenge);
            }
        }

        public void ACT_FBShare()
        {
            this.OnFBShareAction();
        }

        public void ACT_Leave()
        {
            this.OnLeaveAction();
        }

        /// <summary>
        /// Unlike the other actions this raises no event; it navigates directly.
        /// </summary>
        public void ACT_Taunt()
        {
            GVViewsManager.instance.SwitchToView(View.CHALLENGE_TAUNT);
        }

        public void ACT_Revenge()
        {
            this.OnRevengeAction();
        }

        public void ACT_TwitterShare()
        {
            this.OnTwitterShareAction();
        }

        private void OnFBShareAction()
        {
            if (this.FBShareAction != null)
            {
                this.FBShareAction();
            }
        }

        private void OnLeaveAction()
        {
            if (this.LeaveAction != null)
            {
                this.LeaveAction();
            }
        }

        private void OnRevengeAction()
        {
            if (this.RevengeAction != null)
            {
                this.RevengeAction();
            }
        }

        private void OnTwitterShareAction()
        {
            if (this.TwitterShareAction != null)
            {
                this.TwitterShareAction();
            }
        }
    }
}
