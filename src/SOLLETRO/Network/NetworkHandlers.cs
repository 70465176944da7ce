/*
 * Delegate shapes for network events: an operation's start and end by action name, an int state
 * change, an error with a message and code, and a bare callback.
 */
namespace SOLLETRO.Network
{
    public delegate void OperationStartedHandler(string action);
    public delegate void OperationEndedHandler(string action);
    public delegate void NetworkStateChangedHandler(int state);
    public delegate void NetworkErrorHandler(string message, int errorCode);
    public delegate void SimpleCallback();
}
