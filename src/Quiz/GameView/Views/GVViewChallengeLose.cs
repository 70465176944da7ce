/*
 * Reuses the inherited challenge-end taunt, share and revenge behaviour unchanged.
 */
namespace Quiz.GameView.Views
{
    using UnityEngine;

    public class GVViewChallengeLose : GVViewChallengeEndAbstract
    {
    }
}
