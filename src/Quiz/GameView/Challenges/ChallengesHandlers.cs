/*
 * Delegate types for view actions that carry a playlist code, an option index or a friend id.
 */
namespace Quiz.GameView.Challenges
{
    public delegate void PlaylistActionHandler(string code);
    public delegate void OptionActionHandler(int index);
    public delegate void ProfileActionHandler(long friendId);
}
