/*
 * Lists every event the game logic raises toward its view. The console host subscribes to each of
 * them by reflection, so an event added here is printed with no other change. Each event must use
 * a delegate type whose arguments the host can box and describe. Together these events report the
 * results of the IGLCommands calls, which return nothing.
 */
namespace Quiz.GameLogic.States
{
    public interface IGLEvents
    {
        /// <summary>
        /// The delegate name keeps the spelling GameInizializedHandler, while the event is named
        /// GameInitialized.
        /// </summary>
        event GameInizializedHandler GameInitialized;
        event ChallengesHandler ChallengesListChanged;
        event OpponentSelectedHandler OpponentSelected;
        event PlaylistSelectedHandler PlaylistSelected;
        event PlayerHandler ProfileChanged;
        event Quiz.GameLogic.Accounts.AccountsFoundHandler AccountsFound;
        event PlayerHandler FriendAdded;
        /// <summary>
        /// The only event here built on System.EventHandler&lt;T&gt;, so its handlers take (object
        /// sender, AuthenticatedEventArgs e).
        /// </summary>
        event System.EventHandler<AuthenticatedEventArgs> Authenticated;
        event Quiz.GameLogic.Accounts.UnauthenticatedHandler Unauthenticated;
        event Quiz.GameLogic.Accounts.FacebookAccountCreationStartedHandler FacebookAccountCreationStarted;
        event SimpleHandler PasswordRecovered;
        event SimpleHandler NotificationReceived;
        event PlaylistsHandler PlaylistsChanged;
        event PlaylistHandler PlaylistDownloadStarted;
        event Quiz.GameLogic.Challenges.DownloadTickedHandler PlaylistDownloadTicked;
        event Quiz.GameLogic.Challenges.DownloadStateChangedHandler PlaylistDownloadStateChanged;
        event PlaylistHandler PlaylistDownloadEnded;
        /// <summary>
        /// Uses a parameterless delegate, so a cancellation names no playlist, unlike
        /// PlaylistDownloadEnded.
        /// </summary>
        event Quiz.GameLogic.Challenges.DownloadEndedHandler PlaylistDownloadCancelled;
        event ChallengeHandler ChallengeInitialized;
        event ChallengeHandler ChallengeAborted;
        event ChallengeHandler ChallengeReady;
        event ChallengeHandler ChallengeStarted;
        event ChallengeHandler ChallengeEnded;
        event ChallengeHandler ChallengeEntered;
        event ChallengeHandler ChallengeLeft;
        /// <summary>
        /// RoundLoaded through MiniScoreChanged have the same names and delegate types as
        /// GLRoundHandler's events, in the same order.
        /// </summary>
        event RoundHandler RoundLoaded;
        event RoundHandler RoundStarted;
        event RoundHandler RoundEnded;
        event Quiz.GameLogic.Challenges.QuestionAnsweredHandler QuestionAnswered;
        event Quiz.GameLogic.Challenges.QuestionTickedHandler QuestionTicked;
        event QuestionHandler QuestionChanged;
        event QuestionHandler ClipNotFoundError;
        event Quiz.GameLogic.Challenges.MiniScoreChangedHandler MiniScoreChanged;
        /// <summary>
        /// Both achievement events carry a list, so a single event can report several achievements.
        /// </summary>
        event AchievementsHandler AchievementsListChanged;
        event AchievementsHandler AchievementsUnlocked;
        event Quiz.GameLogic.Challenges.MixedRanksCallback RanksReceived;
        event SOLLETRO.Network.NetworkStateChangedHandler NetworkStateChanged;
        event SOLLETRO.Network.NetworkErrorHandler NetworkError;
        event SOLLETRO.Network.OperationStartedHandler OperationStarted;
        event SOLLETRO.Network.OperationEndedHandler OperationEnded;
    }
}
