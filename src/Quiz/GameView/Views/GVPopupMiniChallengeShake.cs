/*
 * Shake challenge. After a one-second grace period following VShow, it checks the magnitude of the
 * device acceleration every frame while the challenge is active. When the magnitude reaches the
 * threshold, it raises ShakeAction. The event carries no value, so scoring is left to subscribers.
 */
using SOLLETRO;
using UnityEngine;

namespace Quiz.GameView.Views
{
    /// <summary>
    /// Popup in charge of the Shake mini-Game
    /// 
    /// Mecanism : The player have to shake the device hard enough
    /// </summary>
    public class GVPopupMiniChallengeShake : GVPopupMiniChallengeAbstract
    {
        private const float OPENING_TIME = 1f;

        // Private members
        private float m_shakeThreshold;

        private float m_openTime;

        public event ShakeActionHandler ShakeAction;

        #region GameBehaviour functions

        internal override void VAwake()
        {
            base.VAwake();

            // Input.acceleration is in units of g, so a device at rest reads about 1. A threshold
            // of 2.0 needs roughly twice gravity.
            m_shakeThreshold = 2.0f;
            m_miniChallengeKey = MiniChallengeType.SHAKE;
        }

        internal override void VUpdate()
        {
            base.VUpdate();

            // If the popup is shown at time 10, checks start once Time.time reaches 11.
            if (!m_active ||
                    Time.time - OPENING_TIME < m_openTime)
                return;

            CheckAcceleration();
        }

        #endregion

        #region GVPopup functions

        public override void VShow()
        {
            base.VShow();

            m_openTime = Time.time;
        }

        #endregion

        private void CheckAcceleration()
        {
            Vector3 acceleration = Input.acceleration;

            float x = acceleration.x;
            float y = acceleration.y;
            float z = acceleration.z;
            float total = Mathf.Sqrt(x * x + y * y + z * z);

            // There is no cooldown, so a sustained shake raises the event on every frame the
            // magnitude stays at or above the threshold.
            if (total >= m_shakeThreshold)
                OnShakeAction();
        }

        private void OnShakeAction()
        {
            if (ShakeAction != null)
                ShakeAction();
        }

        public delegate void ShakeActionHandler();
    }
}
