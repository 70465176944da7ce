/*
 * Delegate types for push callbacks: a total of deleted messages, an error id, a message table or
 * a registration id.
 */
namespace Quiz.GameLogic.Push
{
    public delegate void DeleteMessageHandler(int total);
    public delegate void ErrorHandler(string errorId);
    public delegate void MessageHandler(System.Collections.Generic.Dictionary<string, object> table);
    public delegate void RegisteredHandler(string registrationId);
    public delegate void UnregisteredHandler(string registrationId);
}
