/*
 * Adds nothing to GVView and inherits its Animator-driven show and hide.
 */
using SOLLETRO.Utils;
using UnityEngine;

namespace Quiz.GameView.Views
{
    public class GVViewStartChallenge : GVView
    {
    }
}
