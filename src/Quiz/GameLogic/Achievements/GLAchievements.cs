/*
 * Keeps the achievement catalogue and merges it with the unlocked achievements stored on the
 * current profile. The catalogue is rebuilt when Achievements is set, on every ProfileChanged and
 * after UnlockAchievements. Each rebuild marks matching catalogue entries as unlocked and computes
 * each entry's progress and display text. It then raises AchievementsListChanged, plus
 * AchievementsUnlocked for entries that were unlocked but not yet displayed.
 */
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Challenges;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SOLLETRO.Localization;
using SOLLETRO;

namespace Quiz.GameLogic.Achievements
{
  public class GLAchievements : GameBehaviour
  {
    #region PUBLIC VARIABLES
    public static GLAchievements instance;
    #endregion

    /// <summary>
    /// Never null: Awake creates an empty list and the setter replaces null with an empty one.
    /// </summary>
    private List<Achievement> m_achievements;

    public List<Achievement> Achievements
    {
      get{ return m_achievements; }
      set
      {
        if (value == null)
          m_achievements = new List<Achievement>();
        else
          m_achievements = value;

        OnAchievementsListChanged(m_achievements);
      }
    }

    public List<Achievement> PlayerAchievements
    {
      // This is the profile's live list, not a copy, so edits here change the profile.
      get{ return GLProfileManager.instance.Profile.m_achievements; }
    }

    #region EVENTS
    public event AchievementsHandler AchievementsUnlocked;
    public event AchievementsHandler AchievementsListChanged;
    #endregion

    #region UNITY BEHAVIOUR IMPLEMENTATION
    internal void Awake()
    {
      instance = this;
      m_achievements = new List<Achievement>();
    }

    internal override void VAwake()
    {
      base.VAwake();

      // Every profile change re-merges, so a new sign-in or a logout updates the unlocked flags.
      GLProfileManager.instance.ProfileChanged += (Player player) => 
      {
        OnAchievementsListChanged(m_achievements);
      };
    }
    #endregion

    #region API
    /// <summary>
    /// Returns the unlocked flag of the first entry with the id, and false for an unknown id.
    /// </summary>
    public bool IsAchievementUnlocked(int achievementId)
    {
      foreach (Achievement a in m_achievements)
      {
        if (a.m_id == achievementId)
          return a.m_unlocked;
      }

      return false;
    }

