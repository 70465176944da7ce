using System;
using UnityEngine;
using SOLLETRO.Utils;

/// <summary>
/// Round.
/// </summary>
[Serializable]
public class Round {
	
	/// <summary>
	/// Round id.
	/// </summary>
	[JSONField("id")]
	public int m_id;
	
	/// <summary>
	/// Round number.
	/// </summary>
	[JSONField("number")]
	public int m_number;
	
	/// <summary>
	/// Questions (default count will be 3)
	/// </summary>
	[JSONField("questions")]
	public Question[] m_questions;
	
	/// <summary>
	/// Number of the player who has to be asked to play.
	/// </summary>
	[JSONField("currentTurn")]
	public int m_currentTurn;
	
	/// <summary>
	/// Marks the round as finished by both players.
	/// </summary>
	[JSONField("closed")]
	public bool m_closed;
	
	
	public Round() {
		this.m_id = -1;
		this.m_number = -1;
		this.m_questions = new Question[0];
		// -1 means the turn is not assigned to either player.
		this.m_currentTurn = -1;
	}
	
	/// <summary>
	/// m_id stays -1. The question array is stored as given, not copied.
	/// </summary>
	public Round(int number, Question[] questions, int currentTurn, bool closed) : this() {
		this.m_number = number;
		this.m_questions = questions;
		this.m_currentTurn = currentTurn;
		this.m_closed = closed;
	}
	
	/// <summary>
	/// Gets the round score of a player.
	/// </summary>
	/// <returns>
	/// The score.
	/// </returns>
	/// <param name='playerNumber'>
	/// Player's number (1 or 2).
	/// </param>
	public int GetRoundScoreOf(int playerNumber) {
		int score = 0;
		
		// Unanswered questions add 0. See Question.GetScoreOf.
		for(int i = 0; i < this.m_questions.Length; i++) {
			score += this.m_questions[i].GetScoreOf(playerNumber);
		}
		
		return score;
	}
}
