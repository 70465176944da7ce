/*
 * Challenge victory screen; all its behaviour comes from GVViewChallengeEndAbstract.
 */
namespace Quiz.GameView.Views
{
	public class GVViewChallengeVictory : GVViewChallengeEndAbstract
	{
	}
}
