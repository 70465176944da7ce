/*
 * Defines two integer profile-mode codes: ADD is 0 and REMOVE is 1.
 */
namespace Quiz.GameView.Challenges
{
	public class ProfileMode
	{
		public const int ADD = 0;
		public const int REMOVE = 1;
	}
}
