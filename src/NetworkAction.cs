/// <summary>
/// Network action.
/// </summary>
public class NetworkAction {
    /// <summary>
    /// Several string values differ from their constant names (CREATE_ACCOUNT is "save_account",
    /// REFRESH_FRIENDS is "get_friends"), so search by the string value when matching an action
    /// name against messages.
    /// </summary>
    public const string REFRESH_TOKEN            = "refresh_token";
    public const string CREATE_ACCOUNT           = "save_account";
    public const string AUTHENTICATE             = "authenticate";
    public const string ACCOUNT_EXISTS           = "account_exists";
    public const string SEARCH_ACCOUNT           = "search_people";
    public const string REFRESH_FRIENDS          = "get_friends";
    public const string ADD_FRIEND               = "add_friend";
    public const string REMOVE_FRIEND            = "remove_friend";
    public const string RECOVER_PASSWORD         = "retrieve_password";
    public const string DELETE_ACCOUNT           = "erase_account";
    public const string GET_FRIENDS_PLAYING_FB   = "get_friends_playing_fb";
    public const string GET_LEADERBOARD		  = "get_leaderboard";
	public const string GET_TOP      			  = "get_top";
	
	/// <summary>
	/// The values spell out the prefixes: LB_AT_ means "all_time" and LB_PE_ means "periodical",
	/// which matches the "at" and "pe" type parts that Player.GetLeaderboardOrNull parses.
	/// </summary>
	public const string LB_AT_SCORE  			  = "get_top_score_all_time";
	public const string LB_AT_PLAYLIST			  = "get_top_playlist_all_time";
	public const string LB_PE_SCORE  			  = "get_top_score_periodical";
	public const string LB_PE_VICTORIES  		  = "get_top_victories_periodical";
	public const string LB_PE_DEFEATS  		  = "get_top_defeats_periodical";
	public const string LB_PE_AMOUNT  			  = "get_top_amount_periodical";
    
    /// <summary>
    /// This group covers data refresh, challenges, playlists and taunts. Request.GetRequest takes
    /// its action as a plain string, which any of these constants can supply.
    /// </summary>
    public const string REFRESH_DATA             = "refresh_data";
    public const string GET_RANDOM_OPPONENT      = "get_random_opponent";
    public const string SAVE_CHALLENGE           = "save_challenge";
    public const string ENTER_CHALLENGE          = "enter_challenge";
    public const string POKE                     = "poke";
    public const string FINISH_ROUND             = "finish_round";
    public const string GET_PLAYLISTS            = "get_playlists";
    public const string GET_PLAYLIST             = "load_playlist";
    public const string SEND_TAUNT               = "send_taunt";
    public const string CONCEDE_CHALLENGE        = "concede_challenge";
}
