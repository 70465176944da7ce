/*
 * Integer achievement type codes; GetAnimationRange returns a new array of the three animation
 * codes 2, 3 and 4 on each call.
 */
using UnityEngine;

public class AchievementType{
	// Avatars
	public const int AVATAR = 0;

	// Playlists
	public const int PLAYLIST = 1;

	// Animations
	public const int ANIMATION_WIN = 2;
	public const int ANIMATION_LOSE = 3;
	public const int ANIMATION_TAUNT = 4;

	public static int[] GetAnimationRange(){
		return new int[]{ANIMATION_WIN, ANIMATION_LOSE, ANIMATION_TAUNT};
	}
}
