/*
 * Delegate types for the account events that IGLEvents exposes.
 */
namespace Quiz.GameLogic.Accounts
{
    public delegate void AccountsFoundHandler(System.Collections.Generic.List<Player> players, bool facebookFriends);
    public delegate void UnauthenticatedHandler();
    public delegate void FacebookAccountCreationStartedHandler();
}
