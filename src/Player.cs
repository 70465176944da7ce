using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SOLLETRO.Utils;

public class Player
{
	
	/// <summary>
	/// m_leaderboardAvatar has the form "type_sub:sprite". For example, "pe_score:crown" gives
	/// leaderboard PE_SCORE and sprite "crown".
	/// </summary>
	private const char LB_SPRITE_SEPARATOR = ':';
	
	private const char LB_TYPE_SEPARATOR = '_';
	
	[JSONField("id")]
	public long m_id;
	
	/// <summary>
	/// The facebook id.
	/// It contains the facebookId or empty string if no account is linked with Facebook.
	/// </summary>
	[JSONField("facebookId")]
	public string m_fbId;
	
	/// <summary>
	/// The session ID given by facebook after the device has been connected to facebook.
	/// Used to communicate with the server each time the game starts.
	/// </summary>
	public string m_fbToken;
	

	[JSONField("login")]
	public string m_login;
	
	[JSONField("email")]
	public string m_email;
	
	[JSONField("password")]
	public string m_password;
	
	[JSONField("friends")]
	public List<Player> m_friends;
	
	/// <summary>
	/// Name on Facebook, one word.
	/// </summary>
	[JSONField("fbName")]
	public string m_fbName;
	
	/// <summary>
	/// Last connected time and date.
	/// </summary>
	[JSONField("lastLogin")]
	public Date m_lastLogin;
	
	/// <summary>
	/// push notifications authorized or not ?
	/// </summary>
	[JSONField("notify")]
	public bool m_notifications;
	
	/// <summary>
	/// A list of all player achievements.
	/// </summary>
	[JSONField("achievements")]
	public List<Achievement> m_achievements;
	
	[JSONField("nbOfGamesWon")]
	public int m_victories;
	
	[JSONField("nbOfGamesLost")]
	public int m_defeats;
	
	[JSONField("nbOfGamesDraw")]
	public int m_draws;
	
	/// <summary>
	/// Number of challenges won in row.
	/// </summary>
	[JSONField("nbOfWinningStreak")]
	public int m_victoriesStreak;
	
	/// <summary>
	/// Number of challenges lost in row.
	/// </summary>
	[JSONField("nbOfLosingStreak")]
	public int m_defeatsStreak;
	
	/// <summary>
	/// Best score all time.
	/// </summary>
	[JSONField("highscore")]
	public int m_highscore;
	
	/// <summary>
	/// The avatar.
	/// </summary>
	[JSONField("avatar")]
	public Avatar m_avatar;
	
	/// <summary>
	/// An optional contextual field to display a special avatar image
	/// </summary>
	[JSONField("bonusAvatar")]
	public string m_leaderboardAvatar;
	
	
	
	//SylaVel-596
	public bool m_openedChallenge;
	
	public bool m_inMyFriendList;
	
	
	
	
	
	public Player() {
		// 0 equals PlayerId.GUEST, so a default Player reports IsAGuest.
		this.m_id = PlayerId.GUEST;
		this.m_fbId = string.Empty;
		this.m_fbToken = string.Empty;
		this.m_login = string.Empty;
		this.m_email = string.Empty;
		this.m_password = string.Empty;
		
		this.m_friends = new List<Player>();
		
		this.m_achievements = new List<Achievement>();
		
		// SylaVel-555: Brand new account's avatar
		Avatar avatar = new Avatar();
		// Default sprite kept until a leaderboard sprite overrides it through the Avatar getter.
		avatar.m_sprite = Avatar.SPRITE_BASE;
		this.m_avatar = avatar;
	}
	
	public Player(long id, string fbId, string login, string email) : this() {
		this.m_id = id;
		this.m_fbId = fbId;
		this.m_login = login;
		this.m_email = email;
	}
	
	
	/// <value>
	/// Is the player loggued as Guest?
	/// </value>
	public bool IsAGuest {
		get {
			return this.m_id.Equals(PlayerId.GUEST);
		}
	}
	
