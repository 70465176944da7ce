/*
 * Describes an avatar by id, display name and sprite name, where only the sprite maps to JSON.
 * Static helpers translate between levels 0 to 6 and their sprite names, and pick one of the
 * SPRITE_LB_TOP sprites for a Theme code. The sprite constants are the only link between these
 * lookups, so changing one string affects both directions.
 */
using UnityEngine;
using SOLLETRO.Utils;
using SOLLETRO.Localization;

public class Avatar{
	/// <summary>
	/// Fallback sprite for any level outside 0 to 6, including -1.
	/// </summary>
	public const string SPRITE_BASE = "avatar-egg";

	public const string SPRITE_0 = "avatar-0";
	public const string SPRITE_1 = "avatar-1";
	public const string SPRITE_2 = "avatar-2";
	public const string SPRITE_3 = "avatar-3";
	public const string SPRITE_4 = "avatar-4";
	public const string SPRITE_5 = "avatar-5";
	public const string SPRITE_6 = "avatar-6";

	public const string SPRITE_LB_TOP_WEEKLY = "avatar-top-weekly";
	public const string SPRITE_LB_TOP_VICTORIES = "avatar-top-wins";
	public const string SPRITE_LB_TOP_DEFEATS = "avatar-top-loses";
	public const string SPRITE_LB_TOP_AMOUNT = "avatar-top-played";
	public const string SPRITE_LB_TOP_EVER = "avatar-top-ever";
	public const string SPRITE_LB_TOP_STD = "avatar-top-std";
	public const string SPRITE_LB_TOP_STDD = "avatar-top-std-dark";
	public const string SPRITE_LB_TOP_GROOVY = "avatar-top-groovy";
	public const string SPRITE_LB_TOP_HAPPY = "avatar-top-happy";
	public const string SPRITE_LB_TOP_ROCK = "avatar-top-rock";
	public const string SPRITE_LB_TOP_ELECTRO = "avatar-top-electro";
	public const string SPRITE_LB_TOP_REPERAGE = "avatar-top-reperages";
	public const string SPRITE_LB_TOP_BS = "avatar-top-brandnewshit";
	public const string SPRITE_LB_TOP_BOF = "avatar-top-bof";
	public const string SPRITE_LB_TOP_JAZZ = "avatar-top-jazz";

	public int m_id;
	public string m_name;

	[JSONField("sprite", null)]
	public string m_sprite;

	public Avatar()
	{
		m_id = -1;
		m_sprite = string.Empty;
		m_name = string.Empty;
	}
	
	/// <summary>
	/// Chains to the default constructor first, so m_name starts empty and only id and sprite are
	/// set here.
	/// </summary>
	public Avatar(int id, string sprite) : this(){
		m_id = id;
		m_sprite = sprite;
	}

	/// <summary>
	/// Theme.A and any unmatched code, including null, both give the rock sprite.
	/// </summary>
	public static string GetAvatarSpriteFromThemeCode(string themeCode){
		switch (themeCode){
			case Theme.A:
				return SPRITE_LB_TOP_ROCK;
			case Theme.B:
				return SPRITE_LB_TOP_HAPPY;
			case Theme.C:
				return SPRITE_LB_TOP_ELECTRO;
			case Theme.D:
				return SPRITE_LB_TOP_GROOVY;
			case Theme.E:
				return SPRITE_LB_TOP_BS;
			case Theme.F:
				return SPRITE_LB_TOP_REPERAGE;
			case Theme.G:
				return SPRITE_LB_TOP_BOF;
			case Theme.H:
				return SPRITE_LB_TOP_JAZZ;
			case Theme.STD:
				return SPRITE_LB_TOP_STD;
			case Theme.STD_DARK:
				return SPRITE_LB_TOP_STDD;
		}

		return SPRITE_LB_TOP_ROCK;
	}

	/// <summary>
	/// Inverse of GetAvatarByLevel for levels 0 to 6: "avatar-3" gives 3, while SPRITE_BASE or any
	/// other string gives -1, which GetAvatarByLevel turns back into SPRITE_BASE.
	/// </summary>
	public static int GetLevelFromSprite(string sprite){
		switch(sprite){
			case SPRITE_0:
				return 0;
			case SPRITE_1:
				return 1;
			case SPRITE_2:
				return 2;
			case SPRITE_3:
				return 3;
			case SPRITE_4:
				return 4;
			case SPRITE_5:
				return 5;
			case SPRITE_6:
				return 6;
			default:
				return -1;
		}
	}
	
	/// <summary>
	/// Returns a fresh Avatar whose m_id stays -1 from the default constructor; only name and
	/// sprite are filled in.
	/// </summary>
	public static Avatar GetAvatarByLevel(int level){
		string sprite = SPRITE_BASE;
		
		switch(level)
		{
			case 0: sprite = SPRITE_0; break;
			case 1: sprite = SPRITE_1; break;
			case 2: sprite = SPRITE_2; break;
			case 3: sprite = SPRITE_3; break;
			case 4: sprite = SPRITE_4; break;
			case 5: sprite = SPRITE_5; break;
			case 6: sprite = SPRITE_6; break;
		}
		
		// Level -1 uses the key global.avatar.base; any other level formats
		// global.avatar.{level}.title, so level 7 gets the egg sprite with the key
		// global.avatar.7.title.
		return new Avatar(){
			m_name = Localize.instance.ThatString (level.Equals (-1) ? "global.avatar.base" : string.Format ("global.avatar.{0}.title", level)),
			m_sprite = sprite
		};
	}
}
