/*
 * Names the theme codes and maps a UI element kind plus a theme code to a Color. GetColorOf picks
 * a 0-255 RGB triple from a per-kind switch, then scales it to Unity's 0-1 range and forces full
 * opacity. Any kind or theme code not listed keeps the white default.
 */
using UnityEngine;

public class Theme
{
    /// <summary>
    /// These are the exact strings matched here and in Avatar.GetAvatarSpriteFromThemeCode;
    /// STD_DARK's code is "STDD", not its field name.
    /// </summary>
    public const string STD = "STD";
    public const string STD_DARK = "STDD";

    public const string A = "A";
    public const string B = "B";
    public const string C = "C";
    public const string D = "D";
    public const string E = "E";
    public const string F = "F";
    public const string G = "G";
    public const string H = "H";
	
	/// <summary>
	/// type is matched case-sensitively against score, vs, end, round, nickname, question and
	/// options; a null type throws on the first Equals call, while a null theme just keeps white.
	/// </summary>
	public static Color GetColorOf(string type, string theme)
	{
		// Components are written on a 0-255 scale although Color expects 0-1; the division before
		// returning brings them into range, so every entry must use the same 0-255 scale.
		Color color = new Color(255, 255, 255);
		
		// Each branch only overwrites the white default; a theme code absent from its switch falls
		// through with white.
		if(type.Equals("score"))
		{
			switch (theme)
			{
				case STD:
				color = new Color(201, 21, 110);
				break;
				case STD_DARK:
				color = new Color(255, 255, 255);
				break;
				case A: 
                color = new Color(159, 0, 65);
                break;
                case B:
                    color = new Color(255, 255, 255);
                    break;
                case C:
                    color = new Color(255, 255, 255);
                    break;
                case D:
                    color = new Color(73, 18, 24);
                    break;
                case E:
                    color = new Color(255, 255, 255);
                    break;
                case F:
                    color = new Color(255, 255, 255);
                    break;
                case G:
                    color = new Color(0, 0, 0);
                    break;
                case H:
                    color = new Color(42,41,47);
				break;
			}
		}
		else if(type.Equals("vs"))
		{
			// This table matches the end table except at F, which is (255, 255, 255) here, and G,
			// which is (252, 222, 188) here but black under end.
			switch (theme)
			{
				case STD:
				color = new Color(65, 93, 94);
				break;
				case STD_DARK:
				color = new Color(19, 45, 60);
				break;
				case A:
				color = new Color(159, 0, 65);
				break;
				case B:
				color = new Color(110, 8, 180);
				break;
				case C:
				color = new Color(221, 29, 130);
				break;
				case D:
				color = new Color(234, 36, 37);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(255, 255, 255);
				break;
				case G:
				color = new Color(252, 222, 188);
				break;
				case H:
				color = new Color(42,41,47);
				break;
			}
		}
		else if(type.Equals("end"))
		{
			switch (theme)
			{
				case STD:
				color = new Color(65, 93, 94);
				break;
				case STD_DARK:
				color = new Color(19, 45, 60);
				break;
				case A:
				color = new Color(159, 0, 65);
				break;
				case B:
				color = new Color(110, 8, 180);
				break;
				case C:
				color = new Color(221, 29, 130);
				break;
				case D:
				color = new Color(234, 36, 37);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(230, 117, 104);
				break;
				case G:
				color = new Color(0, 0, 0);
				break;
				case H:
				color = new Color(42,41,47);
				break;
			}
		}
		else if(type.Equals("round"))
		{
			switch (theme)
			{
				case STD:
				color = new Color(192, 193, 4);
				break;
				case STD_DARK:
				color = new Color(115, 5, 55);
				break;
				case A:
				color = new Color(200, 147, 0);
				break;
				case B:
				color = new Color(63, 141, 255);
				break;
				case C:
				color = new Color(121, 92, 255);
				break;
				case D:
				color = new Color(255, 190, 91);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(230, 117, 104);
				break;
				case G:
				color = new Color(0, 0, 0);
				break;
				case H:
				color = new Color(254,255,238);
				break;
			}
		}
		else if(type.Equals("nickname"))
		{
			// Nickname, question and options are white under most themes, and E is black in all
			// three.
			switch (theme)
			{
				case STD:
				color = new Color(255, 255, 255);
				break;
				case STD_DARK:
				color = new Color(255, 255, 255);
				break;
				case A:
				color = new Color(255, 255, 255);
				break;
				case B:
				color = new Color(255, 255, 255);
				break;
				case C:
				color = new Color(255, 255, 255);
				break;
				case D:
				color = new Color(255, 255, 255);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(0, 0, 0);
				break;
				case G:
				color = new Color(252, 222, 188);
				break;
				case H:
				color = new Color(254,255,238);
				break;
			}
		}
		else if(type.Equals("question"))
		{
			switch (theme)
			{
				case STD:
				color = new Color(255, 255, 255);
				break;
				case STD_DARK:
				color = new Color(255, 255, 255);
				break;
				case A:
				color = new Color(255, 255, 255);
				break;
				case B:
				color = new Color(255, 255, 255);
				break;
				case C:
				color = new Color(255, 255, 255);
				break;
				case D:
				color = new Color(255, 255, 255);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(255, 255, 255);
				break;
				case G:
				color = new Color(0, 0, 0);
				break;
				case H:
				color = new Color(143,128,149);
				break;
			}
		}
		else if(type.Equals("options"))
		{
			switch (theme)
			{
				case STD:
				color = new Color(255, 255, 255);
				break;
				case STD_DARK:
				color = new Color(255, 255, 255);
				break;
				case A:
				color = new Color(255, 255, 255);
				break;
				case B:
				color = new Color(255, 255, 255);
				break;
				case C:
				color = new Color(255, 255, 255);
				break;
				case D:
				color = new Color(255, 255, 255);
				break;
				case E:
				color = new Color(0, 0, 0);
				break;
				case F:
				color = new Color(255, 255, 255);
				break;
				case G:
				color = new Color(0, 0, 0);
				break;
				case H:
				color = new Color(254,255,238);
				break;
			}
		}

		// Color's / operator divides all four channels, so score under STD, (201, 21, 110),
		// becomes about (0.788, 0.082, 0.431), and alpha 1 becomes 1/255.
		color = color / 255;
		// Restores full opacity after the division shrank alpha to 1/255; without it every
		// returned color would be nearly transparent.
		color.a = 1;

		return color;
	}
}
