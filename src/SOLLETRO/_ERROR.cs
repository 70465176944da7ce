/// <summary>
/// Each model type has a single-item handler and a list handler. Delegates with identical
/// signatures are still distinct types. A method group converts to either, but an instance of one
/// cannot be assigned to the other.
/// </summary>
public delegate void AchievementHandler(Achievement achievement);
public delegate void AchievementsHandler(System.Collections.Generic.List<Achievement> achievements);
public delegate void AnswerHandler(Answer answer);
public delegate void AnswersHandler(System.Collections.Generic.List<Answer> answers);
public delegate void AvatarHandler(Avatar avatar);
public delegate void AvatarsHandler(System.Collections.Generic.List<Avatar> avatars);
public delegate void ChallengeHandler(Challenge challenge);
public delegate void ChallengesHandler(System.Collections.Generic.List<Challenge> challenges);
public delegate void DateHandler(Date date);
public delegate void DatesHandler(System.Collections.Generic.List<Date> dates);
/// <summary>
/// Members take the implicit values 0 to 5. Inserting or reordering a member changes the integer of
/// every member after it.
/// </summary>
public enum Leaderboard
{
    AT_SCORE,
    AT_PLAYLIST,
    PE_SCORE,
    PE_VICTORIES,
    PE_DEFEATS,
    PE_AMOUNT
}
public delegate void PlayerHandler(Player player);
public delegate void PlayersHandler(System.Collections.Generic.List<Player> players);
public delegate void PlaylistColumnHandler(PlaylistColumn playlistColumn);
public delegate void PlaylistColumnsHandler(System.Collections.Generic.List<PlaylistColumn> playlistColumns);
public delegate void PlaylistHandler(Playlist playlist);
public delegate void PlaylistsHandler(System.Collections.Generic.List<Playlist> playlists);
public delegate void QuestionHandler(Question question);
public delegate void QuestionsHandler(System.Collections.Generic.List<Question> questions);
public delegate void RankHandler(Rank rank);
public delegate void RanksHandler(System.Collections.Generic.List<Rank> ranks);
public delegate void RequestHandler(Request request);
public delegate void RequestsHandler(System.Collections.Generic.List<Request> requests);
public delegate void ResponseHandler(Response response);
public delegate void ResponsesHandler(System.Collections.Generic.List<Response> responses);
public delegate void RoundHandler(Round round);
public delegate void RoundsHandler(System.Collections.Generic.List<Round> rounds);
public delegate void SimpleHandler();
public delegate void TrackHandler(Track round);
public delegate void TracksHandler(System.Collections.Generic.List<Track> tracks);

namespace SOLLETRO
{
    public interface IGameManager
    {
        void LogInfo(string message, UnityEngine.Object context);
        void LogWarning(string message, UnityEngine.Object context);
        void LogError(string message, UnityEngine.Object context);
        void StartGame();
        void PauseGame();
        void ResumeGame();
        void PauseLayer(int layerIndex);
        void PauseMultipleLayers(int[] layerIndexes);
        void VPauseBehaviour(PausableBehaviour behaviour);
        void VResumeLayer(int layerIndex);
        void VResumeMultipleLayers(int[] layerIndexes);
        void VResumeBehaviour(PausableBehaviour behaviour);
        void TogglePause();
        void RegisterBehaviour(UnityEngine.GameObject gameObject, bool deepLook, bool callAwake, bool callStart);
        void RegisterBehaviour(GameBehaviour gameBehaviour, bool callAwake, bool callStart);
        void UnregisterBehaviour(UnityEngine.GameObject gameObject, bool deepLook);
        void UnregisterBehaviour(GameBehaviour gameBehaviour);
    }
}

namespace SOLLETRO.Localization
{
    /// <summary>
    /// ChangeLanguage reports success as a bool. OnLanguageChanged hands subscribers the language
    /// string.
    /// </summary>
    public interface ILocalize
    {
        event OnLanguageChangedHandler OnLanguageChanged;
        string CurrentLanguage { get; }
        bool ChangeLanguage(string language);
        string ThatString(string key);
        void SetVariable(string variable, string value);
    }

    public delegate void OnLanguageChangedHandler(string language);
}

namespace SOLLETRO.Network
{
    public delegate void OperationStartedHandler(string action);
    public delegate void OperationEndedHandler(string action);
    public delegate void NetworkStateChangedHandler(int state);
    public delegate void NetworkErrorHandler(string message, int errorCode);
    public delegate void SimpleCallback();
}

