namespace Quiz.GameLogic.Push
{
    /// <summary>
    /// Push notifications on iOS. The profile manager only holds a reference to it.
    /// </summary>
    public class GLIOSPush
    {
    }
}
