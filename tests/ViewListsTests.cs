/*
 * Builds view components on bare GameObjects whose child paths match the ones each component looks
 * up, then steps the engine loop once so the components set themselves up. The tests then check
 * how those components behave after destruction or when given new content. NewScene resets the
 * loop and adds the managers the views rely on, so every builder calls it first. Add attaches a
 * component to the child that ViewScreensTests.Path gives for a slash path.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

using SOLLETRO;
using SOLLETRO.Localization;
using Quiz.GameView.Challenges;
using Quiz.GameView.Common;
using Quiz.GameView.States;
using Quiz.GameView.Views;

namespace Quiz.Tests
{
    /// <summary>
    /// The view's panels, rows and lists (stats panel, playlist rows, achievements list), on plain
    /// GameObjects shaped as their VGetReferences reads them: what a destroyed one still does, and
    /// what a list or row shows when it is given new content.
    /// </summary>
    public class ViewListsTests
    {
        private static void NewScene()
        {
            EngineLoop.Reset();
            GameObject root = new GameObject("Scene");
            root.AddComponent<GameManager>();
            root.AddComponent<Localize>();
            root.AddComponent<GVStatesManager>();
        }

        /// <summary>
        /// Two Adds on one path are expected to reach the same child, since the row's
        /// Difficulty/Label gets both a text mesh and a localizer.
        /// </summary>
        private static T Add<T>(GameObject root, string path) where T : Component, new()
        {
            return ViewScreensTests.Path(root, path).AddComponent<T>();
        }

        [Fact]
        public void ADestroyedStatsPanelNoLongerFollowsTheCurrentPlayer()
        {
            NewScene();
            GameObject panel = new GameObject("Stats");
            // Six text meshes and two clipped bars sit where GVPlayerStats reads them, and one
            // step lets the panel pick them up.
            foreach (string path in new[] { "Stats summary/Player games played", "Stats summary/Player ratio", "Stats bar/Victory number", "Stats bar/Lose number", "Stats bar/Draw number", "Best score/Score number" })
            {
                Add<tk2dTextMesh>(panel, path);
            }
            Add<tk2dClippedSprite>(panel, "Stats bar/Victory Bar");
            Add<tk2dClippedSprite>(panel, "Stats bar/Draw Bar");
            panel.AddComponent<GVPlayerStats>();
            EngineLoop.Step(0.05f);
            tk2dTextMesh total = panel.transform.Find("Stats summary/Player games played").GetComponent<tk2dTextMesh>();

            GVStatesManager.instance.CurrentPlayer = new Player(1L, string.Empty, "bob", string.Empty) { m_victories = 2 };
            // Object is UnityEngine.Object here. The panel is destroyed between the two
            // assignments, so the games-played text must keep bob's 2 and not change to ann's 5.
            Object.Destroy(panel);
            GVStatesManager.instance.CurrentPlayer = new Player(2L, string.Empty, "ann", string.Empty) { m_victories = 5 };

            Assert.Equal("2", total.text);
        }

        private static GVPlaylistListItem NewPlaylistRow()
        {
            NewScene();
            GameObject row = new GameObject("Row");
            foreach (string path in new[] { "Main", "Button", "Button/Icon", "Main/Locker", "Main/Difficulty/Level 1", "Main/Difficulty/Level 2", "Main/Difficulty/Level 3" })
            {
                Add<tk2dSprite>(row, path);
            }
            // Both meshes start white, so a later check can tell white apart from the colour an
            // available playlist sets.
            Add<tk2dTextMesh>(row, "Main/Name").color = Color.white;
            Add<tk2dTextMesh>(row, "Main/Difficulty/Label").color = Color.white;
            Add<tk2dTextMeshLocalized>(row, "Main/Difficulty/Label");
            Add<tk2dTextMeshLocalized>(row, "Main/Badges/Obsolete/Badge/Text");
            Add<tk2dTextMeshLocalized>(row, "Main/Badges/Deleted/Badge/Text");
            GVPlaylistListItem item = row.AddComponent<GVPlaylistListItem>();
            EngineLoop.Step(0.05f);
            return item;
        }

        [Fact]
        public void APlaylistRowGivenADownloadedPlaylistAfterAnAvailableOneTakesBackItsPlayableColours()
        {
            GVPlaylistListItem row = NewPlaylistRow();
            tk2dTextMesh name = row.transform.Find("Main/Name").GetComponent<tk2dTextMesh>();
            tk2dTextMesh difficulty = row.transform.Find("Main/Difficulty/Label").GetComponent<tk2dTextMesh>();

            // A playlist that is available but not downloaded moves the name away from white.
            // Assigning a downloaded one afterwards must turn both name and difficulty back to
            // white.
            row.Playlist = new Playlist("P1", "Pop", "STD", 1, 1, 0, 0);
            Assert.NotEqual(Color.white, name.color);
            row.Playlist = new Playlist("P2", "Rock", "STD", 1, 2, 0, 0) { m_downloaded = true };

            Assert.Equal(Color.white, name.color);
            Assert.Equal(Color.white, difficulty.color);
        }

        [Fact]
        public void ADestroyedPlaylistRowIsLeftAloneByALanguageChange()
        {
            GVPlaylistListItem row = NewPlaylistRow();
            tk2dTextMeshLocalized difficulty = row.transform.Find("Main/Difficulty/Label").GetComponent<tk2dTextMeshLocalized>();
            Playlist playlist = new Playlist("P1", "Pop", "STD", 1, 1, 0, 0);
            row.Playlist = playlist;

            // After VDestroyBehaviour, the difficulty is changed and Localize's start runs again.
            // The label must keep the key for level 1, the value set while the row was alive.
            row.VDestroyBehaviour();
            playlist.m_difficultyLevel = 3;
            Localize.instance.VStart();

            Assert.Equal("playlist.difficulty.1", difficulty.LocalizedKey);
        }

        private static GVViewAchievements NewAchievementsView()
        {
            NewScene();
            GameObject camera = new GameObject("Camera");
            camera.AddComponent<tk2dCamera>();
            camera.AddComponent<GVCamera>();

            GameObject title = new GameObject("Group title");
            title.AddComponent<tk2dTextMesh>();
            title.AddComponent<tk2dTextMeshLocalized>();
            GameObject item = new GameObject("Trophy");
            foreach (string path in new[] { "How", "What", "Locked/Values" })
            {
                Add<tk2dTextMesh>(item, path);
            }
            Add<tk2dSprite>(item, "Background");
            Add<tk2dClippedSprite>(item, "Progress bar/Bar");
            ViewScreensTests.Path(item, "Unlocked");
            ViewScreensTests.Path(item, "Information");
            item.AddComponent<GVAchievementListItem>();

            GameObject viewObject = new GameObject("Achievements");
            Add<tk2dUIScrollableArea>(viewObject, "Layout");
            Add<tk2dTiledSprite>(viewObject, "Layout/Scrollable/Content/Background/Repeatable");
            ViewScreensTests.Path(viewObject, "Layout/Scrollable/Content/List");
            Add<tk2dSprite>(viewObject, "Layout/Scrollable/Content/Avatar summary/Avatar");
            Add<tk2dTextMeshLocalized>(viewObject, "Layout/Scrollable/Content/Avatar summary/Ranking title");
            Add<tk2dTextMeshLocalized>(viewObject, "Layout/Scrollable/Content/Avatar summary/Ranking description");
            GVViewAchievements view = viewObject.AddComponent<GVViewAchievements>();
            // The group title and the item are given to the view before the step, so its setup
            // sees both.
            view.m_groupTitle = title.transform;
            view.m_achievementListItem = item.transform;
            EngineLoop.Step(0.05f);
            return view;
        }

        private static List<Achievement> Trophies(params int[] types)
        {
            List<Achievement> achievements = new List<Achievement>();
            foreach (int type in types)
            {
                // One achievement is made per type given, each with code trophy and a single
                // current amount of 0. Repeating a type puts several items in one group.
                achievements.Add(new Achievement { m_code = "trophy", m_type = type, m_currentAmounts = new[] { 0 } });
            }
            return achievements;
        }

        [Fact]
        public void AnAchievementsListAssignedAgainShowsOnlyTheNewGroupTitles()
        {
            GVViewAchievements view = NewAchievementsView();
            view.Achievements = Trophies(AchievementType.AVATAR, AchievementType.PLAYLIST);
            view.Achievements = Trophies(AchievementType.AVATAR, AchievementType.AVATAR);

            Transform list = view.transform.Find("Layout/Scrollable/Content/List");
            Assert.Single(list.GetComponentsInChildren<tk2dTextMeshLocalized>());
        }

        [Fact]
        public void AnAchievementsListGrowsItsContentLengthByWhatEachGroupTakesInTheLayout()
        {
            GVViewAchievements view = NewAchievementsView();
            tk2dUIScrollableArea area = view.transform.Find("Layout").GetComponent<tk2dUIScrollableArea>();
            Transform list = view.transform.Find("Layout/Scrollable/Content/List");

            view.Achievements = Trophies(AchievementType.AVATAR, AchievementType.AVATAR);
            float length = area.ContentLength;
            float bottom = list.GetComponentsInChildren<GVAchievementListItem>()[1].transform.localPosition.y;
            view.Achievements = Trophies(AchievementType.AVATAR, AchievementType.PLAYLIST);

            float lower = bottom - list.GetComponentsInChildren<GVAchievementListItem>()[1].transform.localPosition.y;
            Assert.Equal(lower, area.ContentLength - length, 3);
        }
    }
}
