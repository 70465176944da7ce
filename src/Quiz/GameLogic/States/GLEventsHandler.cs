/*
 * Re-raises events from the game-logic singletons (states, profile, playlists, challenge, round,
 * achievements, leaderboard and network managers) through this one object, so other code can
 * subscribe here instead of to each manager. VSubscribeToInternal attaches a small forwarding
 * delegate to each source event. Each forwarder passes its arguments on unchanged to the matching
 * public event of this class. Every singleton instance it touches must already exist when
 * VSubscribeToInternal runs, since each `.instance` is dereferenced directly.
 */
using System;
using System.Collections.Generic;
using SOLLETRO;
using SOLLETRO.Network;
using Quiz.GameLogic.Social;
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;
using Quiz.GameLogic.Achievements;

namespace Quiz.GameLogic.States
{
	#region delegates

	// event handling delegates
	public delegate void GameInizializedHandler		();
	/// <summary>
	/// Signatures for the events this class re-raises; each one matches the signature of the source
	/// event it forwards, so arguments pass through without conversion.
	/// </summary>
	public delegate void ChallengesHandler			(List<Challenge> challenges);
	public delegate void OpponentSelectedHandler	(Player opponent);
	public delegate void PlaylistSelectedHandler	(Playlist playlist);
	public delegate void ChallengeHandler			(Challenge challenge);

	#endregion

	/// <summary>
	/// Holds no state beyond its event subscriber lists; all behaviour comes from the forwarding
	/// delegates set up in VSubscribeToInternal.
	/// </summary>
	public class GLEventsHandler : EventsHandler, IGLEvents
	{
		#region events
		// from GLStatesManager
		public event GameInizializedHandler GameInitialized;
		public event ChallengesHandler ChallengesListChanged;
		public event OpponentSelectedHandler OpponentSelected;
		public event PlaylistSelectedHandler PlaylistSelected;
		// from GLProfileManager
		public event PlayerHandler ProfileChanged;
		public event AccountsFoundHandler AccountsFound;
		public event PlayerHandler FriendAdded;
		/// <summary>
		/// Unlike the other events here, this one uses the standard sender/args pattern, and the
		/// sender handed on is the profile manager's own, not this object.
		/// </summary>
		public event EventHandler<AuthenticatedEventArgs> Authenticated;
		public event UnauthenticatedHandler Unauthenticated;
		public event FacebookAccountCreationStartedHandler FacebookAccountCreationStarted;
		public event SimpleHandler PasswordRecovered;
		public event SimpleHandler NotificationReceived;
		// from GLPlaylistsManager
		public event PlaylistsHandler PlaylistsChanged;
		public event PlaylistHandler PlaylistDownloadStarted;
		public event DownloadTickedHandler PlaylistDownloadTicked;
		public event DownloadStateChangedHandler PlaylistDownloadStateChanged;
		public event PlaylistHandler PlaylistDownloadEnded;
		public event DownloadEndedHandler PlaylistDownloadCancelled;
		// from GLChallengeHandler
		public event ChallengeHandler ChallengeInitialized;
		public event ChallengeHandler ChallengeAborted;
		public event ChallengeHandler ChallengeReady;
		public event ChallengeHandler ChallengeStarted;
		public event ChallengeHandler ChallengeEnded;
		public event ChallengeHandler ChallengeEntered;
		public event ChallengeHandler ChallengeLeft;
		// from GLRoundHandler
		public event RoundHandler RoundLoaded;
		public event RoundHandler RoundStarted;
		public event RoundHandler RoundEnded;
		public event QuestionAnsweredHandler QuestionAnswered;
		public event QuestionTickedHandler QuestionTicked;
		public event QuestionHandler QuestionChanged;
		public event QuestionHandler ClipNotFoundError;
		public event MiniScoreChangedHandler MiniScoreChanged;
		// from GLAchievements
		public event AchievementsHandler AchievementsListChanged;
		public event AchievementsHandler AchievementsUnlocked;
		// from GLLeaderboard
		public event MixedRanksCallback RanksReceived;
		// from Network
		public event NetworkStateChangedHandler NetworkStateChanged;
		/// <summary>
		/// Fed by three sources (challenges network, accounts network and the Facebook manager), so
		/// a listener sees one merged stream and can tell sources apart only by message and error
		/// code.
		/// </summary>
		public event NetworkErrorHandler NetworkError;
		/// <summary>
		/// Raised for the challenges and accounts networks' OperationStarted and for the Facebook
		/// manager's FacebookLoading, all routed through OnOperationStarted.
		/// </summary>
		public event OperationStartedHandler OperationStarted;
		public event OperationEndedHandler OperationEnded;
		#endregion
		
