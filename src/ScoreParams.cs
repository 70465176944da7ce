/*
 * Two scoring constants: a base score of 100 and a per-second deficit of 4.
 */
using UnityEngine;

public class ScoreParams
{
	public const int SCORE_BASE = 100;
	public const int SCORE_DEFICIT_PER_SECOND = 4;
}
