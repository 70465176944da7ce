using SOLLETRO.Utils;

public class Rank
{
	
	[JSONField("login")]
	public string m_login;
	
	[JSONField("avatar")]
	public string m_avatar;
	
	/// <summary>
	/// Bonus Avatar, priority to this one
	/// </summary>
	[JSONField("bonusAvatar")]
	public string m_bonusAvatar;
	
	/// <summary>
	/// Score.
	/// </summary>
	[JSONField("score")]
	public long m_score;
	
	/// <summary>
	/// Rank.
	/// </summary>
	[JSONField("rank")]
	public int m_rank;
	
	/// <summary>
	/// Lost games.
	/// </summary>
	[JSONField("defeats")]
	public int m_lostGames;
	
	
	/// <summary>
	/// Wins.
	/// </summary>
	[JSONField("wins")]
	public int m_wonGames;
	
	/// <summary>
	/// Total games.
	/// </summary>
	[JSONField("games")]
	public int m_totalGames;
	
	
	public Rank()
	{
		
	}
	
	public string AvatarSprite {
		get {
			// The bonus avatar "prefix:sprite" takes priority; one with no ':' names no sprite.
			if ((this.m_bonusAvatar == null || !this.m_bonusAvatar.Contains(":")) && (this.m_avatar != null)) {
				return this.m_avatar;
			} else if (this.m_bonusAvatar != null && this.m_bonusAvatar.Contains(":")) {
				return this.m_bonusAvatar.Split(':')[1];
			} else {
				// Fallback sprite used when neither avatar is set.
				return Avatar.SPRITE_0;
			}

		}
	}
}
