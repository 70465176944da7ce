using System;
using UnityEngine;
using SOLLETRO.Utils;

/// <summary>
/// Challenge.
/// </summary>
public class Challenge {
	
	[JSONField("version", 1)]
	public int m_version;
	/// <summary>
	/// Challenge's unique ID.
	/// </summary>
	[JSONField("id", 1)]
	public long m_id;
	/// <summary>
	/// Playlist.
	/// </summary>
	[JSONField("playlist")]
	public Playlist m_playlist;
	
	/// <summary>
	/// Player1.
	/// </summary>
	[JSONField("player1")]
	public Player m_player1;
	/// <summary>
	/// Player2.
	/// </summary>
	[JSONField("player2")]
	public Player m_player2;
	
	[JSONField("player1Score")]
	public int m_player1Score;
	
	[JSONField("player2Score")]
	public int m_player2Score;
	
	/// <summary>
	/// Rounds.
	/// </summary>
	[JSONField("rounds")]
	public Round[] m_rounds = new Round[0];
	
	/// <summary>
	/// Index of the current round in the rounds array.
	/// </summary>
	[JSONField("currentRound")]
	public int m_currentRoundIndex = 0;
	
	/// <summary>
	/// Taunt message received with the challenge, empty if none.
	/// </summary>
	[JSONField("message")]
	public string m_tauntMessage;
	
	/// <summary>
	/// Allow to know if the challenge has ended SOLLETRO-480
	/// </summary>
	[JSONField("ended")]
	public bool m_ended;
	
	/// <summary>
	/// Time and date of challenge creation.
	/// </summary>
	[JSONField("creationDatetime")]
	public Date m_creation;
	/// <summary>
	/// Date of last challenge update.
	/// </summary>
	[JSONField("modifiedDatetime")]
	public Date m_lastUpdate;
	
	/// <summary>
	/// Challenge mode (solo/multiplayer)
	/// </summary>
	[JSONField("challengeMode")]
	public int m_gameMode;

	
	
	/// <summary>
	/// SylaVel-385: updated by the Coordinator when a poke occured.
	/// </summary>
	[JSONField("poked")]
	public bool m_poked;

	
	/// <summary>
	/// Marks the challenge as a new one from factory
	/// </summary>
	public bool m_fromFactory;
	
	/// <summary>
	/// Should the playlist be fetched
	/// </summary>
	public bool m_playlistNeeded;
	
	/// <summary>
	/// Should the challenge be highlighted ?
	/// </summary>
	public bool m_highlighted;
	
	/// <summary>
	/// Is the local challenge identical to the remote one?
	/// </summary>
	public bool m_upToDate = true;
	
	/// <summary>
	/// Sentinels: -1 marks the id, version, game mode and both player numbers as unset. IsSaved
	/// relies on m_id staying -1 until a real id is assigned. Sub-objects start non-null so the
	/// getters can read them.
	/// </summary>
	public Challenge() {
		this.m_version = -1;
		this.m_id = -1;
		
		this.m_playlist = new Playlist();
		
		// A fresh Player has id 0, the same as PlayerId.GUEST. Until real players are set,
		// GetNumberOf(0) returns 1.
		this.m_player1 = new Player();
		this.m_player2 = new Player();
		
		this.m_player1Score = 0;
		this.m_player2Score = 0;
		
		this.m_rounds = new Round[0];
		
		this.m_currentRoundIndex = 0;
		this.m_gameMode = -1;
		
		// These stay -1 until CurrentPlayer is assigned, so the turn and score helpers need
		// CurrentPlayer set first.
		this.m_currentNumber = -1;
		this.m_opponentNumber = -1;
		
		this.m_creation = new Date();
		this.m_lastUpdate = new Date();
		
		this.m_tauntMessage = string.Empty;
	}
	
	/// <summary>
	/// Player2 keeps its default id 0 until an opponent is stored.
	/// </summary>
	public Challenge(Player player1, int gameMode, bool fromFactory) : this() {
		this.m_player1 = player1;
		this.m_gameMode = gameMode;
		this.m_ended = false;
		this.m_fromFactory = fromFactory;
	}
	
	
	/// <summary>
	/// Triggered when the challenge has been successfully saved.
	/// </summary>
	public event System.EventHandler Saved;
	
	/// <summary>
	/// Gets the current player number.
	/// </summary>
	/// <value>
	/// The current number.
	/// </value>
	public int m_currentNumber {
		get;
		private set;
	}
	
	/// <summary>
	/// Gets the opponent number.
	/// </summary>
	/// <value>
	/// The opponent number.
	/// </value>
	public int m_opponentNumber {
		get;
		private set;
	}
	
	/// <summary>
	/// Gets the current player and sets up players numbers
	/// </summary>
	/// <value>
	/// The current player.
	/// </value>
	public Player CurrentPlayer {
		get {
			return this.GetPlayer(this.m_currentNumber);
		}
		set {
			// The number must be resolved before the player is stored, because GetNumberOf reads
			// the ids still in place. An id that matches neither player gives -1; the opponent
			// then becomes 2, and value is written into m_player2 by the else branch.
			this.m_currentNumber = this.GetNumberOf(value.m_id);
			// Example: a current number of 2 gives an opponent number of 1. Any other number,
			// including -1, gives 2.
			this.m_opponentNumber = this.m_currentNumber.Equals(1) ? 2 : 1;
			
			if (this.m_currentNumber == 1) {
				this.m_player1 = value;
			} else {
				this.m_player2 = value;
			}
		}
	}
	
