using UnityEngine;

/// <summary>
/// Enumeration of all possible challenge modes.
/// </summary>
public class ChallengeMode
{

	/// <summary>
	/// Compared against Challenge.m_gameMode, where -1 means not set.
	/// </summary>
	public const int SOLO = 0;
	public const int MULTIPLAYER = 1;

	
}
