/*
 * Delegate for a theme change; the argument is the new theme.
 */
namespace Quiz.GameView.Themes
{
    public delegate void ThemeChangedHandler(string theme);
}
