using UnityEngine;
using System.Collections.Generic;
using SOLLETRO.Utils;

/// <summary>
/// Playlist.
/// </summary>
/// SOLLETRO-456: This class is now completely serializable. Please update this file ALONG WITH ServerPlaylist.
public class Playlist {
	
	/// <summary>
	/// Playlist's unique code.
	/// </summary>
	[JSONField("code")]
	public string m_code;
	
	/// <summary>
	/// Playlist's name.
	/// </summary>
	[JSONField("name")]
	public string m_name;
	
	/// <summary>
	/// Playlist's theme.
	/// </summary>
	[JSONField("theme")]
	public string m_theme;
	
	/// <summary>
	/// Playlist's version.
	/// </summary>
	[JSONField("version")]
	public int m_version;
	
	/// <summary>
	/// Playlist difficulty level
	/// </summary>
	[JSONField("difficulty")]
	public int m_difficultyLevel = -1;
	
	/// <summary>
	/// Number of victories required to have access to this playlist.
	/// </summary>
	[JSONField("requiredVictories")]
	public int m_requiredVictories = 0;
	
	/// <summary>
	/// Number of points required to have access to this playlist.
	/// </summary>
	[JSONField("requiredScore")]
	public int m_requiredScore = 0;
	
	/// <summary>
	/// Checksum of the playlist's content.
	/// </summary>
	[JSONField("dataChecksum")]
	public string m_dataChecksum;
	
	/// <summary>
	/// The three default weights add up to 1.0 (0.80 + 0.15 + 0.05).
	/// </summary>
	[JSONField("weightedArtist")]
	public float m_weightedArtist = 0.80f;
	
	[JSONField("weightedTitle")]
	public float m_weightedTitle = 0.15f;
	
	[JSONField("weightedYear")]
	public float m_weightedYear = 0.05f;
	
	
	/// SOLLETRO-421
	[JSONField("achievement")]
	public Achievement m_achievement;
	
	/// <summary>
	/// Additional columns.
	/// </summary>
	[JSONField("additionalColumns")]
	public List<PlaylistColumn> m_additionalColumns;
	
	/// <summary>
	/// Is it locked for the current user ?
	/// SOLLETRO-425 : is not used anymore since the first step of regrouping playlists in categories/levels.
	/// </summary>
	public bool m_locked; 
	
	/// <summary>
	/// Marks the playlist as already loaded
	/// </summary>
	public bool m_loaded; // SOLLETRO-346
	
	/// <summary>
	/// Marks the playlist as ready to use.
	/// </summary>
	public bool m_downloaded;
	
	/// <summary>
	/// Marks the playlist as issued from the locally stored in the device (online mode having adopted this playlist).
	/// </summary>
	public bool m_local; 
	
	/// <summary>
	/// Marks the playlist/music/track as obsolete.
	/// </summary>
	public bool m_obsolete;
	
	
	public bool m_noMoreExists;
	
	
	public bool m_checkedOnServer;
	
	
	/// <summary>
	/// Gets or sets the physical location.
	/// </summary>
	/// <value>
	/// The physical location.
	/// </value>
	public string m_physicalLocation;
	
	/// <summary>
	/// The list of tracks filtered by two keys: voice, language
	/// </summary>
	public Dictionary<char, Dictionary<char, List<Track>>> m_filteredTracks;
	
	/// <summary>
	/// The index of tracks by song's real ID.
	/// </summary>
	public Dictionary<string, Track> m_realTracksIndex;
	
	/// <summary>
	/// The list of all tracks, SylaVel-328
	/// </summary>
	public List<Track> m_allTracksIndex;

	public Playlist() {
		
		this.m_code = string.Empty;
		this.m_name = string.Empty;
		this.m_theme = string.Empty;
		this.m_version = -1;
		this.m_difficultyLevel = -1;
		this.m_requiredVictories = 0;
		this.m_requiredScore = 0;
		this.m_additionalColumns = new List<PlaylistColumn>();
		
		this.m_weightedArtist = 0.80f;
		this.m_weightedTitle = 0.15f;
		this.m_weightedYear = 0.05f;
		// With m_noMoreExists starting true and m_checkedOnServer false, IsDeleted becomes true as
		// soon as m_checkedOnServer is set, unless m_noMoreExists has been cleared first.
		this.m_noMoreExists = true;
		this.m_checkedOnServer = false;
		
		this.m_allTracksIndex = new List<Track>();
		this.m_filteredTracks = new Dictionary<char, Dictionary<char, List<Track>>>();
		this.m_realTracksIndex = new Dictionary<string, Track>();
	}
	
