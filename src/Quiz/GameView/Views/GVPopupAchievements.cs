/*
 * Fills the achievements popup from a list assigned to Achievements. A single achievement shows
 * its own unlock condition and unlocked content, plus a cheer message chosen by achievement type.
 * Any other count, including an empty list, clears the condition and shows generic
 * multiple-achievements messages.
 */
using UnityEngine;
using SOLLETRO;
using SOLLETRO.Utils;
using System.Collections.Generic;

namespace Quiz.GameView.Views
{
public class GVPopupAchievements : GVPopup
{
    private tk2dTextMesh m_how;
    private tk2dTextMesh m_what;
    private tk2dTextMeshLocalized m_cheer;
    private List<Achievement> m_achievements;

    public List<Achievement> Achievements { set { m_achievements = value; Setup(); } }

    protected override void VGetReferences()
    {
        base.VGetReferences();

        m_how = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Content/Hand/Unlock condition").gameObject);
        m_what = GameObjectUtils.GetComponent<tk2dTextMesh>(transform.Find("Content/Middle text/Unlocked content").gameObject);
        m_cheer = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(transform.Find("Content/Bot/Bot text").gameObject);
    }

    private void Setup()
    {
        // Only a list of exactly one entry takes the detailed path.
        if(m_achievements.Count.Equals(1))
        {
            SingleSetup();
        }
        else
        {
            MultiSetup();
        }
    }

    private void SingleSetup()
    {
        Achievement achievement = m_achievements[0];
        // An achievement type outside the five handled cases leaves the cheer key empty.
        string cheerKey = string.Empty;
        switch(achievement.m_type)
        {
            case AchievementType.PLAYLIST:
                cheerKey = "popup.achievements.cheer.playlist";
                break;
            case AchievementType.AVATAR:
                cheerKey = "popup.achievements.cheer.avatar";
                break;
            case AchievementType.ANIMATION_WIN:
                cheerKey = "popup.achievements.cheer.animation.win";
                break;
            case AchievementType.ANIMATION_LOSE:
                cheerKey = "popup.achievements.cheer.animation.lose";
                break;
            case AchievementType.ANIMATION_TAUNT:
                cheerKey = "popup.achievements.cheer.animation.taunt";
                break;
        }

        // Raised to 150 before the text is set, since the mesh shows no more than maxChars
        // characters.
        m_what.maxChars = 150;
        m_what.text = achievement.m_what;
        m_how.text = achievement.m_how;
        m_cheer.LocalizedKey = cheerKey;
    }

    private void MultiSetup()
    {
        m_how.text = string.Empty;
        // In the multiple case the content text comes from the localized component on the same
        // object, fetched on each call, rather than from m_what.text.
        m_what.GetComponent<tk2dTextMeshLocalized>().LocalizedKey = "popup.achievements.multiple";
        m_cheer.LocalizedKey = "popup.achievements.cheer.multiple";
    }
}
}
