/*
 * Swipe challenge. On show it plays a random track from Resources and turns off multi-touch. Then,
 * on each active frame, it measures upward finger or mouse travel in centimetres. Each measured
 * frame raises SwipeAction with the distance in metres, and the speed in cm per second eases both
 * the animator speed and the music pitch. VShowScore restores the saved animator speed and
 * multi-touch setting and stops the music.
 */
using SOLLETRO;
using UnityEngine;

namespace Quiz.GameView.Views
{
    public class GVPopupMiniChallengeSwipe : GVPopupMiniChallengeAbstract
    {
        // Constants
        const float maxSpeed = 6f;
        /// <summary>
        /// Animator speed is clamped to the range 1 to 6, and AdjustAnimatorSpeed maps that range
        /// onto a pitch from 1 to 3.
        /// </summary>
        const float minSpeed = 1f;

        /// <summary>
        /// Last recorded screen y of the touch or mouse; it is 0 when no touch is in progress.
        /// </summary>
        private float m_y;
        /// <summary>
        /// Animator speed from before the challenge, restored by VShowScore.
        /// </summary>
        private float m_speedBuffer;

        private bool m_multiTouchEnabled;

        public event SwipeActionhandler SwipeAction;

        internal override void VAwake()
        {
            base.VAwake();

            m_miniChallengeKey = MiniChallengeType.SWIPE;
        }

        protected override void VGetReferences()
        {
            base.VGetReferences();
        }

        internal override void VUpdate()
        {
            base.VUpdate();

            if (m_active)
                AdjustAnimatorSpeed(CheckTouch());
        }

        public override void VShow()
        {
            base.VShow();

            string[] k_tracks = new string[] { "eels-novocaine_for_the_soul", "fauve-loterie", "jack_white-that_black_bat_licorice", "iam-je_danse_le_mia", "george_ezra-drawing_board", "deee-lite-groove_is_in_the_heart", "casseurs_flowters-change_de_pote", "30_seconds_to_mars-kings_and_queens", "beck-devils_haircut", "blur-charmless_man" };
            // The first AudioSource on the object plays the music here; AdjustAnimatorSpeed and
            // VShowScore use the same source.
            GetComponents<AudioSource>()[0].clip = Resources.Load<AudioClip>("Playlists/BI1/Tracks/" + k_tracks[Random.Range(0, k_tracks.Length)]);
            GetComponents<AudioSource>()[0].Play();

            m_multiTouchEnabled = Input.multiTouchEnabled;
            // CheckTouch reads only touch 0, so extra fingers are turned off during the challenge.
            // The previous setting is restored in VShowScore.
            Input.multiTouchEnabled = false;
            m_speedBuffer = m_animator.speed;
        }

        public override void VShowScore()
        {
            base.VShowScore();

            m_animator.speed = m_speedBuffer;
            Input.multiTouchEnabled = m_multiTouchEnabled;

            GetComponents<AudioSource>()[0].Stop();
        }

        #region Touch and speed checks

        private float CheckTouch()
        {
            float travelledDistance = 0f;

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                // Stationary and Canceled phases fall to the default case and measure nothing, so
                // that frame's speed is 0.
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnTouchStarted(touch.position.y);
                        break;

                    case TouchPhase.Moved:
                        travelledDistance = GetTravelledDistance(touch.position.y);
                        break;

                    case TouchPhase.Ended:
                        travelledDistance = GetTravelledDistance(touch.position.y);
                        OnTouchEnded();
                        break;

                    default:
                        break;
                }
            }

            // Mouse input is read only without touches, since touches are also reported as mouse
            // presses and would measure the same move twice.
            else if (Input.GetMouseButtonDown(0))
                OnTouchStarted(Input.mousePosition.y);
            else if (Input.GetMouseButton(0))
                travelledDistance = GetTravelledDistance(Input.mousePosition.y);
            else if (Input.GetMouseButtonUp(0))
            {
                travelledDistance = GetTravelledDistance(Input.mousePosition.y);
                OnTouchEnded();
            }

            return travelledDistance;
        }

        private void OnTouchStarted(float yPos)
        {
            m_y = yPos;
        }

        private void OnTouchEnded()
        {
            m_y = 0f;
        }

        private float GetTravelledDistance(float yPos)
        {
            float distance = 0f;

            // Only upward moves count, since screen y grows upward. A downward move leaves m_y at
            // the highest point reached, so the finger must pass that point again before distance
            // counts.
            if (yPos > m_y)
            {
                distance = yPos - m_y;
                m_y = yPos;
            }

            // For example, 64 px at 320 dpi is 0.2 in, or 0.508 cm. On a 0.02 s frame that gives
            // 25.4 cm/s.
            float inches = distance / Screen.dpi;
            float cm = inches * 2.54f;
            float finalSpeed = cm / Time.deltaTime;

            // Raised on every measured frame, including frames that moved 0 cm.
            OnSwipeAction(cm);

            return finalSpeed;
        }

        private void AdjustAnimatorSpeed(float fingerSpeed)
        {
            // Continuing the example, 25.4 becomes 26.4, giving a target of 2.64. On a 0.02 s
            // frame the speed moves 10% of the way toward that target. A still finger gives a
            // target of 1, so the speed eases back to the minimum.
            fingerSpeed = 1 + fingerSpeed;
            float speedTarget = Mathf.Clamp(fingerSpeed / 10f, minSpeed, maxSpeed);
            float finalSpeed = Mathf.Lerp(m_animator.speed, speedTarget, 5f * Time.deltaTime);
            // Pitch is 1 at animator speed 1 and 3 at speed 6.
            float pitchValue = 1f + 2f * (((finalSpeed - 1f) / 5f));
            GetComponents<AudioSource>()[0].pitch = pitchValue;

            m_animator.speed = finalSpeed;
        }

        private void OnSwipeAction(float cmDone)
        {
            // Subscribers receive metres, so 0.508 cm arrives as 0.00508.
            if (SwipeAction != null)
                SwipeAction(cmDone / 100f);
        }

        #endregion

        #region delegates / events

        public delegate void SwipeActionhandler(float value);

        #endregion
    }
}