	public bool IsAFacebookAccount {
		get {
			// An empty string means no linked Facebook account.
			return !this.m_fbId.Equals(string.Empty);
		}
	}
	
	public int TotalGames {
		get {
			return this.m_victories + this.m_defeats + this.m_draws;
		}
	}
	
	public Avatar Avatar {
		get {
			// This getter writes the leaderboard sprite into m_avatar itself. The stored sprite
			// stays overwritten even after the bonus avatar is cleared.
			string spriteName = this.GetLeaderboardSpriteAvatarOrNull();
			
			if (spriteName != null) {
				this.m_avatar.m_sprite = spriteName;
			}
			
			return this.m_avatar;
		}
	}
	
	/// <summary>
	/// SylaVel-449
	/// Gets a specific friend declared in a Player.
	/// </summary>
	/// <returns>
	/// The friend (or null)
	/// </returns>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	public Player GetFriend(long id) {
		// Linear scan. The first friend with a matching id is returned.
		for (int i = 0; i < this.m_friends.Count; i++) {
			if (this.m_friends[i].m_id.Equals(id)) {
				return this.m_friends[i];
			}
		}
		return null;
	}
	
	public List<Achievement> GetAchievementsOfType(int achievementType) {
		return (from a in this.m_achievements where a.m_type == achievementType select a).ToList();
	}
	
	public bool HasSingleAchievement(int achievementType) {
		return this.GetAchievementsOfType(achievementType).Count > 0;
	}
	
	public bool HasAchievement(int achievementId) {
		foreach (Achievement achiev in this.m_achievements) {
			if (achiev.m_id == achievementId) {
				return true;
			}
		}
		
		return false;
	}
	
	public string GetLeaderboardSpriteAvatarOrNull() {
		// The literal text "null", or a value with no ':', is treated the same as a missing value.
		if ((this.m_leaderboardAvatar != null) && (this.m_leaderboardAvatar != "null") && this.m_leaderboardAvatar.Contains(LB_SPRITE_SEPARATOR)) {
			return this.GetLeaderboardPart(1);
		}
		
		return null;
	}
	
	public Leaderboard? GetLeaderboardOrNull() {
		if ((this.m_leaderboardAvatar != null) && (this.m_leaderboardAvatar != "null") && this.m_leaderboardAvatar.Contains(LB_SPRITE_SEPARATOR)) {
			string typePart = this.GetLeaderboardTypePart(0);
			string subPart = this.GetLeaderboardTypePart(1);
			
			switch (typePart) {
			case "at":
				// Under "at", any subtype other than "score" maps to AT_PLAYLIST.
				return subPart == "score" ? Leaderboard.AT_SCORE : Leaderboard.AT_PLAYLIST;
			case "pe":
				switch (subPart) {
				case "score":
					return Leaderboard.PE_SCORE;
				case "defeats":
					return Leaderboard.PE_DEFEATS;
				case "victories":
					return Leaderboard.PE_VICTORIES;
				case "amount":
					return Leaderboard.PE_AMOUNT;
				}
				// An unknown "pe" subtype, or any other type prefix, ends in null.
				break;
			}
			
			return null;
		}
		
		return null;
	}
	
	public string GetLeaderboardPlaylistCode() {
		if (this.GetLeaderboardOrNull() == Leaderboard.AT_PLAYLIST) {
			// The subtype of an all-time playlist board is the playlist code. For example,
			// "at_RK1:x" returns "RK1".
			return this.GetLeaderboardTypePart(1);
		}
		
		return null;
	}
	
	private string GetLeaderboardPart(int index) {
		return this.m_leaderboardAvatar.Split(LB_SPRITE_SEPARATOR)[index];
	}
	
	private string GetLeaderboardTypePart(int index) {
		// Throws when the part before ':' has no '_'.
		return this.GetLeaderboardPart(0).Split(LB_TYPE_SEPARATOR)[index];
	}
}

public class PlayerId {
	public const long GUEST = 0;
}