	public Playlist(string id, string name, string theme, int version, int difficultyLevel, int requiredVictories, int requiredScore) : this() {
		this.m_code = id;
		this.m_name = name;
		this.m_theme = theme;
		this.m_version = version;
		this.m_difficultyLevel = difficultyLevel;
		this.m_requiredVictories = requiredVictories;
		this.m_requiredScore = requiredScore;
	}
	
	public bool IsDeleted {
		get {
			return this.m_noMoreExists && this.m_checkedOnServer;
		}
	}

	public bool IsEasy {
		get {
			// Levels are 1 to 3. The default -1 matches none of IsEasy, IsMedium or IsHard.
			return this.m_difficultyLevel.Equals(1);
		}
	}
	
	public bool IsMedium {
		get {
			return this.m_difficultyLevel.Equals(2);
		}
	}
	
	public bool IsHard {
		get {
			return this.m_difficultyLevel.Equals(3);
		}
	}
	
	/// <summary>
	/// Adds the track in "All tracks" list and in lists reachable with multiple keys
	/// </summary>
	public void AddTrack(Track track) {
		
		// Track does not override Equals, so this checks for the same instance.
		if (!this.m_allTracksIndex.Contains(track)) {
			this.m_allTracksIndex.Add(track);
		}
		
		// Tracks with an empty id are never indexed. For a repeated id, the first track added is
		// kept.
		if (track.m_songID != string.Empty && !this.m_realTracksIndex.ContainsKey(track.m_songID)) {
			this.m_realTracksIndex.Add(track.m_songID, track);
		}
		
		// Converting voices to an array of elements (might be several letters)
		char[] voices = track.m_voice.ToCharArray();
		int l_voices = voices.Length;
		
		// '!' is the bucket for tracks without a voice. Languages use the same rule below.
		if (voices.Length.Equals(0)) {
			voices = new char[1] { '!' };
			l_voices = 1;
		}
		
		Dictionary<char, List<Track>>[] curVoiceTracks = new Dictionary<char, List<Track>>[l_voices];
		
		// Getting the voice+language sublist reference, creating the containers if not existing yet
		for (int i = 0; i < voices.Length; i++) {
			if (!this.m_filteredTracks.ContainsKey(voices[i])) {
				curVoiceTracks[i] = new Dictionary<char, List<Track>>();
				this.m_filteredTracks.Add(voices[i], curVoiceTracks[i]);
			} else {
				curVoiceTracks[i] = this.m_filteredTracks[voices[i]];
			}
		}
		
		// Converting languages to an array of elements (might be several letters)
		char[] langs = track.m_lang.ToCharArray();
		
		if (langs.Length.Equals(0)) {
			langs = new char[1] { '!' };
		}

		List<Track> curLangTracks;
		
		// SylaVel-267/310: Automated extra voices and languages SOLLETRO-466
		for (int vi = 0; vi < curVoiceTracks.Length; vi++) {
			for (int li = 0; li < langs.Length; li++) {
				if (!curVoiceTracks[vi].ContainsKey(langs[li])) {
					curLangTracks = new List<Track>();
					curVoiceTracks[vi].Add(langs[li], curLangTracks);
				} else {
					curLangTracks = curVoiceTracks[vi][langs[li]];
				}
				
				curLangTracks.Add(track);
				track.m_refLists.Add(curLangTracks);
			}
		}
	}
	
	public Track GetTrack(string trackId) {
		// Returns null for an unknown id. Tracks added with an empty id are never found here.
		if (this.m_realTracksIndex.ContainsKey(trackId)) {
			return this.m_realTracksIndex[trackId];
		} else {
			return null;
		}
	}
}

/// <summary>
/// Playlist column.
/// </summary>
public class PlaylistColumn {
	public int m_columnIndex;
	public int m_questionType;
	public float m_weight;
}
