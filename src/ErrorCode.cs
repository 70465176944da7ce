/// <summary>
/// Error codes are plain integer constants grouped by numeric range: 0–1 general, 10–12 actions and
/// version, 20–31 challenges, 401 for unauthorized resources, 530–543 accounts, 1000–1040 in steps
/// of ten for answer and transport problems, and 2000 for a missing clip. Every value is distinct,
/// so they can serve as switch cases. Being const, each value is copied into the code that uses it
/// at compile time, so changing a number means recompiling every assembly that references it.
/// </summary>
public class ErrorCode {

	public const int ARGUMENT_ERROR                         = 0;
	public const int DATABASE_ERROR                         = 1;
	
	public const int ACTION_NOT_ALLOWED                     = 10;
	public const int ACTION_NOT_PROVIDED                    = 11;
	public const int BAD_VERSION                            = 12;
	
	/// <summary>
	/// Challenge codes run from 20 to 31; 29 is not assigned.
	/// </summary>
	public const int CHALLENGE_NOT_FOUND                    = 20;
	public const int CHALLENGE_NO_PLAYLIST_FOUND            = 21;
	public const int CHALLENGE_NO_OPPONENT_PROVIDED         = 22;
	public const int CHALLENGE_FINISHED                     = 23;
	public const int CHALLENGE_NOT_USER_TURN                = 24;
	public const int CHALLENGE_CHALLENGE_YOURSELF           = 25;
	public const int CHALLENGE_ALREADY_EXISTS               = 26;
	public const int CHALLENGE_PLAYLIST_NOT_FOUND           = 27;
	public const int CHALLENGE_PLAYLIST_FILE_NOT_FOUND      = 28;
	public const int CHALLENGE_PLAYER_NOT_IN_CHALLENGE      = 30;
	public const int CHALLENGE_PLAYLIST_DEPRECATED			 = 31;
	
	/// <summary>
	/// Account codes use their own block starting at 530, well apart from the challenge block.
	/// </summary>
	public const int ACCOUNT_NICKNAME_REQUIRED              = 530;
	public const int ACCOUNT_EMAIL_REQUIRED                 = 531;
    public const int ACCOUNT_NICKNAME_USED                  = 532;
    public const int ACCOUNT_EMAIL_USED                     = 533;
    public const int ACCOUNT_PASSWORD_LOGIN_INVALID         = 534;
    public const int ACCOUNT_PLAYER_NOT_FOUND               = 535;
    public const int ACCOUNT_PLAYER_ALREADY_FRIEND          = 536;
    public const int ACCOUNT_PASSWORD_REQUIRED              = 537;
    public const int ACCOUNT_DESACTIVATED                   = 538;
    public const int ACCOUNT_OAUTH_GRANT_TYPE_INVALID       = 539;
    public const int ACCOUNT_FB_SESSION_ERROR               = 540;
    public const int ACCOUNT_PLAYER_NOT_FOUND_WITH_EMAIL    = 541;
    public const int ACCOUNT_NO_RANDOM_OPPONENT_FOUND       = 542; // Should not ever been shown to players
    public const int ACCOUNT_FACEBOOK_ID_ALREADY_EXISTS     = 543;
	
	/// <summary>
	/// Declared after the account block even though its value is lower; only the value matters when
	/// codes are compared.
	/// </summary>
	public const int RESOURCE_UNAUTHORIZED                  = 401;
	
	/// <summary>
	/// These five codes are spaced ten apart rather than being consecutive.
	/// </summary>
	public const int ANSWER_MALFORMED                       = 1000;
	public const int DATA_INCORRECT                         = 1010;
	public const int REQUEST_TIMEOUT                        = 1020;
	public const int UNKNOW                                 = 1030;
	public const int HOST_UNREACHABLE                       = 1040;
	
	public const int CLIP_NOT_FOUND                         = 2000;
}
