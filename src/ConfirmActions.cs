/// <summary>
/// String keys for confirmation actions, kept as eight public constants; the class has no other
/// members and no behaviour.
/// </summary>
public class ConfirmActions
{
    public const string REMOVE_FRIEND = "remove_friend";
    public const string ERASE_ACCOUNT = "erase_account";
    public const string RATE_APP = "rate_app";
    public const string CONCEDE = "concede";
    public const string UNINSTALL = "uninstall";
    public const string FORGOT = "forgot";
    public const string QUIT = "quit";
    public const string UPDATE = "update";
}
