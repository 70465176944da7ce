// Stand-in for the game server: the playlist packs, read from Data/Playlists/<CODE>/ (metadata.txt,
// playlist.txt holding the Playlist JSON, Tracks/<id>.mp3), listed by get_playlists, located by
// load_playlist and served zipped (holding the <CODE>/ folder) at GET /playlists/<CODE>.zip.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace QuizServer
{
    public partial class Server
    {
        private readonly SortedDictionary<string, JsonObject> m_packs = new SortedDictionary<string, JsonObject>();

        private string PacksPath
        {
            get { return Path.Combine(m_dataPath, "Playlists"); }
        }

        private void LoadPacks()
        {
            foreach (string folder in Directory.GetDirectories(PacksPath))
                m_packs[Path.GetFileName(folder)] = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "playlist.txt"))).AsObject();
        }

        /// <summary>
        /// Gives the pack a version one above its current one (the installed copies become obsolete).
        /// </summary>
        public void RaisePackVersion(string code)
        {
            lock (m_lock)
            {
                m_state.m_packVersions[code] = (int)Num(Pack(code)["version"]) + 1;
                Save();
            }
        }

        /// <summary>
        /// The pack's Playlist JSON at its current version.
        /// </summary>
        private JsonObject Pack(string code)
        {
            int version;
            JsonObject pack = m_packs[code].DeepClone().AsObject();
            if (m_state.m_packVersions.TryGetValue(code, out version))
                pack["version"] = version;
            return pack;
        }

        private JsonNode GetPlaylists(Call call)
        {
            JsonArray playlists = new JsonArray();
            foreach (string code in m_packs.Keys)
                playlists.Add(Pack(code));
            return playlists;
        }

        private JsonNode LoadPlaylist(Call call)
        {
            string code = call.Str("code");
            if (!m_packs.ContainsKey(code))
                throw new Fault(ErrorCodes.CHALLENGE_PLAYLIST_NOT_FOUND, "No playlist " + code + ".");
            return "http://127.0.0.1:" + Port + PLAYLISTS_PATH + code + ".zip";
        }

        /// <summary>
        /// The zip of the pack's folder, its playlist.txt at the current version; null for an
        /// unknown code.
        /// </summary>
        private byte[] ZipPack(string code)
        {
            if (!m_packs.ContainsKey(code))
                return null;
            string folder = Path.Combine(PacksPath, code);
            MemoryStream stream = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                zip.CreateEntryFromFile(Path.Combine(folder, "metadata.txt"), code + "/metadata.txt");
                using (Stream entry = zip.CreateEntry(code + "/playlist.txt").Open())
                {
                    byte[] playlist = Encoding.UTF8.GetBytes(Pack(code).ToJsonString(s_json));
                    entry.Write(playlist, 0, playlist.Length);
                }
                foreach (string track in Directory.GetFiles(Path.Combine(folder, "Tracks")))
                    zip.CreateEntryFromFile(track, code + "/Tracks/" + Path.GetFileName(track));
            }
            return stream.ToArray();
        }
    }
}
