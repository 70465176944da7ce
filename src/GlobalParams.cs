/*
 * Compile-time constants shared across the game: version, screen setting, contact and store
 * values, and a saved-preferences key name, each baked into the code that uses it.
 */
using UnityEngine;

public class GlobalParams 
{
    public const string GAME_VERSION = "1.5.3";

	public const int SCREEN_SLEEP = 10;
	public const string CONTACT_EMAIL = "contact@quizradio.example";
    public const string PLAYSTORE_ID = "https://play.google.com/store/apps/details?id=com.example.quizradio";
    public const string APPSTORE_URL = "https://itunes.apple.com/app/id000000000";
	
	// SharedPrefs
	public const string ACCESS_GRANTED_PREFSKEY = "accessGranted";
}
