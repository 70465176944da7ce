/*
 * String keys naming the views. GVViewsManager indexes its views by each view's m_key, so a key
 * here works only if a child view carries the same value. Because they are constants, they also
 * serve as case labels in the manager's background switches.
 */
using UnityEngine;

namespace Quiz.GameView.Views
{
	// View keys for GVViewsManager
	public class View
	{
		// To be logged
		public const string MENU_LOGGED_IN = "MENU_LOGGED_IN";
		public const string MENU_LOGGED_OUT = "MENU_LOGGED_OUT";

		// Creation / Edition of account
		public const string ACCOUNT_NEW = "ACCOUNT_NEW";
		public const string ACCOUNT_EDIT = "ACCOUNT_EDIT";
		public const string ACCOUNT_NEW_FB = "ACCOUNT_NEW_FB";


		// Playlist selection for one player - partyPack
		public const string PLAYLIST_PACK = "PLAYLIST_PACK";

		// Menu panel
		public const string LEADERBOARD = "LEADERBOARD";
		public const string MORE = "MORE";
		public const string INFORMATION = "INFORMATION";
		public const string ACHIEVEMENTS = "ACHIEVEMENTS";
		public const string CONDITIONS = "CONDITIONS";

		// Challenge
		public const string FRIEND_SELECTION = "CHALLENGE_FRIEND_SELECTION";
		/// <summary>
		/// This key is not listed in the manager's ray cases, so it falls through to challenge rays
		/// without the victory flag.
		/// </summary>
		public const string PLAYLIST_SELECTION = "CHALLENGE_PLAYLIST_SELECTION";
		public const string CHALLENGE_TURN_START = "CHALLENGE_TURN_START";
		public const string CHALLENGE_PLAY = "CHALLENGE_PLAY";
		public const string CHALLENGE_TURN_END = "CHALLENGE_TURN_END";
		public const string CHALLENGE_DRAW = "CHALLENGE_DRAW";
		public const string CHALLENGE_VICTORY = "CHALLENGE_VICTORY";
		public const string CHALLENGE_LOSE = "CHALLENGE_LOSE";
		public const string CHALLENGE_SOLO_END = "CHALLENGE_SOLO_END";
		public const string CHALLENGE_TAUNT = "CHALLENGE_TAUNT";
	}
}