		/// <summary>
		/// Each call adds new anonymous delegates, and no reference to them is kept, so they cannot
		/// be removed later; calling this more than once would make every source event reach
		/// subscribers once per call.
		/// </summary>
		protected override void VSubscribeToInternal() {

			#region GLStatesManager
			GLStatesManager.instance.ChallengesListChanged +=
				delegate(List<Challenge> challenges)
			{
				// The null test runs each time the source fires, not at wiring time, so listeners
				// that attach here after VSubscribeToInternal still receive events, and with no
				// listeners the event is simply dropped.
				if(ChallengesListChanged != null)
					ChallengesListChanged(challenges);
			};

			GLStatesManager.instance.OpponentSelected +=
				delegate(Player opponent)
			{
				if(OpponentSelected != null)
					OpponentSelected(opponent);
			};

			GLStatesManager.instance.PlaylistSelected +=
				delegate(Playlist playlist)
			{
				if(PlaylistSelected != null)
					PlaylistSelected(playlist);
			};
			
			// The source event name is spelled differently from this class's GameInitialized; the
			// forwarder bridges the two.
			GLStatesManager.instance.GameInizialized +=
				delegate()
			{
				if(GameInitialized != null)
					GameInitialized();
			};
			#endregion
			
			#region GLPlaylistsManager
			GLPlaylistsManager.instance.DownloadStarted +=
				delegate(Playlist playlist)
			{
				if(PlaylistDownloadStarted != null)
					PlaylistDownloadStarted(playlist);
			};
			
			GLPlaylistsManager.instance.DownloadTicked +=
				delegate(float progress)
			{
				if(PlaylistDownloadTicked != null)
					PlaylistDownloadTicked(progress);
			};
			
			GLPlaylistsManager.instance.DownloadStateChanged +=
				delegate(int state)
			{
				if(PlaylistDownloadStateChanged != null)
					PlaylistDownloadStateChanged(state);
			};
			
			GLPlaylistsManager.instance.DownloadEnded +=
				delegate(Playlist playlist)
			{
				if(PlaylistDownloadEnded != null)
					PlaylistDownloadEnded(playlist);
			};
			
			// The cancel notification carries no playlist, unlike the started and ended events, so
			// listeners cannot learn which download stopped from this event alone.
			GLPlaylistsManager.instance.DownloadCancelled +=
				delegate()
			{
				if(PlaylistDownloadCancelled != null)
					PlaylistDownloadCancelled();
			};
			
			GLPlaylistsManager.instance.PlaylistsChanged +=
				delegate(List<Playlist> playlists)
			{
				if(PlaylistsChanged != null)
					PlaylistsChanged(playlists);
			};

			// A second subscriber on the same DownloadTicked event, besides the forwarder above;
			// it writes the raw progress into GameManager's debugLine, e.g. a progress of 0.5
			// becomes the string "0.5".
			GLPlaylistsManager.instance.DownloadTicked +=
				delegate(float progress)
			{
				GameManager.instance.debugLine = progress.ToString();
			};
			#endregion

			#region GLProfileManager
			GLProfileManager.instance.ProfileChanged +=
				delegate(Player profile)
			{
				if(ProfileChanged != null)
					ProfileChanged(profile);
			};
			// Passes the original sender and args objects straight through, so handlers receive
			// the same AuthenticatedEventArgs instance the profile manager raised.
			GLProfileManager.instance.Authenticated +=
				delegate(object sender, AuthenticatedEventArgs e)
			{
				if(Authenticated != null)
					Authenticated(sender, e);
			};
			GLProfileManager.instance.Unauthenticated +=
				delegate()
			{
				if(Unauthenticated != null)
					Unauthenticated();
			};
			// The boolean is forwarded as is; it separates result lists that come from a Facebook
			// friends lookup from other account searches.
			GLProfileManager.instance.AccountsFound +=
				delegate(List<Player> accounts, bool facebookFriends)
			{
				if(AccountsFound != null)
					AccountsFound(accounts, facebookFriends);
			};
			GLProfileManager.instance.FriendAdded +=
				delegate(Player profile)
			{
				if(FriendAdded != null)
					FriendAdded(profile);
			};
			GLProfileManager.instance.FacebookAccountCreationStarted +=
				delegate()
			{
				if(FacebookAccountCreationStarted != null)
					FacebookAccountCreationStarted();
			};
			GLProfileManager.instance.PasswordRecovered +=
				delegate()
			{
				if(PasswordRecovered != null)
					PasswordRecovered();
			};
			GLProfileManager.instance.NotificationReceived +=
				delegate()
			{
				if(NotificationReceived != null)
					NotificationReceived();
			};
			#endregion

			#region GLChallenge
			GLChallengeHandler.instance.ChallengeInitialized +=
				delegate(Challenge challenge)
			{
				if(ChallengeInitialized != null)
					ChallengeInitialized(challenge);
			};
			GLChallengeHandler.instance.ChallengeAborted +=
				delegate(Challenge challenge)
			{
				if(ChallengeAborted != null)
					ChallengeAborted(challenge);
			};
			GLChallengeHandler.instance.ChallengeReady +=
				delegate(Challenge challenge)
			{
				if(ChallengeReady != null)
					ChallengeReady(challenge);
			};
			GLChallengeHandler.instance.ChallengeStarted +=
				delegate(Challenge challenge)
			{
				if(ChallengeStarted != null)
					ChallengeStarted(challenge);
			};
			GLChallengeHandler.instance.ChallengeEnded +=
				delegate(Challenge challenge)
			{
				if(ChallengeEnded != null)
					ChallengeEnded(challenge);
			};
			GLChallengeHandler.instance.ChallengeEntered +=
				delegate(Challenge challenge)
			{
				if(ChallengeEntered != null)
					ChallengeEntered(challenge);
			};
			GLChallengeHandler.instance.ChallengeLeft +=
				delegate(Challenge challenge)
			{
				if(ChallengeLeft != null)
					ChallengeLeft(challenge);
			};
			#endregion

			#region GLRoundHandler
			GLRoundHandler.instance.RoundLoaded +=
				delegate(Round round)
			{
				if(RoundLoaded != null)
					RoundLoaded(round);
			};
			
			GLRoundHandler.instance.RoundStarted +=
				delegate(Round round)
			{
				if(RoundStarted != null)
					RoundStarted(round);
			};
			
			GLRoundHandler.instance.RoundEnded +=
				delegate(Round round)
			{
				if(RoundEnded != null)
					RoundEnded(round);
			};
			// All five answer details, including the given and true answer strings, are handed on
			// in the same order, so listeners can show both answers without querying the round
			// handler.
			GLRoundHandler.instance.QuestionAnswered +=
				delegate(bool miniChallenge, bool success, int score, string givenAnswer, string trueAnswer)
			{
				if(QuestionAnswered != null)
					QuestionAnswered(miniChallenge, success, score, givenAnswer, trueAnswer);
			};
			GLRoundHandler.instance.QuestionChanged +=
				delegate(Question question)
			{
				if(QuestionChanged != null)
					QuestionChanged(question);
			};
			GLRoundHandler.instance.QuestionTicked +=
				delegate(float time, float frequency)
			{
				if(QuestionTicked != null)
					QuestionTicked(time, frequency);
			};
			GLRoundHandler.instance.ClipNotFoundError +=
				delegate(Question question)
			{
				if(ClipNotFoundError != null)
					ClipNotFoundError(question);
			};
			// The mini-challenge type is a string and the score a float; both pass through
			// untouched.
			GLRoundHandler.instance.MiniScoreChanged +=
				delegate(string miniChallengeType, float currentScore)
			{
				if(MiniScoreChanged != null)
					MiniScoreChanged(miniChallengeType, currentScore);
			};
			#endregion

			#region GLAchievements
			GLAchievements.instance.AchievementsListChanged +=
				delegate(List<Achievement> achievements)
			{
				if(AchievementsListChanged != null)
					AchievementsListChanged(achievements);
			};
			
			GLAchievements.instance.AchievementsUnlocked +=
				delegate(List<Achievement> achievements)
			{
				if(AchievementsUnlocked != null)
					AchievementsUnlocked(achievements);
			};
			#endregion

			#region GLLeaderboard
			// Delivers the top list and the player's own rank together in one call.
			GLLeaderboard.instance.RanksReceived +=
				delegate(List<Rank> top, Rank myRank)
			{
				if(RanksReceived != null)
					RanksReceived(top, myRank);
			};
			#endregion
			
			#region Network
			// Error sources start here; the two network managers and the Facebook manager below
			// all feed the single NetworkError event.
			GLChallengesNetwork.instance.NetworkError +=
				delegate(string message, int errorCode)
			{
				if(NetworkError != null)
					NetworkError(message, errorCode);
			};
			
			GLAccountsNetwork.instance.NetworkError +=
				delegate(string message, int errorCode)
			{
				if(NetworkError != null)
					NetworkError(message, errorCode);
			};
			
			// Facebook errors share the network error channel, so a Facebook failure looks like
			// any other network error to listeners.
			GLFacebookManager.instance.FacebookError +=
				delegate(string message, int errorCode)
			{
				if(NetworkError != null)
					NetworkError(message, errorCode);
			};
			
			// Named methods are used here instead of anonymous delegates, so the same handler
			// instance serves all three sources of start and end notifications.
			GLChallengesNetwork.instance.OperationStarted += OnOperationStarted;
			GLChallengesNetwork.instance.OperationEnded += OnOperationEnded;
			
			
			GLAccountsNetwork.instance.OperationStarted += OnOperationStarted;
			GLAccountsNetwork.instance.OperationEnded += OnOperationEnded;
			// Facebook loading start and end are folded into the generic operation events, so a
			// loading indicator driven by them covers Facebook work too.
			GLFacebookManager.instance.FacebookLoading += OnOperationStarted;
			GLFacebookManager.instance.FacebookLoadingEnded += OnOperationEnded;
			#endregion
		}

		/// <summary>
		/// Left empty; this class subscribes only to the internal game-logic managers.
		/// </summary>
		protected override void VSubscribeToExternal() {
		}
		
		/// <summary>
		/// Shared by every operation source; the action string is forwarded unchanged, and a
		/// listener that needs to pair start and end events can only do so by that string.
		/// </summary>
		private void OnOperationStarted(string action)
		{
			if(OperationStarted != null)
				OperationStarted(action);
		}
		
		private void OnOperationEnded(string action)
		{
			if(OperationEnded != null)
				OperationEnded(action);
		}
	}
}
