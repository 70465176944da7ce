/*
 * Timer callback signatures; TimerUtil's delays call the argument-less CycleStateChangedCallback.
 */
namespace Lib.Utils.Timer
{
    public delegate void CyclePerformedCallback(int cycleNumber);
    public delegate void CycleTickedCallback(float time, float frequency);
    public delegate void CycleStateChangedCallback();
}
