using System;
using System.Collections.Generic;
using SOLLETRO.Utils;
using UnityEngine;
/// <summary>
/// Track.
/// </summary>
public class Track {
	
	
	/// <summary>
	/// The fetchable fields...
	/// </summary>
	public const string FIELD_NAME = "name";
	/// <summary>
	/// These keys are accepted by GetField(string). Any other name returns an empty string.
	/// </summary>
	public const string FIELD_ARTIST = "artist";
	public const string FIELD_YEAR = "year";
	
	/// <summary>
	/// Song's unique ID SylaVel-328
	/// </summary>
	[JSONField("id")]
	public string m_songID;
	
	/// <summary>
	/// Track's path.
	/// </summary>
	public string m_path;
	
	/// <summary>
	/// Track's video path.
	/// </summary>
	public string m_videoPath;
	
	/// <summary>
	/// The track name.
	/// </summary>
	public string m_songName;
	
	/// <summary>
	/// The track artist.
	/// </summary>
	public string m_artist;
	
	/// <summary>
	/// The track's sound type.
	/// </summary>
	public string m_sound;
	
	/// <summary>
	/// The track's year.
	/// </summary>
	public int m_year;
	
	/// <summary>
	/// The track's genre.
	/// </summary>
	public string m_genre;
	
	/// <summary>
	/// The track's voice.
	/// </summary>
	public string m_voice;
	
	/// <summary>
	/// Track's language.
	/// </summary>
	public string m_lang;
	
	/// <summary>
	/// Holds the columns from index 6 onward. See GetField(int).
	/// </summary>
	public List<string> m_additionalFields;
	
	/// <summary>
	/// Is this track stored in device memory (not in cache) ?
	/// </summary>
	/// <value>
	/// true if local
	/// </value>
	public bool m_local;
	
	/// <summary>
	/// Each filtered list that Playlist.AddTrack put this track into.
	/// </summary>
	public List<List<Track>> m_refLists;

	public Track() {
		this.m_songID = string.Empty;
		this.m_path = string.Empty;
		this.m_songName = string.Empty;
		this.m_artist = string.Empty;
		this.m_sound = string.Empty;
		this.m_year = -1;
		this.m_genre = string.Empty;
		this.m_voice = string.Empty;
		this.m_lang = string.Empty;
		this.m_additionalFields = new List<string>();
		this.m_refLists = new List<List<Track>>();
	}

	public string GetField(string fieldName) {
		switch (fieldName) {
		case FIELD_NAME:
			return this.m_songName;
		case FIELD_ARTIST:
			return this.m_artist;
		case FIELD_YEAR:
			// An unset year comes out as "-1".
			return this.m_year.ToString();
		default:
			return string.Empty;
		}
	}
	
	public string GetField(int columnIndex) {
		string result;
		
		try {
			// Column 6 maps to m_additionalFields[0]. Columns below 6 give a negative index, which
			// also throws ArgumentOutOfRangeException, so both cases return an empty string.
			result = this.m_additionalFields[columnIndex - 6]; // Allow to skip the six basic fields
		} catch(ArgumentOutOfRangeException) {
			result = string.Empty;
		}
		
		return result;
	}
}