    /// <summary>
    /// GLProfileManager.UnlockAchievements already raises ProfileChanged, which triggers a merge,
    /// so the explicit call below makes a second pass. That pass finds nothing new, because the
    /// first pass marked the entries displayed.
    /// </summary>
    public void UnlockAchievements(List<Achievement> achievements)
    {
      if (achievements.Count <= 0)
        return;

      GLProfileManager.instance.UnlockAchievements(achievements);
      OnAchievementsListChanged(m_achievements);
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// m_currentAmounts[1] stays 0, so progress is count divided by m_amount. With m_amount 10, 3
    /// victories give 0.3, and 14 victories clamp to 10 and give 1.0. An amount above 1 switches to
    /// the ".plural" key.
    /// </summary>
    private void SetHow(Achievement achievement)
    {
      string what = string.Empty;
      string how = string.Empty;
      achievement.m_currentAmounts = new int[2];

      Player player = GLProfileManager.instance.Profile;

      switch (achievement.m_type)
      {
        case AchievementType.ANIMATION_LOSE:
          what = "achievementListItem.how.animation.lose";
          achievement.m_currentAmounts[0] = player.m_defeatsStreak;
          break;

        case AchievementType.ANIMATION_WIN:
          what = "achievementListItem.how.animation.win";
          achievement.m_currentAmounts[0] = player.m_victoriesStreak;
          break;

        case AchievementType.ANIMATION_TAUNT:
          what = "achievementListItem.how.animation.taunt";
          // Taunt progress is all or nothing: either the full amount or 0.
          achievement.m_currentAmounts[0] = achievement.m_unlocked ? achievement.m_amount : 0;
          break;

        case AchievementType.AVATAR:
          what = "achievementListItem.how.avatar";
          achievement.m_currentAmounts[0] = player.m_victories;
          break;

        case AchievementType.PLAYLIST:
          achievement.m_currentAmounts[0] = player.TotalGames;
          what = "achievementListItem.how.playlist";
          break;
      }

      achievement.m_currentAmounts[0] = Mathf.Clamp(achievement.m_currentAmounts[0], 0, achievement.m_amount);
      achievement.m_progress = Mathf.Clamp01((float) achievement.m_currentAmounts[0] / (float) (achievement.m_amount + achievement.m_currentAmounts[1]));

      if (achievement.m_amount > 1)
        what += ".plural";

      achievement.m_how = achievement.m_amount + " " + Localize.instance.ThatString(what) + " " + Localize.instance.ThatString(how);
    }

    private void SetWhat(Achievement achievement)
    {
      string what = string.Empty;
      string param = string.Empty;

      switch (achievement.m_type)
      {
        case AchievementType.ANIMATION_LOSE:
          what = "achievementListItem.what.animation.lose";
          break;

        case AchievementType.ANIMATION_WIN:
          what = "achievementListItem.what.animation.win";
          break;

        case AchievementType.ANIMATION_TAUNT:
          what = "achievementListItem.what.animation.taunt";
          break;

        case AchievementType.AVATAR:
          {
            int level = 0;
            // If parsing fails, TryParse leaves level at 0, so the level-0 avatar is named.
            int.TryParse(achievement.m_code, out level);

            what = "achievementListItem.what.avatar";
            param = Avatar.GetAvatarByLevel(level).m_name;   
          }
          break;

        case AchievementType.PLAYLIST:
          what = "achievementListItem.what.playlist";

          try
          {
            param = GLPlaylistsManager.instance.GetPlaylistByCode(achievement.m_code).m_name;
          }
          catch(PlaylistNotFoundException)
          {
            // A playlist code that cannot be found shows a localized placeholder instead of
            // throwing.
            param = Localize.instance.ThatString("achievementListItem.what.playlistNotFound");
          }

          break;
      }

      achievement.m_what = Localize.instance.ThatString(what) + " " + param;
    }
    #endregion

    #region EVENT HANDLERS
    private void OnAchievementsUnlocked(List<Achievement> achievements)
    {
      if (AchievementsUnlocked != null)
        AchievementsUnlocked(achievements);
    }

    /// <summary>
    /// For each profile achievement, the catalogue entry with the same id is marked unlocked and
    /// takes the profile copy's displayed flag. The profile copy is then set to displayed, so only
    /// the first merge can see it as not yet shown. SingleOrDefault throws if two catalogue entries
    /// share an id.
    /// </summary>
    private void OnAchievementsListChanged(List<Achievement> achievements)
    {
      List<Achievement> unlocked = new List<Achievement>();

      foreach (Achievement playerAchievement in PlayerAchievements)
      {
        // With an empty catalogue there is nothing to match, so the merge stops.
        if (m_achievements.Count <= 0)
          break;

        Achievement a = m_achievements.SingleOrDefault(delegate(Achievement a1)
        {
          return a1.m_id == playerAchievement.m_id;
        });

        if (a != null)
        {
          a.m_unlocked = true;
          a.m_displayed = playerAchievement.m_displayed;
          playerAchievement.m_displayed = true;
        }
      }

      // The list is copied and sorted by type. The entries are the same objects as the
      // catalogue's, but m_achievements keeps its own order.
      achievements = achievements.OrderBy(delegate(Achievement a){ return a.m_type; }).ToList();
      foreach (Achievement achievement in achievements)
      {
        SetHow(achievement);
        SetWhat(achievement);

        if (achievement.m_unlocked && !achievement.m_displayed)
        {
          unlocked.Add(achievement);
          // Marking the entry displayed keeps AchievementsUnlocked from reporting it again on
          // later merges.
          achievement.m_displayed = true;
        }
      }
 
      if (AchievementsListChanged != null)
        AchievementsListChanged (achievements);

      if (unlocked.Count > 0)
        OnAchievementsUnlocked(unlocked);
    }
    #endregion
  }
}
