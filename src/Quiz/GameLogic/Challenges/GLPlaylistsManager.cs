/*
 * Keeps the list of playlists the player can choose from and installs new ones from the server. A
 * refresh clears the list and adds the built-in playlist. It then adds each downloaded folder
 * whose data file decrypts and whose metadata hash matches, optionally raises the change event,
 * and merges the server list, marking older installed copies obsolete and appending playlists not
 * yet installed. A download starts in DownloadPlaylist, is polled every fixed update through
 * Download, and on completion writes the zip, extracts it after a short delay, encrypts the data
 * file and refreshes. Only one download is held at a time, in m_currentDownload, and LoadPlaylist
 * reads a playlist's track lines on first use.
 */
using UnityEngine;
using System;
using SOLLETRO;
using System.Collections.Generic;
using System.IO;
using SOLLETRO.Utils;
using SOLLETRO.Security;
using SOLLETRO.Localization;
using Lib.Utils.Timer;
using Quiz.GameLogic.Data;
using System.Security.Cryptography;
using Quiz.GameLogic.Accounts;
using Quiz.GameLogic.Achievements;

namespace Quiz.GameLogic.Challenges
{
    public class GLPlaylistsManager : GameBehaviour
    {
        #region VARIABLES
        /// <summary>
        /// Names both the downloads folder under persistentDataPath and, through LocalPath, the
        /// Resources folder that holds the built-in playlist.
        /// </summary>
        private const string PLAYLISTS_LOCATIONS = "Playlists";
        private const string TRACKS_FOLDER = "Tracks";
        private const string VIDEOS_FOLDER = "Clips";
        /// <summary>
        /// The metadata file holds one semicolon-separated line per track; the playlist data file
        /// holds the playlist's JSON description, encrypted on disk after installation.
        /// </summary>
        private const string PLAYLIST_METAFILE = "metadata";
        private const string METAFILE_EXTENSION = ".txt";
        private const string PLAYLIST_DATAFILE = "playlist";
        private const string DATAFILE_EXTENSION = ".txt";     
        private const string TRACK_EXTENSION = ".mp3";
        private const string PLAYLIST_EXTENSION = ".zip";
        /// <summary>
        /// Splits the fields of each metadata line: artist, song name, song id, year, genre, voice,
        /// language and an optional video file.
        /// </summary>
        private const char DELIMITER = ';';

        /// <summary>
        /// Set in Awake; other classes and TestTracks reach the manager through this static field.
        /// </summary>
        public static GLPlaylistsManager instance;

        private DownloadData m_currentDownload;

        /// <summary>
        /// Rebuilt by RefreshPlaylists; this same list object is sorted in place and handed to
        /// PlaylistsChanged listeners.
        /// </summary>
        private List<Playlist> m_playlists;
        #endregion

        #region EVENTS-DELEGATES
        public event PlaylistsHandler PlaylistsChanged;
        public event PlaylistHandler DownloadStarted;
        public event DownloadTickedHandler DownloadTicked;
        public event DownloadStateChangedHandler DownloadStateChanged;
        public event PlaylistHandler DownloadEnded;
        public event DownloadEndedHandler DownloadCancelled;
        #endregion        

        #region METHODS

        #region GETTERS-SETTERS

        public List<Playlist> Playlists
        {
            get { return m_playlists; }
            set { m_playlists = value; }
        }