namespace SOLLETRO.Tween
{
    public delegate void OnTweenCompletedHandler(string key);
    /// <summary>
    /// Takes a distance rather than an end value, in the common easing form (start, change,
    /// elapsed, duration). A linear curve would give start + distance * time / duration, e.g. 2 + 3
    /// * 0.5 / 1 = 3.5.
    /// </summary>
    public delegate float InterpolateHandler(float start, float distance, float time, float duration);
    public delegate void ApplyFloatHandler(float value);
    public delegate void ApplyVector3Handler(UnityEngine.Vector3 vector3);

    /// <summary>
    /// A tween is named by the key given to Animate. The keyed Stop, Pause, Resume, Rewind and
    /// IsTweenAlive take that key, and OnTweenCompleted reports it.
    /// </summary>
    public interface ITweenable
    {
        event OnTweenCompletedHandler OnTweenCompleted;
        void Animate(string key, ApplyVector3Handler Apply, UnityEngine.Vector3 from, UnityEngine.Vector3 to, float duration, InterpolateHandler Interpolation);
        void Animate(string key, ApplyFloatHandler Apply, float from, float to, float duration, InterpolateHandler Interpolation);
        bool IsTweenAlive(string key);
        void Stop();
        void Stop(string key);
        void Pause();
        void Pause(string key);
        void Resume();
        void Resume(string key);
        void Rewind();
        void Rewind(string key);
        void Rotation(UnityEngine.Vector3 rotation);
        void Position(UnityEngine.Vector3 position);
        void LocalPosition(UnityEngine.Vector3 position);
        void LocalScale(UnityEngine.Vector3 scale);
    }
}

namespace SOLLETRO.Utils
{
    public interface IPoolManager
    {
        Pool RegisterPool(string poolName, string folderPath, int numberOfCopies);
        UnityEngine.GameObject TakeOutFrom(string poolName, int objectType);
        void AddObjectInPool(string poolName, UnityEngine.GameObject poolObj);
        Pool GetPool(string poolName);
        bool IsPoolActive(string key);
    }
}

namespace Lib.Utils.Timer
{
    public delegate void CyclePerformedCallback(int cycleNumber);
    /// <summary>
    /// Same parameters as QuestionTickedHandler, but a different type, so an instance of one cannot
    /// be passed where the other is expected.
    /// </summary>
    public delegate void CycleTickedCallback(float time, float frequency);
    public delegate void CycleStateChangedCallback();
}

namespace NativeDialogModes
{
    /// <summary>
    /// Implicit values are 0 and 1; reordering swaps them.
    /// </summary>
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG
    }
}

namespace Quiz.GameLogic.Accounts
{
    public delegate void AccountsFoundHandler(System.Collections.Generic.List<Player> players, bool facebookFriends);
    public delegate void UnauthenticatedHandler();
    public delegate void FacebookAccountCreationStartedHandler();
}

namespace Quiz.GameLogic.Challenges
{
    public delegate void MixedRanksCallback(System.Collections.Generic.List<Rank> top, Rank myRank);
    /// <summary>
    /// Deleted challenges arrive only as ids. Stats values are typed object, so readers must cast
    /// each one.
    /// </summary>
    public delegate void RefreshDataCallback(System.Collections.Generic.List<Challenge> challenges, System.Collections.Generic.List<long> deletedChallenges, System.Collections.Generic.List<Achievement> achievements, System.Collections.Generic.Dictionary<string, object> stats);
    /// <summary>
    /// Carries both the given and the true answer, so a handler can show both without a lookup.
    /// miniChallenge separates mini-challenge answers from regular ones.
    /// </summary>
    public delegate void QuestionAnsweredHandler(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer);
    public delegate void QuestionTickedHandler(float time, float frequency);
    public delegate void DownloadEndedHandler();
    public delegate void DownloadStateChangedHandler(int state);
    public delegate void DownloadTickedHandler(float progress);
    public delegate void MiniScoreChangedHandler(string miniChallengeType, float currentScore);
    public delegate void URLCallback(string url);
}

namespace Quiz.GameLogic.Push
{
    public delegate void DeleteMessageHandler(int total);
    public delegate void ErrorHandler(string errorId);
    public delegate void MessageHandler(System.Collections.Generic.Dictionary<string, object> table);
    public delegate void RegisteredHandler(string registrationId);
    public delegate void UnregisteredHandler(string registrationId);
}

