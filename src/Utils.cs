/*
 * Trims outer whitespace, then removes every backslash: " a\b " becomes "ab"; null throws.
 */
using System;

public class Utils
{
	public static string SanitizeString(string value){
		return value.Trim().Replace("\\", string.Empty);
	}
}
