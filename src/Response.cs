/*
 * Maps a reply onto messageType, what, message, syncNumber and data, each starting non-null. The
 * constants name keys and messageType values; KEY_TYPE is "type", while the serialized field uses
 * "messageType".
 */
using SOLLETRO.Utils;

/// <summary>
/// Response.
/// </summary>
public class Response {
	
	public const string KEY_WHAT = "what";
	
	public const string KEY_DATA = "data";
	
	public const string KEY_TYPE = "type";
	
	public const string KEY_MESSAGE ="message";
	
	public const string TYPE_SUCCESS = "success";
	
	public const string TYPE_ERROR = "error";
	
	public const string TYPE_INFO = "info";
	
	[JSONField("messageType")]
	public string m_type = string.Empty;
	
	[JSONField("what")]
	public string m_what = string.Empty;
	
	[JSONField("message")]
	public string m_message = string.Empty;
	
	[JSONField("syncNumber")]
	public int m_syncNumber = -1;
	
	[JSONField("data")]
	public System.Object m_data = new object();
	
	/// <summary>
	/// Has no JSONField attribute, so it is not filled from the reply.
	/// </summary>
	public float m_time;
}
