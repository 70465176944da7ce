namespace Lib.Utils.Timer
{
    /// <summary>
    /// A callback waiting in TimerUtil until Time.time reaches m_endTime.
    /// </summary>
    public class Delay
    {
        public readonly float m_endTime;

        public readonly CycleStateChangedCallback m_callback;

        public Delay(float endTime, CycleStateChangedCallback callback)
        {
            m_endTime = endTime;
            m_callback = callback;
        }
    }
}
