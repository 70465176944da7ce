using System.Collections.Generic;
using UnityEngine;

namespace Lib.Utils.Timer
{
    /// <summary>
    /// Calls a callback after a number of seconds of game time, from its Update: in the first
    /// frame whose Time.time reaches the delay's end, never before.
    /// </summary>
    public class TimerUtil : MonoBehaviour
    {
        public static TimerUtil instance;

        private List<Delay> m_delays = new List<Delay>();

        internal void Awake()
        {
            instance = this;
        }

        internal void Update()
        {
            foreach (Delay delay in m_delays.ToArray())
            {
                if (Time.time >= delay.m_endTime && m_delays.Remove(delay))
                {
                    delay.m_callback();
                }
            }
        }

        public Delay CreateDelay(float seconds, CycleStateChangedCallback callback)
        {
            Delay delay = new Delay(Time.time + seconds, callback);
            m_delays.Add(delay);
            return delay;
        }

        /// <summary>
        /// The delay's callback will not be called.
        /// </summary>
        public void RemoveDelay(Delay delay)
        {
            m_delays.Remove(delay);
        }
    }
}
