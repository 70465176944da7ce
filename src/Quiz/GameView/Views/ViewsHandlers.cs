/*
 * Delegate types for view and popup changes, adding a friend, searching and search errors.
 */
namespace Quiz.GameView.Views
{
    public delegate void ViewChangedHandler(string view);
    public delegate void PopupChangedHandler(string popup);
    public delegate void AddFriendActionHandler(long id);
    public delegate void SearchActionHandler(string keyword);
    public delegate void SearchErrorHandler(string errorLocalizedKey);
}
