/*
 * Popup whose OK action only asks GVPopupsManager to hide the active popup.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
public class GVPopupGift : GVPopup
{
    private void ACT_OK()
    {
        GVPopupsManager.instance.HideActivePopup();
    }
}
}
