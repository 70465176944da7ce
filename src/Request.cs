/*
 * A request is built in two layers: fields marked JSONField (syncNumber, action, data, api,
 * gameVersion) are serialized under those keys, and the unmarked fields hold client-side settings
 * such as caching, callbacks and the expected response type. GetCachedRequest calls GetRequest and
 * then switches on caching with a key and a lifetime.
 */
using System;
using System.Collections.Generic;
using SOLLETRO.Utils;

/// <summary>
/// Request.
/// </summary>
public class Request {
	
	[JSONField("syncNumber", 1)]
	public int m_syncNumber = -1;
	
	[JSONField("action", 1)]
	public string m_action;
	
	[JSONField("data", 1)]
	public Dictionary<string, System.Object> m_data;
	
	[JSONField("api", 1)]
	public string m_api;
	
	[JSONField("gameVersion", 1)]
	public string m_gameVersion;
	
	
	public bool m_cached = false;
	
	
	public string m_cacheKey;
	

	public float m_cacheLifetime;
	
	public bool m_buffered;
	
	public bool m_silent;
	
	public int[] m_jsonFilters;
	
	public bool m_inProgress;
	
	public Dictionary<string, string> m_addPostArgs;
	
	public ResponseHandler m_successCallback;
	
	public ResponseHandler m_errorCallback;
	
	public Type m_expectedType;
	
	
	/// <summary>
	/// Data starts as an empty dictionary, but GetRequest replaces it with whatever dictionary the
	/// caller passes.
	/// </summary>
	public Request() {
		this.m_syncNumber = -1;
		this.m_action = string.Empty;
		this.m_data = new Dictionary<string, object>();
		this.m_cached = false;
	}

	/// <summary>
	/// Sets only type, action, api, data and callbacks. The game version, buffering, silence,
	/// filters and extra POST arguments keep their defaults unless the caller assigns them.
	/// </summary>
	public static Request GetRequest(Type expectedType, string action, string api, Dictionary<string, System.Object> data, ResponseHandler sucessCallback, ResponseHandler errorCallback) {
		Request request = new Request();
		request.m_expectedType = expectedType;
		request.m_action = action;
		request.m_data = data;
		request.m_api = api;
		request.m_successCallback = sucessCallback;
		request.m_errorCallback = errorCallback;
		return request;
	}
	
	public static Request GetCachedRequest (Type expectedType, string action, string api, Dictionary<string, System.Object> data, string cacheKey, float lifetime, ResponseHandler sucessCallback, ResponseHandler errorCallback) {
		Request request = Request.GetRequest(expectedType, action, api, data, sucessCallback, errorCallback);
		request.m_cached = true;
		request.m_cacheKey = cacheKey;
		request.m_cacheLifetime = lifetime;
		return request;
	}
}
