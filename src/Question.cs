using System;
using UnityEngine;
using SOLLETRO.Utils;

/// <summary>
/// Question.
/// </summary>
[Serializable]
public class Question {
	
	/// <summary>
	/// Question id.
	/// </summary>
	[JSONField("id")]
	public int m_id;
	
	/// <summary>
	/// Question number.
	/// </summary>
	[JSONField("number")]
	public int m_number;
	
	/// <summary>
	/// Track's path.
	/// </summary>
	[JSONField("trackPath")]
	public string m_trackPath;
	
	/// <summary>
	/// Question's type.
	/// </summary>
	[JSONField("type")]
	public string m_type;
	
	/// <summary>
	/// Question's answer.
	/// </summary>
	[JSONField("answer")]
	public string m_answer;
	
	/// <summary>
	/// Option 1, used with option 2 & 3
	/// </summary>
	[JSONField("option1")]
	public string m_option1;
	
	/// <summary>
	/// Option 2, used with option 1 & 3
	/// </summary>
	[JSONField("option2")]
	public string m_option2;
	
	/// <summary>
	/// Option 3, used with option 1 & 2
	/// </summary>
	[JSONField("option3")]
	public string m_option3;
	
	/// <summary>
	/// First player's answer.
	/// </summary>
	[JSONField("player1Answer")]
	public Answer m_answer1;
	
	/// <summary>
	/// Second player's answer.
	/// </summary>
	[JSONField("player2Answer")]
	public Answer m_answer2;
	
	/// <summary>
	/// The track.
	/// </summary>
	[NonSerialized]
	public Track m_track = null;
	
	/// <summary>
	/// The track and clip are runtime-only and are left out of [Serializable] serialization.
	/// </summary>
	[NonSerialized]
	public AudioClip m_clip;
	
	
	public Question() {
		this.m_id = -1;
		this.m_number = -1;
		this.m_trackPath = string.Empty;
		this.m_type = string.Empty;
		this.m_answer = string.Empty;
		this.m_option1 = string.Empty;
		this.m_option2 = string.Empty;
		this.m_option3 = string.Empty;
		// Both answers start non-null so the score helpers can read m_score without checks.
		this.m_answer1 = new Answer();
		this.m_answer2 = new Answer();
		this.m_track = null;
	}

	
	public Answer GetAnswerOf(int playerNumber) {
		
		if (playerNumber.Equals(1)) {
			return this.m_answer1;
		} else if (playerNumber.Equals(2)) {
			return this.m_answer2;
		}
		
		// Returns null for any number other than 1 or 2.
		return null;
	}
	
	public bool HasBeenAnsweredBy(int playerNumber) {
		if (playerNumber.Equals(1)) {
			// A score of int.MinValue marks an answer that has not been given.
			return !this.m_answer1.m_score.Equals(int.MinValue);
		}
		
		return playerNumber.Equals(2) && !this.m_answer2.m_score.Equals(int.MinValue);
	}
	
	public int GetScoreOf(int playerNumber) {
		// An unanswered question counts as 0, so round sums are never pulled down to int.MinValue.
		if (playerNumber.Equals(1) && this.HasBeenAnsweredBy(playerNumber)) {
			return this.m_answer1.m_score;
		} else if (playerNumber.Equals(2) && this.HasBeenAnsweredBy(playerNumber)) {
			return this.m_answer2.m_score;
		}
		
		return 0;
	}
	
	public string GetGivenAnswerOf(int playerNumber) {
		if (playerNumber.Equals(1)) {
			return this.m_answer1.m_givenAnswer;
		} else if (playerNumber.Equals(2)) {
			return this.m_answer2.m_givenAnswer;
		} else {
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Determines if this question is a mini challenge.
	/// </summary>
	/// <returns>
	/// <c>true</c> if it's a mini challenge; otherwise, <c>false</c>.
	/// </returns>
	public bool IsAMiniChallenge() {
		// Exact, case-sensitive match against the four mini-challenge type names.
		return this.m_type.Equals(MiniChallengeType.SHAKE) || this.m_type.Equals(MiniChallengeType.TAPTAP) || this.m_type.Equals(MiniChallengeType.SWIPE) || this.m_type.Equals(MiniChallengeType.YELL);
	}
}
