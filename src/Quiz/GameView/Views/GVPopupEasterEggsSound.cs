/*
 * Popup that fires its Animator's "Play sound" trigger and raises PlayAction when played, and
 * hides the active popup on OK.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
public class GVPopupEasterEggsSound : GVPopup
{
    public event System.EventHandler PlayAction;

    private void ACT_Play()
    {
        m_animator.SetTrigger("Play sound");
        if(PlayAction != null) PlayAction(this, System.EventArgs.Empty);
    }

    private void ACT_OK()
    {
        GVPopupsManager.instance.HideActivePopup();
    }
}
}