        /// <summary>
        /// Builds persistentDataPath + separator + "Playlists" + separator and creates the folder
        /// on first access, so GetDirectories and file writes below find it existing.
        /// </summary>
        private static string DownloadPath
        {
            get 
            {
                string path = Application.persistentDataPath + Path.DirectorySeparatorChar + PLAYLISTS_LOCATIONS + Path.DirectorySeparatorChar;
                if(!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Relative path used with Resources.Load for the built-in playlist, so the path helpers
        /// join it with '/' rather than the platform separator.
        /// </summary>
        private static string LocalPath
        {
            get { return PLAYLISTS_LOCATIONS; }
        }
        #endregion


        #region DGCMETHODS
        internal void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// A language change rebuilds the whole list from disk and server, while achievement or
        /// profile changes only re-run locking and sorting on the current list and raise
        /// PlaylistsChanged again.
        /// </summary>
        internal override void VAwake()
        {
            m_playlists = new List<Playlist>();
            m_currentDownload = null;
            
            Localize.instance.OnLanguageChanged += (language) => { RefreshPlaylists(true, true); };
            GLAchievements.instance.AchievementsListChanged += (achievements) => { OnPlaylistsChanged(m_playlists); };
            GLProfileManager.instance.ProfileChanged += (player) => { OnPlaylistsChanged(m_playlists); };
        }

        internal override void VStart()
        {
            base.VStart();
        }

        /// <summary>
        /// Polls the current download once per fixed update; Download does nothing when no download
        /// exists or it has already ended.
        /// </summary>
        internal override void VFixedUpdate()
        {
            Download();
        }
        #endregion

        #region METHODS
        /// <summary>
        /// The playlist is looked up first, so an unknown code throws PlaylistNotFoundException
        /// before any network call. The request only starts once the server returns its location; a
        /// download already running is then disposed and replaced without raising
        /// DownloadCancelled.
        /// </summary>
        public void DownloadPlaylist(string code)
        {
            Playlist playlist = GetPlaylistByCode(code);
            GLChallengesNetwork.instance.GetPlaylistLocation(code, (location) =>
            {
                WWW www = new WWW(location);

                if (m_currentDownload != null)
                    m_currentDownload.m_www.Dispose();
                m_currentDownload = new DownloadData();
                m_currentDownload.m_www = www;
                m_currentDownload.m_playlistCode = code;
                m_currentDownload.m_ended = false;

                OnDownloadStarted(playlist);

                OnDownloadStateChanged(PlaylistDownloadState.DOWNLOADING);
                OnDownloadTicked(0);
            });
        }

        /// <summary>
        /// Clearing m_currentDownload also keeps a pending delayed extraction from starting, since
        /// that callback checks it is still the current download. Does nothing when no download is
        /// active.
        /// </summary>
        public void CancelDownload()
        {
            if(m_currentDownload != null)
            {
                m_currentDownload.m_www.Dispose();
                m_currentDownload = null;

                OnDownloadCancelled();
            }
        }

        /// <summary>
        /// The built-in playlist can't be removed. After the folder is deleted recursively, the
        /// refresh does not raise PlaylistsChanged at once; listeners hear of the removal when the
        /// server list returns.
        /// </summary>
        public void RemovePlaylist(string code)
        {
            Playlist playlist = GetPlaylistByCode(code);
            if(!playlist.m_local)
            {
                Directory.Delete(DownloadPath + code, true);
                m_playlists.Remove(playlist);

                RefreshPlaylists(false, true);
            }
        }

        /// <summary>
        /// Returns the playlist unchanged when already loaded. Otherwise it reads the metadata
        /// text, from disk for downloaded playlists or as a TextAsset from Resources for the
        /// built-in one, and adds one Track per line. An unknown code throws before the try; any
        /// failure inside it is rethrown as PlaylistNotFoundException carrying the original
        /// message.
        /// </summary>
        public Playlist LoadPlaylist(string code)
        {
            Playlist playlist = GetPlaylistByCode(code);

            if (playlist.m_loaded) return playlist;

            string data = string.Empty;

            try
            {
                if(!playlist.m_local)
                {
                    StreamReader reader = new StreamReader(GetMetaFilePath(code, playlist.m_local));
                    if (reader != null)
                    {
                        data = reader.ReadToEnd();
                        reader.Close();
                    }
                    else
                    {
                        reader.Close();
                        throw new FileNotFoundException("Metadata file for playlist " + playlist.m_code + " not found at " + GetMetaFilePath(code, playlist.m_local) + ".");
                    }
                }
                else
                {
                    TextAsset ta = Resources.Load(GetMetaFilePath(code, playlist.m_local), typeof(TextAsset)) as TextAsset;
                    if(ta != null)
                    {
                        data = ta.text;
                    }
                    else
                    {
                        throw new FileNotFoundException("Metadata file for playlist " + playlist.m_code + " not found at " + GetMetaFilePath(code, playlist.m_local) + ".");
                    }
                }

                playlist.m_code = code;

                StringReader sr = new StringReader(data);
                string line = string.Empty;

                int count = 0;
                // A line needs at least seven fields and a numeric year, otherwise Split indexing
                // or Int32.Parse throws and the whole load fails. For example "a;b;s7;1984;g;v;l"
                // gives year 1984 and, for downloaded playlist P1, a path ending in P1, Tracks and
                // s7.
                while ((line = sr.ReadLine()) != null)
                {
                    string[] split = line.Split(DELIMITER);
                    Track track = new Track();
                    track.m_artist = split[0];
                    track.m_songName = split[1];
                    track.m_songID = split[2];
                    track.m_year = Int32.Parse(split[3]);
                    track.m_genre = split[4];
                    track.m_voice = split[5];
                    track.m_lang = split[6];
                    // The optional eighth field names a video file, resolved under the Clips
                    // folder.
                    if(split.Length > 7)
                        track.m_videoPath = GetVideoPath(playlist.m_code, split[7], playlist.m_local);
                    track.m_local = playlist.m_local;
                    track.m_path = GetTrackPath(playlist.m_code, track.m_songID, playlist.m_local);

                    playlist.AddTrack(track);

                    count++;
                }

                GameManager.instance.LogInfo("PLAYLIST: Playlist " + code + " was loaded.", this);

                // Set only after every line parsed, so a failed load is attempted again on the
                // next call.
                playlist.m_loaded = true;
                return playlist;
            }
            catch (Exception e)
            {
                throw new PlaylistNotFoundException("Playlist could not be loaded: " + e.Message);
            }
        }

        /// <summary>
        /// Linear search by exact code; with duplicate codes the first in list order wins. Throws
        /// rather than returning null, so callers that accept a missing playlist catch
        /// PlaylistNotFoundException, as the two methods below do.
        /// </summary>
        public Playlist GetPlaylistByCode(string code)
        {
            foreach (Playlist playlist in m_playlists)
            {
                if (playlist.m_code.Equals(code))
                {
                    return playlist;
                }
            }

            throw new PlaylistNotFoundException("Playlist " + code + " not found");
        }

        /// <summary>
        /// A missing playlist counts as not usable instead of throwing.
        /// </summary>
        public bool IsPlaylistInstalledAndNotObsoleteAndNotLocked(string code)
        {
            try
            {
                Playlist p = GetPlaylistByCode(code);
                return p.m_downloaded && !p.m_obsolete && !p.m_locked;
            }
            catch (PlaylistNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// With instantCallChange, listeners get the installed playlists before the server answers
        /// and then a second PlaylistsChanged after the merge. silent is passed on to the network
        /// request.
        /// </summary>
        public void RefreshPlaylists(bool instantCallChange, bool silent)
        {
            m_playlists.Clear();

            GetInstalledPlaylists();

            if (instantCallChange)
            {
                OnPlaylistsChanged(m_playlists);
            }

            GetServerPlaylists(silent);
        }

        private void GetServerPlaylists(bool silent)
        {
            // Every installed playlist is marked as checked on the server before the merge.
            GLChallengesNetwork.instance.GetPlaylists(silent, (playlists) =>
            {
                foreach (Playlist p in m_playlists)
                {
                    p.m_checkedOnServer = true;
                }

                // Walks backwards because matched entries are removed from the server list inside
                // the loop, and a forward index would skip the element after each removal.
                for (int i = playlists.Count - 1; i >= 0; i--)
                {
                    Playlist remote = playlists[i];

                    try
                    {
                        Playlist local = GetPlaylistByCode(remote.m_code);


                        local.m_noMoreExists = false;
                        // For example, installed version 2 with server version 3 becomes obsolete;
                        // the built-in playlist has version Int32.MaxValue and so is never
                        // obsolete.
                        local.m_obsolete = remote.m_version > local.m_version;

                        playlists.Remove(remote);
                    }
                    catch (PlaylistNotFoundException)
                    {
                    }
                }

                // Whatever is left in the server list is not installed and is appended with the
                // flags the server response gave it.
                m_playlists.AddRange(playlists);

                OnPlaylistsChanged(m_playlists);
            });
        }

        /// <summary>
        /// Built-in first, then downloaded; the final order comes from the sort in
        /// OnPlaylistsChanged.
        /// </summary>
        private void GetInstalledPlaylists()
        {
            m_playlists.AddRange(GetLocalPlaylists());
            m_playlists.AddRange(GetDownloadedPlaylists());
        }

        /// <summary>
        /// Builds the one playlist shipped in Resources. m_downloaded true lets it pass
        /// IsPlaylistInstalledAndNotObsoleteAndNotLocked, and m_local true makes the path helpers
        /// and LoadPlaylist use Resources.
        /// </summary>
        private List<Playlist> GetLocalPlaylists()
        {
            List<Playlist> result = new List<Playlist>();

            Playlist classicPlaylist = new Playlist();
            classicPlaylist.m_local = true;
            classicPlaylist.m_code = "BI1";            
            classicPlaylist.m_name = "Basique Instinct I";
            classicPlaylist.m_version = Int32.MaxValue;
            classicPlaylist.m_theme = Theme.STD;
            classicPlaylist.m_difficultyLevel = 1;
            classicPlaylist.m_downloaded = true;

            result.Add(classicPlaylist);

            return result;
        }

        /// <summary>
        /// A folder is accepted only if it holds the metadata file, the Tracks folder and the data
        /// file, the data file decrypts, and the MD5 of the metadata equals the checksum stored in
        /// the data. Rejected folders are logged and left on disk.
        /// </summary>
        private List<Playlist> GetDownloadedPlaylists()
        {
            List<Playlist> result = new List<Playlist>();

            DirectoryInfo dInfo = new DirectoryInfo(DownloadPath);
            foreach(DirectoryInfo d in dInfo.GetDirectories())
            {
                if(VerifyIntegrity(d))
                {
                    string content = string.Empty;
                    StreamReader reader = null;

                    try
                    {
                        reader = new StreamReader(GetPlaylistDataPath(d.Name, false));
                        content = Encrypter.Decrypt(reader.ReadToEnd());
                        reader.Close();
                    }
                    catch (FormatException)
                    {
                        //Something wrong with the encryption, re-encryption
                        if(reader != null)
                        {
                            reader.Dispose();
                        }
                        // Rewrites the data file encrypted, then scans every folder again from the
                        // start. A file that can't be re-encrypted is left out below.
                        if (EncryptPlaylistFile(d.Name))
                            return GetDownloadedPlaylists();
                    }
                    catch (Exception e)
                    {
                        // Other read errors are only logged, and the checks below run on empty
                        // content.
                        GameManager.instance.LogWarning(e.Message, this);
                    }

                    Playlist p = new Playlist();                    
                    p = JSONCoder.Deserialize(content, p) as Playlist;

                    // The hash is taken now from the metadata file on disk, so a metadata file
                    // changed since installation no longer matches the stored m_dataChecksum and
                    // the folder is rejected.
                    string currentChecksum = GetMD5HashOf(GetMetaFilePath(d.Name, false));
                    bool checksumIsOk = p != null && currentChecksum.Equals(p.m_dataChecksum);
                    if (p != null && checksumIsOk != false)
                    {
                        // These flags override whatever was serialized: downloaded, not built-in,
                        // and tracks not yet read by LoadPlaylist.
                        p.m_local = false;
                        p.m_loaded = false;
                        p.m_downloaded = true;

                        result.Add(p);
                    }
                    else
                    {
                        GameManager.instance.LogWarning("PLAYLISTS: Playlist " + d.Name + " did not pass the check test.", this);
                    }
                }
                else
                {
                    GameManager.instance.LogWarning("PLAYLISTS: Playlist " + d.Name + " did not pass the check test.", this);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks only that the three entries exist, not their content; the checksum test in
        /// GetDownloadedPlaylists covers the metadata content.
        /// </summary>
        private bool VerifyIntegrity(DirectoryInfo directory)
        {
            return File.Exists(GetMetaFilePath(directory.Name, false)) &&
                   Directory.Exists(GetTrackFolder(directory.Name, false)) &&
                   File.Exists(GetPlaylistDataPath(directory.Name, false));
        }

        /// <summary>
        /// A finished request counts as success only when progress is exactly 1; a finished request
        /// below that is cancelled and raises DownloadCancelled. m_ended stops polling once
        /// OnDownloadEnded has run, while extraction waits.
        /// </summary>
        private void Download()
        {
            if (m_currentDownload != null && !m_currentDownload.m_ended)
            {
                if (m_currentDownload.m_www.isDone) // Download successfull
                {
                    if (m_currentDownload.m_www.progress == 1)
                    {
                        OnDownloadEnded();
                    }
                    else
                    {
                        CancelDownload();
                    }
                }
                else // Still downloading
                {
                    OnDownloadTicked(m_currentDownload.m_www.progress);
                }
            }
        }

        /// <summary>
        /// Stores the metadata MD5 inside the data file and encrypts it. On any error it logs,
        /// leaves the file as it was and returns false.
        /// </summary>
        private bool EncryptPlaylistFile(string code)
        {
            StreamReader reader = null;
            StreamWriter sw = null;

            try
            {                
                // Expects the plain JSON data file as extracted from the archive. If
                // deserialization throws or returns null, the catch below handles it through the
                // exception raised at the checksum assignment.
                reader = new StreamReader(GetPlaylistDataPath(code, false));

                string md5hash = GetMD5HashOf(GetMetaFilePath(code, false));
                Playlist p = new Playlist();
                p = JSONCoder.Deserialize(reader.ReadToEnd(), p) as Playlist;
                p.m_dataChecksum = md5hash;
                string data = JSONCoder.Serialize(p, string.Empty, null);

                string encryptedData = Encrypter.Encrypt(data);


                // The reader is closed before the same path is reopened for writing, since writing
                // over a file still open for reading can fail on the lock.
                reader.Dispose();

                string path = GetPlaylistDataPath(code, false);
                // append is false, so the plain file is overwritten with the encrypted text.
                sw = new StreamWriter(path, false);
                sw.Write(encryptedData);
                sw.Dispose();
                SetNoBackupFlag(path);
                return true;
            }
            catch(Exception e)
            {
                if(reader != null) reader.Dispose();
                if (sw != null) sw.Dispose();

                GameManager.instance.LogWarning(e.Message, this);
                return false;
            }
        }

        /// <summary>
        /// Returns the MD5 as 32 uppercase hex digits: BitConverter yields pairs such as
        /// "A1-B2-..." and the dashes are removed. On any error it logs and returns string.Empty,
        /// and the stream is disposed in every case.
        /// </summary>
        private string GetMD5HashOf(string path)
        {
            FileStream stream = null;
            try
            {
                stream = File.OpenRead(path);
                MD5 md5 = MD5.Create();
                byte[] data = md5.ComputeHash(stream);
                return BitConverter.ToString(data).Replace("-", string.Empty);
            }
            catch (Exception)
            {
                GameManager.instance.LogWarning("PLAYLISTS: Impossible to compute a md5 hash on this file " + path, this);
                return string.Empty;
            }
            finally
            {
                if(stream != null) stream.Dispose();
            }
        }

        /// <summary>
        /// A playlist with no achievement, or with achievement id -1, is unlocked. Otherwise it
        /// stays locked until GLAchievements reports that achievement unlocked. Runs before every
        /// sort, so achievement and profile changes re-evaluate it.
        /// </summary>
        private void LockPlaylists(List<Playlist> playlists)
        {
            foreach (Playlist playlist in playlists)
            {
                if (playlist.m_achievement == null || playlist.m_achievement.m_id == -1)
                {
                    playlist.m_locked = false;
                }
                else
                {
                    playlist.m_locked = !GLAchievements.instance.IsAchievementUnlocked(playlist.m_achievement.m_id);
                }
            }
        }

        /// <summary>
        /// Unity calls this with false when the app resumes, and the running download is cancelled
        /// then.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                CancelDownload();
            }
        }
        #endregion
        #endregion

        #region EVENTS-METHODS
        /// <summary>
        /// Any existing folder for the same code is deleted before the archive, named after the
        /// code with .zip, is written, so an update replaces the old files. The state switches to
        /// EXTRACTING before extraction actually starts.
        /// </summary>
        private void OnDownloadEnded()
        {
            OnDownloadTicked(1);

            string folder = DownloadPath + Path.DirectorySeparatorChar + m_currentDownload.m_playlistCode;
            string archivePath = folder + PLAYLIST_EXTENSION;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            File.WriteAllBytes(archivePath, m_currentDownload.m_www.bytes);
            SetNoBackupFlag(archivePath);

            m_currentDownload.m_ended = true;
            OnDownloadStateChanged(PlaylistDownloadState.EXTRACTING);

            //to avoid a "can not open... file is busy".
            DownloadData download = m_currentDownload;
            TimerUtil.instance.CreateDelay(0.5f, () =>
                    {
                        // A download cancelled or replaced meanwhile is not installed.
                        if (m_currentDownload != download)
                            return;
                        // Extracts into DownloadPath. For the refresh to find the playlist, the
                        // archive has to produce a folder named after the code that holds the
                        // metadata file, the data file and Tracks. Each written file gets the
                        // no-backup flag.
                        ZipManager.instance.Exract(archivePath, DownloadPath, true, OnExtractionEnded, path => this.OnExtractionFileWritten(path));
                    });
        }

        /// <summary>
        /// m_currentDownload is still set here because extraction starts only for the download that
        /// is still the current one.
        /// </summary>
        private void OnExtractionEnded(object caller, EventArgs args)
        {
            // Runs before the refresh because GetDownloadedPlaylists accepts a folder only when
            // its data file decrypts and carries the metadata checksum.
            EncryptPlaylistFile(m_currentDownload.m_playlistCode);
            // The code is read before m_currentDownload is cleared, since the final lookup needs
            // it.
            string code = m_currentDownload.m_playlistCode;
            m_currentDownload.m_www.Dispose();
            m_currentDownload = null;

            RefreshPlaylists(true, true);
            // Throws PlaylistNotFoundException if the extracted folder did not pass the scan, and
            // DownloadEnded is then not raised.
            OnDownloadEnded(GetPlaylistByCode(code));
        }

        /// <summary>
        /// Called once per file written during extraction.
        /// </summary>
        private void OnExtractionFileWritten(string path)
        {
            SetNoBackupFlag(path);
        }

        /// <summary>
        /// Sorts in place: unlocked before locked, then obsolete before current, built-in before
        /// downloaded, downloaded before server-only, codes "BS" and "RE" before any other, not
        /// deleted before deleted, and finally by name with culture-sensitive string comparison.
        /// The negated comparisons put true first because bool.CompareTo orders false before true.
        /// For example, two unlocked downloaded playlists where only one is obsolete sort with the
        /// obsolete one first.
        /// </summary>
        private void OnPlaylistsChanged(List<Playlist> playlists)
        {            
            LockPlaylists(playlists);

            playlists.Sort((p1, p2) =>
            {
                int cmp = p1.m_locked.CompareTo(p2.m_locked);
                if (cmp == 0) cmp = -p1.m_obsolete.CompareTo(p2.m_obsolete);
                if (cmp == 0) cmp = -p1.m_local.CompareTo(p2.m_local);
                if (cmp == 0) cmp = -p1.m_downloaded.CompareTo(p2.m_downloaded);
                if (cmp == 0)
                {
                    if (p1.m_code == "BS" || p1.m_code == "RE")
                    {
                        if (p2.m_code == "BS" || p2.m_code == "RE")
                        {
                            cmp = 0;
                        }
                        else
                        {
                            cmp = -1;
                        }
                    }
                    else if (p2.m_code == "BS" || p2.m_code == "RE")
                    {
                        cmp = 1;
                    }
                    else
                    {
                        cmp = 0;
                    }
                }
                if (cmp == 0) cmp = p1.IsDeleted.CompareTo(p2.IsDeleted);
                if (cmp == 0) cmp = p1.m_name.CompareTo(p2.m_name);

                return cmp;
            });

            if (PlaylistsChanged != null) PlaylistsChanged(playlists);
        }

        /// <summary>
        /// Downloaded: DownloadPath + id + platform separator, e.g. the persistent folder followed
        /// by Playlists, P1 and a separator. Built-in: "Playlists/BI1/", always with '/'.
        /// </summary>
        public static string GetPlaylistPath(string playlistId, bool local)
        {
            return (!local ? DownloadPath : LocalPath) + (!local ? string.Empty : "/") + playlistId + (!local ? Path.DirectorySeparatorChar.ToString() : "/");
        }

        public static string GetMetaFilePath(string playlistId, bool local)
        {            
            // Built-in paths drop the extension because Resources.Load takes asset paths without
            // one, giving "Playlists/BI1/metadata" against a downloaded path ending in
            // "metadata.txt".
            return GetPlaylistPath(playlistId, local) + PLAYLIST_METAFILE + (!local ? METAFILE_EXTENSION : string.Empty);
        }

        public static string GetPlaylistDataPath(string playlistId, bool local)
        {
            return GetPlaylistPath(playlistId, local) + PLAYLIST_DATAFILE + (!local ? DATAFILE_EXTENSION : string.Empty);
        }        

        public static string GetTrackFolder(string playlistId, bool local)
        {
            return GetPlaylistPath(playlistId, local) + TRACKS_FOLDER;
        }

        public static string GetVideoFolder(string playlistId, bool local)
        {
            return GetPlaylistPath(playlistId, local) + VIDEOS_FOLDER;
        }

        public static string GetTrackPath(string playlistId, string trackId, bool local)
        {
            // No extension is appended; the track id from the metadata line is used as written,
            // e.g. "Playlists/BI1/Tracks/s7" for the built-in playlist.
            return GetTrackFolder(playlistId, local) + (!local ? Path.DirectorySeparatorChar : '/') + trackId;
        }

        public static string GetVideoPath(string playlistId, string videoId, bool local)
        {
            return GetVideoFolder(playlistId, local) + (!local ? Path.DirectorySeparatorChar : '/') + videoId;
        }
        #endregion

        #region OBSERVABLE

        #region MODIFY
        private void OnDownloadStarted(Playlist playlist)
        {
            // Stops the screen sleeping while a download runs. The end and cancel handlers give the
            // system setting back.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (DownloadStarted != null) DownloadStarted(playlist);
        }

        private void OnDownloadTicked(float progress)
        {            
            if (DownloadTicked != null) DownloadTicked(progress);
        }

        /// <summary>
        /// state is one of the PlaylistDownloadState constants.
        /// </summary>
        private void OnDownloadStateChanged(int state)
        {
            if (DownloadStateChanged != null) DownloadStateChanged(state);
        }

        private void OnDownloadEnded(Playlist playlist)
        {
            // Gives back the system sleep setting changed when the download started.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            if (DownloadEnded != null) DownloadEnded(playlist);
        }

        private void OnDownloadCancelled()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            if (DownloadCancelled != null) DownloadCancelled();
        }
        #endregion

        #endregion

        #region DEBUG
        /// <summary>
        /// Logs each first-level key of m_filteredTracks in bold, the track count under each
        /// second-level key, and a final counter of browsed tracks.
        /// </summary>
        private void TestAgainst(Playlist playlist)
        {
            int count = 1;

            foreach(KeyValuePair<char, Dictionary<char, List<Track>>> kvp1 in playlist.m_filteredTracks)
            {
                Debug.Log("<b>" + kvp1.Key + "</b>");
                foreach(KeyValuePair<char, List<Track>> kvp2 in kvp1.Value)
                {
                    Debug.Log("-- " + kvp2.Key + " contains " + kvp2.Value.Count + " tracks.");
                    for (int i = 0; i < kvp2.Value.Count; i++)
                    {
                        count++;
                    }
                }
            }

            Debug.LogWarning("Browsed tracks: " + count);
        }

        /// <summary>
        /// Loads the playlist and, for each track in m_realTracksIndex, generates a question on the
        /// track name with GLChallengeFactory, then logs its answer and three options.
        /// </summary>
        private void TestTracks(string code)
        {
            Playlist p = instance.LoadPlaylist(code);

            GLChallengeFactory factory = new GLChallengeFactory();

            List<Track> tracks = new List<Track>(p.m_realTracksIndex.Values);
            for (int i = 0; i < tracks.Count; i++)
            {
                Question question = new Question();
                factory.Generate(ref question, tracks[i], p, Track.FIELD_NAME);

                Debug.Log(i + " -- " + question.m_answer);
                Debug.Log(question.m_option1);
                Debug.Log(question.m_option2);
                Debug.Log(question.m_option3);
                Debug.Log("--------------------------------------------------");
            }
        }

        #endregion

        /// <summary>
        /// Every file this manager writes, and every file extraction writes, goes through this
        /// wrapper.
        /// </summary>
        private void SetNoBackupFlag(string path)
        {
            GLDataPersister.SetNoBackupFlag(path);
        }

        /// <summary>
        /// State of the single active download. m_ended is set once the archive bytes are written,
        /// so Download stops polling while extraction is pending.
        /// </summary>
        private class DownloadData
        {
            public WWW m_www;
            public string m_playlistCode;
            public bool m_ended;
        }
    }



}
