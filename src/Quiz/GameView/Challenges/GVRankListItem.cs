using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Challenges
{
	/// <summary>
	/// Item wich represents a player's score in the rank list.
	/// </summary>
	public class GVRankListItem : GameBehaviour
	{	
		/// <summary>
		/// The line's height
		/// </summary>
		public const float LINE_HEIGHT = 0.95f;
		
		/// <summary>
		/// The rank number is shown with this character appended; RankNumber strips it to parse its
		/// own text back.
		/// </summary>
		public const char RANK_DELIMITER = '.';
		/// <summary>
		/// Inserted by FormatScore between each group of three digits counted from the right.
		/// </summary>
		public const char SCORE_DELIMITER = '\'';
		
		/// <summary>
		/// Fb avatar picture
		/// </summary>
		private tk2dSprite m_avatar;
		
		/// <summary>
		/// Player's rank number
		/// </summary>
		private tk2dTextMesh m_rankNumber;
		
		/// <summary>
		/// Player's login
		/// </summary>
		private tk2dTextMesh m_login;		
		
		/// <summary>
		/// Player's score all the time
		/// </summary>
		private tk2dTextMesh m_score;

		/// <summary>
		/// Player's score for this week
		/// </summary>
		private tk2dTextMesh m_weeklyScore;

		/// <summary>
		/// Player's amount of point for this week
		/// </summary>
		private tk2dTextMesh m_weeklyAmount;

		/// <summary>
		/// Victories all the time
		/// </summary>
		private tk2dTextMesh m_victories;

		/// <summary>
		/// Victories this week
		/// </summary>
		private tk2dTextMesh m_weeklyVictories;

		/// <summary>
		/// Defeats all the time
		/// </summary>
		private tk2dTextMesh m_defeats;

		/// <summary>
		/// Defeats this week
		/// </summary>
		private tk2dTextMesh m_weeklyDefeats;

		/// <summary>
		/// Player's rank score all the time container
		/// </summary>
		private GameObject m_allTimeContainer;

		/// <summary>
		/// PLayer's rank score for this week container
		/// </summary>
		private GameObject m_weeklyContainer;
		
		/// <summary>
		/// Background alternance
		/// </summary>
		private GameObject m_background;	
		
		/// <summary>
		/// Get or set if this item is the first one
		/// </summary>
		public bool FirstLine{ get; set; }
		
		/// <summary>
		/// Rank's scores
		/// </summary>
		private Rank m_rank;
		/// <summary>
		/// Assigning a rank immediately fills every text field from it, so FirstLine must be set
		/// before Rank for the avatar rule to apply.
		/// </summary>
		public Rank Rank
		{
			get{ return m_rank; }
			set{ m_rank = value; Setup(); }
		}
		
		/// <summary>
		/// Player's rank number
		/// </summary>
		public int RankNumber{ get{ return int.Parse(m_rankNumber.text.TrimEnd(RANK_DELIMITER)); } set{ m_rankNumber.text = value.ToString() + RANK_DELIMITER; } }
		
		/// <summary>
		/// Alternance in the background
		/// </summary>
		public bool IsEven{ set{ m_background.SetActive(value); } }
		
		/// <summary>
		/// Is the player highlighted ?
		/// </summary>
		public bool IsHighlighted
		{
			// Only a true value changes colours; false never restores them, so a reused item keeps
			// its yellow text until its meshes are recoloured elsewhere.
			set
			{
			    if(value)
				{
			        m_rankNumber.color = Color.yellow;
			        m_login.color = Color.yellow;
			        m_score.color = Color.yellow;
					m_weeklyDefeats.color = Color.yellow;
					m_weeklyVictories.color = Color.yellow;
					m_weeklyScore.color = Color.yellow;
			    }
			}
		}

		/// <summary>
		/// The type of leaderboard to display
		/// </summary>
		private Leaderboard m_leaderboard;
		public Leaderboard Leaderboard
		{
			get{ return m_leaderboard; }
			set
			{
				m_leaderboard = value;
				// The all-time cases leave the weekly children as they were, so only the weekly
				// container's visibility is reset for them. Values not listed leave both
				// containers unchanged.
				switch (m_leaderboard)
				{
					case global::Leaderboard.AT_SCORE:
					case global::Leaderboard.AT_PLAYLIST:
						{
							m_weeklyContainer.SetActive(false);
							m_allTimeContainer.SetActive(true);
						}
						break;
					case global::Leaderboard.PE_SCORE:
						{
							m_weeklyContainer.SetActive(true);
							m_allTimeContainer.SetActive(false);
							m_weeklyScore.gameObject.SetActive(true);
							m_weeklyAmount.gameObject.SetActive(false);
							m_weeklyDefeats.gameObject.SetActive(false);
							m_weeklyVictories.gameObject.SetActive(false);
						}
						break;
					case global::Leaderboard.PE_AMOUNT:
						{
							m_weeklyContainer.SetActive(true);
							m_allTimeContainer.SetActive(false);
							m_weeklyScore.gameObject.SetActive(false);
							m_weeklyAmount.gameObject.SetActive(true);
							m_weeklyDefeats.gameObject.SetActive(false);
							m_weeklyVictories.gameObject.SetActive(false);
						}
						break;
					case global::Leaderboard.PE_DEFEATS:
						{
							m_weeklyContainer.SetActive(true);
							m_allTimeContainer.SetActive(false);
							m_weeklyScore.gameObject.SetActive(false);
							m_weeklyAmount.gameObject.SetActive(false);
							m_weeklyDefeats.gameObject.SetActive(true);
							m_weeklyVictories.gameObject.SetActive(false);
						}
						break;
					case global::Leaderboard.PE_VICTORIES:
						{
							m_weeklyContainer.SetActive(true);
							m_allTimeContainer.SetActive(false);
							m_weeklyScore.gameObject.SetActive(false);
							m_weeklyAmount.gameObject.SetActive(false);
							m_weeklyDefeats.gameObject.SetActive(false);
							m_weeklyVictories.gameObject.SetActive(true);
						}
						break;
				}
			}
		}
		
		protected override void VGetReferences()
		{
			base.VGetReferences();
			m_avatar = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Avatar").gameObject);
			m_rankNumber = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Position").gameObject);
			m_login = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Player name").gameObject);

			m_allTimeContainer = transform.Find("Score all time").gameObject;
			m_score = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score all time/Score").gameObject);
			m_victories = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score all time/Victories").gameObject);
			m_defeats = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score all time/Defeats").gameObject);

			m_weeklyContainer = transform.Find("Score weekly").gameObject;
			m_weeklyVictories = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score weekly/Victories").gameObject);
			m_weeklyDefeats = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score weekly/Defeats").gameObject);
			m_weeklyScore = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score weekly/Score").gameObject);
			m_weeklyAmount = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Score weekly/Amount").gameObject);

			m_background = transform.Find("Background").gameObject;
		}
		
		private void Setup()
		{
			m_login.text = m_rank.m_login;

			// The all-time and weekly score meshes share the same formatted value; which one shows
			// depends only on the Leaderboard setting.
			m_score.text = m_weeklyScore.text = FormatScore(m_rank.m_score.ToString());
			m_weeklyAmount.text = m_rank.m_totalGames.ToString();
			
			m_victories.text = m_weeklyVictories.text = m_rank.m_wonGames.ToString();
			m_defeats.text = m_weeklyDefeats.text = m_rank.m_lostGames.ToString();
			
			// The first line keeps whatever avatar sprite the prefab already has.
			if(!FirstLine)
			{
				m_avatar.SetSprite(m_rank.AvatarSprite);
			}
		}

		/// <summary>
		/// Formats the score thousands with a '\''. ex: 1000000 will be 1'000'000
		/// </summary>
		/// <param name="score">The score to be transformed</param>
		/// <returns>The formated score</returns>
		public static string FormatScore(string score)
		{
			// if score > 999
			if(score.Length > 3)
			{	
				// transform string score in array
				char[] chars = score.ToCharArray();
				
				// calculate the total length: the chars plus one delimiter between each group of three
				int length = (chars.Length - 1) / 3 + chars.Length;
				char[] formattedChars = new char[length];
				
				// Filled from the end backwards. Example: "1234567" has 7 chars, length is 6 / 3 +
				// 7 = 9, giving "1'234'567".
				int position = length - 1;
				// for all chars, starting with the last one
				for(int index = chars.Length - 1; index >= 0; index--)
				{
					// set the formatted chars to the score chars
					formattedChars[position--] = chars[index];
					// after every group of three chars, add a delimiter unless it is the first char
					if(index > 0 && (chars.Length - index) % 3 == 0)
					{
						// Placed after the third, sixth and later digits from the right, but never
						// before the leading digit, so "123456" gives "123'456" and not
						// "'123'456".
						formattedChars[position--] = SCORE_DELIMITER;
					}
				}
				// return the filed char array to a string
				return new string(formattedChars);
			}
			// Three or fewer characters need no delimiter. A leading minus sign is counted as a
			// digit by the grouping above.
			return score;
		}
	}
}
