/*
 * Keys passed to GVPopupsManager, which matches them against each child GVPopup's m_key. A key
 * works only if a child popup carries the same string. ShowPopup skips the background for
 * MINIGAME_START, MINIGAME_SHOUT, MINIGAME_SHAKE and MINIGAME_TAP.
 */
namespace Quiz.GameView.Views
{
    /// <summary>
    /// Static list of Popups keys
    /// </summary>
    public class Popups
    {
        // Constants
        public const string TUTORIAL = "TUTORIAL";
        public const string DOWNLOAD = "DOWNLOAD";
        public const string LOADING = "LOADING";
        public const string MESSAGE = "MESSAGE";
        public const string GIFT = "GIFT";

        public const string MINIGAME_START = "MINIGAME_START";
        public const string MINIGAME_TAP = "MINIGAME_TAP";
        public const string MINIGAME_SHOUT = "MINIGAME_SHOUT";
        public const string MINIGAME_SHAKE = "MINIGAME_SHAKE";
        public const string MINIGAME_SWIPE = "MINIGAME_SWIPE";

        public const string ACHIEVEMENTS = "ACHIEVEMENTS";
        public const string ACHIEVEMENT_EXAMPLE = "ACHIEVEMENT_EXAMPLE";
        public const string EASTEREGG_SOUNDS = "EASTEREGG_SOUNDS";
        public const string GRANT_ACCESS = "GRANT_ACCESS";
    }
}
