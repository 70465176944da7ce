/*
 * Lists the commands that the game logic accepts. The console host calls them by name and converts
 * each typed word to the parameter type. Results come back through IGLEvents or game state, so the
 * order of calls matters: a challenge or a round has to be loaded before it can be played.
 */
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
        /// <summary>
        /// The challenge must be one the game already holds; the console host finds it in the
        /// loaded challenges list by its id.
        /// </summary>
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
        /// <summary>
        /// MiniYell and MiniSwipe carry a float amount, while MiniTap and MiniShake carry none.
        /// </summary>
        void MiniYell(float value);
        void MiniShake();
        void MiniSwipe(float value);
        /// <summary>
        /// The console host finds the playlist by its code, so only playlists the game already
        /// knows can be passed.
        /// </summary>
        void GetLeaderboard(Playlist playlist);
        /// <summary>
        /// Overload of the Playlist version that takes a Leaderboard value instead.
        /// </summary>
        void GetLeaderboard(Leaderboard type);
        void LogView(string view);
    }
}
