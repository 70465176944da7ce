/*
 * Checks single screens and list items, each built as a hand-made object tree under a scene root
 * that has a GameManager. Path creates each object and its parents from a slash-separated route,
 * and the test then adds the components the screen reads. One EngineLoop.Step wakes the screen
 * before it is used, so every test sets up its objects, steps a frame, then acts and asserts.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

using SOLLETRO;
using Quiz.GameView.Challenges;
using Quiz.GameView.States;
using Quiz.GameView.Views;

namespace Quiz.Tests
{
    /// <summary>
    /// Screens and list items of the view on plain GameObjects shaped as their VGetReferences
    /// reads them, woken by a GameManager on the first frame.
    /// </summary>
    public class ViewScreensTests
    {
        /// <summary>
        /// Resets the loop and gives the scene a GameManager, which wakes components on the next
        /// step.
        /// </summary>
        private static GameObject NewScene()
        {
            EngineLoop.Reset();
            GameObject root = new GameObject("Scene");
            root.AddComponent<GameManager>();
            return root;
        }

        /// <summary>
        /// The object at the given path under parent, made with its missing parts.
        /// </summary>
        internal static GameObject Path(GameObject parent, string path)
        {
            // Walks one name at a time and reuses any child already there. So "Score all
            // time/Score" and "Score all time/Victories" share one parent, and calling it twice
            // with the same path returns the same object.
            foreach (string name in path.Split('/'))
            {
                Transform child = parent.transform.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.parent = parent.transform;
                }
                parent = child.gameObject;
            }
            return parent;
        }

        [Fact]
        public void ARankRowReadsBackTheRankNumberItShows()
        {
            GameObject row = Path(NewScene(), "Row");
            foreach (string name in new[] { "Avatar", "Position", "Player name", "Score all time/Score", "Score all time/Victories", "Score all time/Defeats",
                                            "Score weekly/Victories", "Score weekly/Defeats", "Score weekly/Score", "Score weekly/Amount", "Background" })
                Path(row, name).AddComponent<tk2dTextMesh>();
            GVRankListItem item = row.AddComponent<GVRankListItem>();
            EngineLoop.Step(0.05f);

            item.RankNumber = 12;

            Assert.Equal(12, item.RankNumber);
        }

        [Fact]
        public void TheTurnStartNeedsNoPlaylistOnceTheChallengesPlaylistIsDownloaded()
        {
            GameObject screen = Path(NewScene(), "Turn start");
            // The Playlist object is made inactive before its item is added, and the second call
            // reaches that same object.
            Path(screen, "Layout/Content/Download/Playlist").SetActive(false);
            Path(screen, "Layout/Content/Download/Playlist").AddComponent<GVPlaylistListItem>();
            Path(screen, "Layout/Content/Taunt/Text");
            Path(screen, "Layout/Content/Taunt/Title");
            Path(screen, "Layout/Bottom/Button Concede container");
            Animator animator = screen.AddComponent<Animator>();
            GVViewChallengeTurnStart view = screen.AddComponent<GVViewChallengeTurnStart>();
            EngineLoop.Step(0.05f);
            // The states manager is created only after the first frame, and the test then reaches
            // it through GVStatesManager.instance.
            new GameObject("States").AddComponent<GVStatesManager>();
            Challenge challenge = new Challenge();
            // Both playlists carry the code "P1", and the one given to the view is marked
            // downloaded. Under these conditions the animator's "Playlist needed" flag must stay
            // false.
            challenge.m_playlist.m_code = "P1";
            GVStatesManager.instance.CurrentChallenge = challenge;

            Playlist playlist = new Playlist();
            playlist.m_code = "P1";
            playlist.m_downloaded = true;
            view.DownloadedPlaylist = playlist;

            Assert.False(animator.GetBool("Playlist needed"));
        }

        [Fact]
        public void TheViewsManagerStartsWithNoDefaultViewAndIgnoresANullKey()
        {
            GameObject views = Path(NewScene(), "Views");
            Path(views, "Background").AddComponent<Animator>();
            GVViewsManager manager = views.AddComponent<GVViewsManager>();
            EngineLoop.Step(0.05f);

            // A null key must be ignored, leaving the manager not switching.
            manager.SwitchToView(null);

            Assert.False(manager.Switching);
        }

        [Fact]
        public void TheYellPopupScoresSilenceWithoutAMicrophone()
        {
            GameObject popup = Path(NewScene(), "Yell");
            Path(popup, "Content/Score/Background/Number").AddComponent<tk2dTextMesh>();
            Path(popup, "Content/Score Title");
            popup.AddComponent<Animator>();
            GVPopupMiniChallengeYell yell = popup.AddComponent<GVPopupMiniChallengeYell>();
            yell.m_audio = popup.AddComponent<AudioSource>();
            List<float> yells = new List<float>();
            yell.YellAction += value => yells.Add(value);
            EngineLoop.Step(0.05f);

            yell.VShow();
            // Four steps of 0.1 s run 0.4 s after VShow. In that time exactly one yell is
            // reported, and its value is 0.
            for (int frame = 0; frame < 4; frame++)
                EngineLoop.Step(0.1f);

            Assert.Equal(new[] { 0f }, yells);
        }
    }
}
