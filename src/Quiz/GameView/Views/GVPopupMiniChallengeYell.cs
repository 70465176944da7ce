/*
 * Yell challenge. At awake it picks the first microphone, and VShow streams that microphone into a
 * looping AudioSource, which VHide stops. While the challenge is active, VUpdate measures the
 * loudness of the source output as an RMS value five times per second and raises YellAction with
 * it. InitMicrophone starts recording and schedules a stop half a second later through TimerUtil.
 */
using SOLLETRO;
using Lib.Utils.Timer;
using UnityEngine;

namespace Quiz.GameView.Views
{
	public class GVPopupMiniChallengeYell : GVPopupMiniChallengeAbstract
    {
        const int SAMPLECOUNT = 1024;

        /// <summary>
        /// Five readings per second gives a 0.2 s interval between loudness readings.
        /// </summary>
        private float scoringPerSecond = 5f;

        #region private fields

        private float rmsValue;
        private float pitchValue;
        private float[] samples;

        /// <summary>
        /// Set in the Inspector. It plays the microphone clip so that its output can be sampled by
        /// AnalyzeSound.
        /// </summary>
        public AudioSource m_audio;

        private float scoringTiming;

        #endregion

        public event YellActionHandler YellAction;

        public string selectedDevice
        {
            get;
            private set;
        }

        internal override void VAwake()
        {
            base.VAwake();

            m_miniChallengeKey = MiniChallengeType.YELL;

            // Without a microphone, selectedDevice stays null, so StartMicrophone does nothing
            // and AnalyzeSound reads silence.
            samples = new float[SAMPLECOUNT];
            if (Microphone.devices.Length > 0)
            {
                selectedDevice = Microphone.devices[0].ToString();
                m_audio.loop = true;
            }
        }

        internal override void VUpdate()
        {
            base.VUpdate();

            if (m_active == false)
                return;

            // The frame that fires adds no time, so readings come slightly more than 0.2 s apart.
            if (scoringTiming > 1.0f / scoringPerSecond)
            {
                OnYellAction(AnalyzeSound());
                scoringTiming = 0f;
            }
            else
                scoringTiming += Time.deltaTime;
        }

        public void InitMicrophone()
        {
            if (Microphone.devices.Length > 0)
            {
                StartMicrophone();

                TimerUtil.instance.CreateDelay(0.5f, () => { StopMicrophone(); });
            }
        }

        private void OnYellAction(float value)
        {
            if (YellAction != null)
                YellAction(value);
        }

        #region MonoBehaviour

        public void StartMicrophone()
        {
            if (selectedDevice != null)
            {
                int minFreq = 0;
                int maxFreq = 0;

                // Passing null queries the default device. When both caps are 0 the device
                // supports any rate, so 44100 Hz is requested.
                Microphone.GetDeviceCaps(null, out minFreq, out maxFreq);

                if (minFreq == 0 && maxFreq == 0)
                {
                    maxFreq = 44100;
                }

                // Records into a 20-second clip that wraps around, so the looping source keeps
                // following the live input.
                m_audio.clip = Microphone.Start(selectedDevice, true, 20, maxFreq);
                // Blocks the main thread until recording has produced its first sample, so
                // playback does not start on an empty clip, or until recording failed or stopped.
                do
                {
                } while (Microphone.IsRecording(selectedDevice) && !(Microphone.GetPosition(selectedDevice) > 0));
                m_audio.Play();
                
            }

        }

        public void StopMicrophone()
        {
            m_audio.Stop();
            Microphone.End(selectedDevice);
        }

        private float AnalyzeSound()
        {
            // Reads the latest 1024 output samples of channel 0, so the level is taken from what
            // the source plays rather than from the clip data.
            m_audio.GetOutputData(samples, 0);
            float sqrSum = 0f;

            for (int i = 0; i < SAMPLECOUNT; i++)
            {
                sqrSum += samples[i] * samples[i];
            }

            // Root mean square of the samples: a steady amplitude of 0.5 gives 0.5, and silence
            // gives 0.
            rmsValue = Mathf.Sqrt(sqrSum / SAMPLECOUNT);

            return rmsValue;
        }

        public override void VShow()
        {
            base.VShow();
            StartMicrophone();
        }

        public override void VHide(bool animate)
        {
            base.VHide(animate);
            // Guards against an unassigned m_audio, since GVPopupsManager also hides every popup
            // once at startup.
            if (m_audio != null)
                StopMicrophone();
        }

        #endregion
        public delegate void YellActionHandler(float value);

    }
}