	/// <summary>
	/// Gets the opponent.
	/// </summary>
	/// <value>
	/// The opponent.
	/// </value>
	public Player Opponent {
		get {

			// This is based on m_currentNumber, not m_opponentNumber, so it returns null while the
			// current number is -1.
			if (this.m_currentNumber.Equals(1)) { //SylaVel-488
				return this.GetPlayer(2);
			} else if (this.m_currentNumber.Equals(2)) {
				return this.GetPlayer(1);
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Gets the current round.
	/// </summary>
	/// <value>
	/// The current round.
	/// </value>
	public Round CurrentRound {
		get {
			// Throws IndexOutOfRangeException with the default empty m_rounds or an index past the
			// end.
			return this.m_rounds[this.m_currentRoundIndex];
		}
	}
	
	/// <summary>
	/// Gets a player by his/her id.
	/// </summary>
	/// <returns>
	/// The Player number.
	/// </returns>
	/// <param name='playerId'>
	/// Player identifier.
	/// </param>
	public int GetNumberOf(long playerId) {

		// Player1 is checked first, so if both players share an id, 1 is returned.
		if (this.m_player1.m_id.Equals(playerId)) {
			return 1;
		} else if (this.m_player2.m_id.Equals(playerId)) {
			return 2;
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// Gets a player by his/her number (1 or 2).
	/// </summary>
	/// <returns>
	/// The player.
	/// </returns>
	/// <param name='playerNumber'>
	/// Player's number (1 or 2).
	/// </param>
	public Player GetPlayer(int playerNumber) {

		if (playerNumber.Equals(1)) {
			return this.m_player1;
		} else if (playerNumber.Equals(2)) {
			return this.m_player2;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Adds a score to the given player.
	/// </summary>
	/// <param name='playerNumber'>
	/// Player number.
	/// </param>
	/// <param name='score'>
	/// Score to add.
	/// </param>
	public void AddScoreTo(int playerNumber, int score) {
		if (playerNumber.Equals(1)) {
			// Keeps the running challenge totals. These are separate from GetRoundsScoreOf, which
			// sums the stored answers.
			this.m_player1Score += score;
		} else if (playerNumber.Equals(2)) {
			this.m_player2Score += score;
		}
	}
	
	/// <summary>
	/// Gets the score of rounds of a player.
	/// </summary>
	/// <returns>
	/// The score.
	/// </returns>
	/// <param name='playerNumber'>
	/// Player's number (1 or 2).
	/// </param>
	public int GetRoundsScoreOf(int playerNumber) {
		int score = 0;
		
		// Sums every round, closed or not. An empty round array gives 0.
		for(int i = 0; i < this.m_rounds.Length; i++) {
			score += this.m_rounds[i].GetRoundScoreOf(playerNumber);
		}
		
		return score;
	}
	
	/// <summary>
	/// Gets a player score in the challenge.
	/// </summary>
	/// <returns>
	/// The score.
	/// </returns>
	/// <param name='playerNumber'>
	/// Player's number (1 or 2).
	/// </param>
	public int GetChallengeScoreOf(int playerNumber) {
		if (playerNumber.Equals(1)) {
			return this.m_player1Score;
		} else if (playerNumber.Equals(2)) {
			return this.m_player2Score;
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// Determines if it's the turn of the current player.
	/// </summary>
	/// <returns>
	/// True if it's the turn of the current player
	/// </returns>
	public bool IsMyTurn() {
		// An ended challenge is never anyone's turn. Otherwise the current round is read, which
		// throws when there are no rounds.
		return !this.m_ended && this.m_rounds[this.m_currentRoundIndex].m_currentTurn.Equals(this.m_currentNumber);
	}
	
	/// <summary>
	/// Determines if the challenge is a draw.
	/// </summary>
	/// <returns>
	/// True if draw.
	/// </returns>
	public bool IsADraw() {
		// Compares the AddScoreTo totals, not the per-round sums.
		return this.GetChallengeScoreOf(this.m_currentNumber).Equals(this.GetChallengeScoreOf(this.m_opponentNumber));
	}
	
	/// <summary>
	/// Determines if the challenge is won.
	/// </summary>
	/// <returns>
	/// True if my player is the winner.
	/// </returns>
	public bool DidIWin() {
		return this.GetChallengeScoreOf(this.m_currentNumber) > this.GetChallengeScoreOf(this.m_opponentNumber);
	}
	
	/// <summary>
	/// Determines if it's a multiplayer game.
	/// </summary>
	/// <returns>
	/// True if it's a multiplayer game.
	/// </returns>
	public bool IsMultiPlayer() {
		return this.m_gameMode.Equals(ChallengeMode.MULTIPLAYER);
	}
	
	/// <summary>
	/// Determines whether this instance has been received as a Taunt by the current player.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has a taunt; otherwise, <c>false</c>.
	/// </returns>
	public bool HasATaunt() {
		// Both null and empty count as no taunt.
		return (this.m_tauntMessage != null) && !this.m_tauntMessage.Equals(string.Empty);
	}
	
	/// <summary>
	/// SylaVel-460.
	/// Determines whether this instance has been saved (has an id).
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is saved; otherwise, <c>false</c>.
	/// </returns>
	public bool IsSaved() {
		// Any id other than -1 counts as saved, including 0.
		return (this.m_id != -1); //SylaVel-428
	}
	
	/// <summary>
	/// Triggers the Saved event.
	/// </summary>
	public void OnSaved() {
		// With no subscribers the event is null, so it must be checked before raising.
		if (this.Saved != null) { //SylaVel-428
			this.Saved(this, EventArgs.Empty);
		}
	}
}
