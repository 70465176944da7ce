/*
 * Shows one of three example popups (defeat, victory or taunt) through its Type setter. The setter
 * picks a title key, a description key and a sprite name from parallel arrays, and shows the
 * finger only for the taunt example. OK asks GVPopupsManager to hide the active popup.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;

namespace Quiz.GameView.Views
{
public class GVPopupAchievementExample : GVPopup
{
    public const int EXAMPLE_DEFEAT = 0;
    public const int EXAMPLE_VICTORY = 1;
    public const int EXAMPLE_TAUNT = 2;

    private tk2dTextMeshLocalized m_title;
    private tk2dTextMeshLocalized m_description;
    private tk2dSprite m_sprite;
    private GameObject m_finger;

    public int Type { set { Setup(value); } }

    protected override void VGetReferences()
    {
        base.VGetReferences();

        m_title = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Title").gameObject);
        m_description = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Description").gameObject);
        m_sprite = GameObjectUtils.GetComponent<tk2dSprite>(transform.Find("Content/Draw").gameObject);
        m_finger = transform.Find("Content/Finger").gameObject;
    }

    private void Setup(int type)
    {
        // The three arrays are indexed by the EXAMPLE_ constants, so their order must stay defeat,
        // victory, taunt. A type outside 0 to 2 throws an index-out-of-range exception.
        string[] titles = new string[]{ "popup.trophies.lose.title", "popup.trophies.victory.title", "popup.trophies.taunt.title" };
        string[] descriptions = new string[] { "popup.trophies.lose.text", "popup.trophies.victory.text", "popup.trophies.taunt.text" };
        string[] sprites = new string[] { "popup-tutorial-lose", "popup-tutorial-victory", "popup-tutorial-lightning" };

        m_title.LocalizedKey = titles[type];
        m_description.LocalizedKey = descriptions[type];
        m_sprite.SetSprite(sprites[type]);

        m_finger.SetActive(type == EXAMPLE_TAUNT);
    }

    private void ACT_OK()
    {
        GVPopupsManager.instance.HideActivePopup();
    }
}
}
