/*
 * Defines the single integer constant 1 as a challenge error code.
 */
using UnityEngine;

public class ChallengeError
{
    public const int ALREADY_HAVE_CHALLENGE = 1;
}
