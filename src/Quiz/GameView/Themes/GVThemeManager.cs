/*
 * Switches the sprite collection that themed sprites draw from, and tells listeners when the theme
 * changes. Setting CurrentTheme stores the name, loads the tk2d collection of that name, and falls
 * back to Theme.STD with a warning when it is missing. Every cached GVThemeSprite is then pointed
 * at the loaded collection. Only after that is ThemeChanged raised, so handlers can read
 * SpriteCollection and get the new data. The sprite list is gathered once in Awake.
 */
namespace Quiz.GameView.Themes
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using SOLLETRO;

    public class GVThemeManager : SOLLETRO.GameBehaviour
    {
        public event ThemeChangedHandler ThemeChanged;

        public static GVThemeManager instance;

        private GVThemeSprite[] m_themeSprites;
        private tk2dSpriteCollectionData m_currentCollection;
        /// <summary>
        /// Keeps the requested name even when LoadData had to fall back to STD.
        /// </summary>
        private string m_theme;

        public string CurrentTheme
        {
            get
            {
                return this.m_theme;
            }
            set
            {
                this.m_theme = value;
                this.ChangeTheme(value);
            }
        }

        public tk2dSpriteCollectionData SpriteCollection
        {
            get
            {
                return this.m_currentCollection;
            }
        }

        internal void Awake()
        {
            GVThemeManager.instance = this;
            // FindObjectsOfType only returns active objects that exist at this moment. Sprites
            // created or activated later are not refreshed by theme changes.
            this.m_themeSprites = UnityEngine.Object.FindObjectsOfType<GVThemeSprite>();
        }

        /// <summary>
        /// Sprites are refreshed before the event fires, so listeners never see the old collection.
        /// </summary>
        private void ChangeTheme(string theme)
        {
            this.RefreshSprites(this.LoadData(theme));
            this.OnCurrentThemeChanged(theme);
        }

        private tk2dSpriteCollectionData LoadData(string theme)
        {
            tk2dSpriteCollectionData data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(theme);
            if (data == null)
            {
                GameManager.instance.LogWarning("THEME: Theme " + theme + " not found. Switching to STD.", this);
                data = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(Theme.STD);
            }
            return data;
        }

        private void RefreshSprites(tk2dSpriteCollectionData spriteCollection)
        {
            // Stored before the loop so SpriteCollection already reports the new collection while
            // sprites are being swapped.
            this.m_currentCollection = spriteCollection;

            for(int i = 0; i < this.m_themeSprites.Length; i++)
            {
                this.m_themeSprites[i].ChangeSprite(spriteCollection);
            }
        }

        private void OnCurrentThemeChanged(string theme)
        {
            if (this.ThemeChanged != null)
            {
                this.ThemeChanged(theme);
            }
        }
    }
}
