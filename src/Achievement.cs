/*
 * Holds one achievement: five fields map to JSON keys through JSONField, the rest carry no
 * attribute, and a new instance starts with id -1 and displayed true.
 */
using SOLLETRO.Utils;

public class Achievement{
	[JSONField("id", null)]
	public int m_id;

	[JSONField("param", null)]
	public string m_code;

	[JSONField("type", null)]
	public int m_type;

	[JSONField("amount", null)]
	public int m_amount;

	[JSONField("showed", null)]
	public bool m_displayed;

	/// <summary>
	/// These four fields have no JSONField attribute, unlike the ones above.
	/// </summary>
	public bool m_unlocked;
	public string m_what;
	public string m_how;
	public int[] m_currentAmounts;
	public float m_progress;

	public Achievement(){
		m_id = -1;
		m_displayed = true;
	}
}
