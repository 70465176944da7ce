/*
 * Delegate types for form actions (create, edit and login) and for form errors given as
 * localization keys.
 */
namespace Quiz.GameView.Common
{
    public delegate void CreateActionHandler(string login, string email, string password);
    public delegate void EditActionHandler(string login, string email, string password);
    public delegate void FormErrorHandler(string errorLocalizedKey);
    public delegate void LoginActionHandler(string login, string password);
}
