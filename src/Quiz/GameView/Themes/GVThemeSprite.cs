/*
 * Lets one tk2d sprite follow the active theme by swapping in a new collection while keeping the
 * current sprite name. GVThemeManager calls ChangeSprite on each of these it found at start-up.
 */
namespace Quiz.GameView.Themes
{
    using UnityEngine;
    using SOLLETRO;

    public class GVThemeSprite : SOLLETRO.GameBehaviour
    {
        private tk2dBaseSprite m_sprite;

        /// <summary>
        /// Looked up once, then cached. The lookup runs again only while no tk2dBaseSprite
        /// component has been found.
        /// </summary>
        private tk2dBaseSprite Sprite
        {
            get
            {
                if (this.m_sprite == null)
                {
                    this.m_sprite = base.GetComponent<tk2dBaseSprite>();
                }
                return this.m_sprite;
            }
        }

        public void ChangeSprite(tk2dSpriteCollectionData spriteCollection)
        {
            if ((this.Sprite != null))
            {
                // The frame is looked up by name, so each theme collection must contain a sprite
                // with this same name.
                string spriteName = this.Sprite.CurrentSprite.name;
                this.Sprite.SetSprite(spriteCollection, spriteName);
            }
            else
            {
                GameManager.instance.LogWarning("THEME: No base sprite on this gameobject.", this);
            }
        }
    }
}
