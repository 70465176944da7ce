using System;
using SOLLETRO.Utils;

/// <summary>
/// Wrapper class for Symfony DateTime serialization.
/// </summary>
public class Date {
	
	[JSONField("date")]
	public string m_date;
	
	[JSONField("timezone_type")]
	public int m_timezoneType;
	
	[JSONField("timezone")]
	public string m_timezone;
	
	public Date() {
		
	}
	
	/// <summary>
	/// Gets a real DateTime.
	/// </summary>
	/// <returns>
	/// The date.
	/// </returns>
	public DateTime GetDate() {
		// Parses with the current culture. Unparsable text throws FormatException, and a null
		// string gives DateTime.MinValue. The timezone fields are not used.
		return System.Convert.ToDateTime(this.m_date);
	}
}
