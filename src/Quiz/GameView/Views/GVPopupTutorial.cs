/*
 * Step-by-step tutorial popup. VShow resets it to step 0, and each Next press advances one step.
 * Each step sets the animator's Screen integer and raises StepChanged with the step number and
 * whether it is the last one. The first screen shows the current player's avatar and login, which
 * are updated from GVStatesManager's CurrentPlayerChanged event. Closing goes through
 * GVPopupsManager.
 */
using SOLLETRO.Utils;
using Quiz.GameView.States;
using System;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// Displays a step by step tutorial to the player.
    /// </summary>
    public class GVPopupTutorial : GVPopup
    {
        // Inspector fields
        private const string STEP_KEY = "Screen";
        /// <summary>
        /// Steps run from 0 to 5, and step 5 is flagged as LastStep.
        /// </summary>
        private const int MAX_STEP = 5;

        // Private members
        private int m_step;

        private tk2dTextMesh m_login;
        private tk2dSprite m_avatar;

        public event EventHandler TutorialClosed;
        public event EventHandler<StepChangedEventArgs> StepChanged;

        #region GameBehaviour functions

        internal override void VAwake()
        {
            base.VAwake();

            m_step = 0;
            // The handler fills the profile shown on screen 1 each time the current player
            // changes.
            GVStatesManager.instance.CurrentPlayerChanged += new PlayerHandler((Player player) =>
            {
                m_avatar.SetSprite(player.Avatar.m_sprite);
                m_login.text = player.m_login;
            });
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();

            m_login = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Content/Screen 1/Part 3/Profile/Login").gameObject);
            m_avatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Content/Screen 1/Part 3/Profile/Avatar/Face").gameObject);
        }

        #endregion

        #region GVPopup functions

        public override void VShow()
        {
            base.VShow();

            m_step = 0;
            SwitchToStep(m_step);
        }

        #endregion

        private void SwitchToStep(int step)
        {
            // Pressing Next on the last step raises m_step to 6, which is set back to 5 with no
            // animator change and no event. Further presses therefore do nothing.
            if (step > MAX_STEP)
            {
                m_step = MAX_STEP;
                return;
            }

            m_animator.SetInteger(STEP_KEY, step);

            StepChangedEventArgs args = new StepChangedEventArgs();
            args.Step = step;
            args.LastStep = step == MAX_STEP;

            OnStepChanged(args);
        }

        private void OnTutorialClosed()
        {
            if (TutorialClosed != null)
                TutorialClosed(this, EventArgs.Empty);
        }

        private void OnStepChanged(StepChangedEventArgs args)
        {
            if (StepChanged != null)
                StepChanged(this, args);
        }

        #region Actions

        private void ACT_Next()
        {
            SwitchToStep(++m_step);
        }

        private void ACT_Close()
        {
            GVPopupsManager.instance.HideActivePopup();
        }

        #endregion
    }

    /// <summary>
    /// Sent with StepChanged. LastStep is true only for step 5.
    /// </summary>
    public class StepChangedEventArgs : EventArgs
    {
        public int Step { get; set; }
        public bool LastStep { get; set; }
    }
}
