/*
 * Popup whose OK action raises Confirmed with itself as sender; it does not hide itself here.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

using SOLLETRO.Localization;

namespace Quiz.GameView.Views
{
public class GVPopupGrantAccess : GVPopup
{
    public event System.EventHandler Confirmed;
    private tk2dTextMesh m_labelOk;
    
    private void ACT_OK()
    {
        if(Confirmed != null) Confirmed(this, System.EventArgs.Empty);
    }
}
}
