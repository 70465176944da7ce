/*
 * Implements the IGLCommands surface as a thin router with no state of its own. Each command is
 * forwarded to one of the singleton managers: profile, states, playlists, challenge, round,
 * leaderboard, or metrics logging. Every forward reads that manager's static instance, so each
 * must exist before its command is issued, or the call throws a NullReferenceException. Only
 * Authorize does more than one thing: it registers for push notifications and schedules the
 * Bluetooth setup calls.
 */
using SOLLETRO;
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.Metrics;
using Quiz.GameLogic.Social;
using Lib.Utils.Timer;

namespace Quiz.GameLogic.States
{
    public class GLCommandsHandler : GameBehaviour, IGLCommands
    {
        public void Authorize()
        {
            GLProfileManager.instance.RegisterAPN();

            // The two delays are created together with 0.5 and 1 second, so the init call is
            // scheduled ahead of the Bluetooth request.
            TimerUtil.instance.CreateDelay(0.5f, () =>
            {
                GLHEY.InitHey();
            });

            TimerUtil.instance.CreateDelay(1f, () =>
            {
                GLHEY.AskForBluetooth();
            });
        }

        public void AndroidActiveBluetooth()
        {
            GLHEY.AndroidActiveBluetooth();
        }

        public void Initialize()
        {
            GLStatesManager.instance.Initialize();
        }

        public void InitializeAGame(int gameMode)
        {
            GLStatesManager.instance.InitializeGame(gameMode);
        }

        public void SelectFriend(long id)
        {
            GLStatesManager.instance.SelectFriend(id);
        }

        public void SelectARandomGuy()
        {
            GLStatesManager.instance.SelectARandomGuy();
        }

        public void SelectPlaylist(string id)
        {
            GLStatesManager.instance.SelectPlaylist(id);
        }

        public void SaveAccount(string login, string email, string password, bool notifications)
        {
            GLProfileManager.instance.SaveAccount(login, email, password, notifications);
        }

        public void EraseAccount()
        {
            GLProfileManager.instance.EraseAccount();
        }

        public void SearchAccount(string keyword)
        {
            GLProfileManager.instance.SearchAccount(keyword);
        }

        public void RefreshFriends()
        {
            GLProfileManager.instance.RefreshFriends();
        }

        public void SearchFacebookAccounts()
        {
            GLProfileManager.instance.SearchFacebookAccounts();
        }

        public void Login(string login, string password)
        {
            // The command name differs from the target: login and password are passed to
            // Authenticate.
            GLProfileManager.instance.Authenticate(login, password);
        }

        public void Logout()
        {
            GLProfileManager.instance.Logout();
        }

        public void Exit()
        {
            GLStatesManager.instance.Exit();
        }

        public void AddFriend(long friendId)
        {
            GLProfileManager.instance.AddFriend(friendId);
        }

        public void RemoveFriend(long friendId)
        {
            GLProfileManager.instance.RemoveFriend(friendId);
        }

        public void FacebookLogin()
        {
            GLProfileManager.instance.AuthenticateFacebook();
        }

        public void FBShare()
        {
            // Both share commands reach the same ShareScore, told apart only by the literal tag
            // passed, here "FB".
            GLProfileManager.instance.ShareScore("FB");
        }

        public void TwitterShare()
        {
            GLProfileManager.instance.ShareScore("Twitter");
        }

        public void InviteFacebookFriends()
        {
            GLProfileManager.instance.InviteFacebookFriend();
        }

        public void ForgotPassword(string email)
        {
            GLProfileManager.instance.ForgotPassword(email);
        }

        public void InstallPlaylist(string code)
        {
            // Installing a playlist means downloading it by its code.
            GLPlaylistsManager.instance.DownloadPlaylist(code);
        }

        public void CancelDownload()
        {
            GLPlaylistsManager.instance.CancelDownload();
        }

        public void RemovePlaylist(string code)
        {
            GLPlaylistsManager.instance.RemovePlaylist(code);
        }

        public void RefreshPlaylists(bool silent)
        {
            // The first argument is fixed to false, and only the silent flag comes from the
            // caller.
            GLPlaylistsManager.instance.RefreshPlaylists(false, silent);
        }

        public void RefreshChallenges()
        {
            // Refreshing challenges refreshes all data held by the states manager, not a
            // challenge-only list.
            GLStatesManager.instance.RefreshData();
        }

        public void AbortChallenge()
        {
            // Aborting goes to the challenge handler, while conceding further down goes to the
            // states manager.
            GLChallengeHandler.instance.AbortChallenge();
        }

        public void EnterChallenge(Challenge challenge)
        {
            GLStatesManager.instance.EnterChallenge(challenge);
        }

        public void Poke(Challenge challenge)
        {
            GLStatesManager.instance.Poke(challenge);
        }

        public void LoadChallenge()
        {
            GLChallengeHandler.instance.LoadChallenge();
        }

        public void StartRound()
        {
            GLChallengeHandler.instance.StartRound();
        }

        public void LoadNextRound()
        {
            GLChallengeHandler.instance.LoadNextRound();
        }

        public void AnswerQuestion(string answer)
        {
            // Answers go to the round handler, which applies them to its current question.
            GLRoundHandler.instance.AnswerCurrentQuestion(answer);
        }

        public void LeaveChallenge()
        {
            GLChallengeHandler.instance.LeaveChallenge();
        }

        public void ConcedeChallenge()
        {
            GLStatesManager.instance.ConcedeChallenge();
        }

        public void Taunt(string message)
        {
            GLChallengeHandler.instance.Taunt(message);
        }

        public void Revenge(Challenge challenge)
        {
            GLStatesManager.instance.Revenge(challenge);
        }

        public void MiniTap()
        {
            GLRoundHandler.instance.MiniTap();
        }

        public void MiniSwipe(float value)
        {
            // The swipe and yell values are passed on unchanged, with any range checks left to the
            // round handler.
            GLRoundHandler.instance.MiniSwipe(value);
        }

        public void MiniYell(float value)
        {
            GLRoundHandler.instance.MiniYell(value);
        }

        public void MiniShake()
        {
            GLRoundHandler.instance.MiniShake();
        }

        public void GetLeaderboard(Playlist playlist)
        {
            GLLeaderboard.instance.GetLeaderboard(playlist);
        }

        /// <summary>
        /// This overload picks a leaderboard by type instead of by playlist.
        /// </summary>
        public void GetLeaderboard(Leaderboard type)
        {
            GLLeaderboard.instance.GetLeaderboard(type);
        }

        public void LogView(string view)
        {
            // Views are logged through a static call, so no instance is needed.
            GLComScore.LogView(view);
        }
    }
}
