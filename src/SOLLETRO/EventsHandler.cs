namespace SOLLETRO
{
    /// <summary>
    /// Subscribes in VAwake, so every subscription exists before any VStart raises an event.
    /// </summary>
    public abstract class EventsHandler : GameBehaviour
    {
        internal override void VAwake()
        {
            base.VAwake();
            VSubscribeToInternal();
            VSubscribeToExternal();
        }

        protected abstract void VSubscribeToInternal();

        protected abstract void VSubscribeToExternal();
    }
}