namespace Quiz.GameLogic.States
{
    /// <summary>
    /// Every command returns void. Callers learn results only through events or state, never
    /// through a return value.
    /// </summary>
    public interface IGLCommands
    {
        void Authorize();
        void AndroidActiveBluetooth();
        void Initialize();
        void InitializeAGame(int gameMode);
        void SelectFriend(long id);
        void SelectPlaylist(string id);
        void SelectARandomGuy();
        void SaveAccount(string login, string email, string password, bool notifications);
        void EraseAccount();
        void Login(string login, string password);
        void Logout();
        void Exit();
        void SearchAccount(string keyword);
        void RefreshFriends();
        void SearchFacebookAccounts();
        void AddFriend(long friendId);
        void RemoveFriend(long friendId);
        void FacebookLogin();
        void FBShare();
        void TwitterShare();
        void InviteFacebookFriends();
        void ForgotPassword(string email);
        void InstallPlaylist(string code);
        void CancelDownload();
        void RemovePlaylist(string code);
        void RefreshPlaylists(bool silent);
        void RefreshChallenges();
        void AbortChallenge();
        void EnterChallenge(Challenge challenge);
        void Poke(Challenge challenge);
        void LoadChallenge();
        void StartRound();
        void LoadNextRound();
        void LeaveChallenge();
        void ConcedeChallenge();
        void AnswerQuestion(string answer);
        void Revenge(Challenge challenge);
        void Taunt(string message);
        void MiniTap();
        void MiniYell(float value);
        void MiniShake();
        void MiniSwipe(float value);
        void GetLeaderboard(Playlist playlist);
        /// <summary>
        /// Overload of the Playlist version that takes a Leaderboard value instead.
        /// </summary>
        void GetLeaderboard(Leaderboard type);
        void LogView(string view);
    }

    public interface IGLEvents
    {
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
        event RoundHandler RoundLoaded;
        event RoundHandler RoundStarted;
        event RoundHandler RoundEnded;
        event Quiz.GameLogic.Challenges.QuestionAnsweredHandler QuestionAnswered;
        event Quiz.GameLogic.Challenges.QuestionTickedHandler QuestionTicked;
        event QuestionHandler QuestionChanged;
        event QuestionHandler ClipNotFoundError;
        event Quiz.GameLogic.Challenges.MiniScoreChangedHandler MiniScoreChanged;
        event AchievementsHandler AchievementsListChanged;
        event AchievementsHandler AchievementsUnlocked;
        event Quiz.GameLogic.Challenges.MixedRanksCallback RanksReceived;
        event SOLLETRO.Network.NetworkStateChangedHandler NetworkStateChanged;
        event SOLLETRO.Network.NetworkErrorHandler NetworkError;
        event SOLLETRO.Network.OperationStartedHandler OperationStarted;
        event SOLLETRO.Network.OperationEndedHandler OperationEnded;
    }
}

namespace Quiz.GameView.Challenges
{
    public delegate void PlaylistActionHandler(string code);
    public delegate void OptionActionHandler(int index);
    public delegate void ProfileActionHandler(long friendId);
}

namespace Quiz.GameView.Common
{
    public delegate void CreateActionHandler(string login, string email, string password);
    public delegate void EditActionHandler(string login, string email, string password);
    public delegate void FormErrorHandler(string errorLocalizedKey);
    public delegate void LoginActionHandler(string login, string password);
}

namespace Quiz.GameView.Themes
{
    public delegate void ThemeChangedHandler(string theme);
}

namespace Quiz.GameView.Views
{
    public delegate void ViewChangedHandler(string view);
    public delegate void PopupChangedHandler(string popup);
    public delegate void AddFriendActionHandler(long id);
    public delegate void SearchActionHandler(string keyword);
    public delegate void SearchErrorHandler(string errorLocalizedKey);
}

namespace Quiz.GameView
{
    /// <summary>
    /// Parameterless like SimpleHandler and SimpleCallback, but not interchangeable with them as a
    /// type.
    /// </summary>
    public delegate void ActionPerformedHandler();
}

namespace tk2dRuntime
{
    /// <summary>
    /// Lets a caller ask whether an object uses a given sprite collection and then rebuild it with
    /// ForceBuild.
    /// </summary>
    public interface ISpriteCollectionForceBuild
    {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
    }
}

/// <summary>
/// [Flags] makes ToString list combined members, e.g. FlipX | Rot90 prints "FlipX, Rot90".
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
    None = 0,
    /// <summary>
    /// The flags sit in bits 24 to 26, so masking with them separates them from the lower 24 bits
    /// of the same int. FlipX | FlipY | Rot90 = 0x07000000.
    /// </summary>
    FlipX = 1 << 24, // data is flipped horizontally around X axis
    FlipY = 1 << 25, // data is flipped vertically around Y axis
    Rot90 = 1 << 26, // data is rotated 90 degrees
}
