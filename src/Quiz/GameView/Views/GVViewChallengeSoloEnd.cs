/*
 * Plain GVView with no added members; every behaviour comes from the base view.
 */
namespace Quiz.GameView.Views
{
    using UnityEngine;

    public class GVViewChallengeSoloEnd : GVView
    {

    }
}
