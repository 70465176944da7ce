/*
 * Exercises the playlist manager through Game commands against a server started for each test
 * instance. The assertions cover the PlaylistsChanged list, the download events, the files on disk
 * under the data path, and loading a challenge. Listed is the usual step: it notes how many events
 * exist, runs a command, then steps frames until a PlaylistsChanged raised after that point holds
 * four playlists. Until caps every wait at 400 frames and lists the event keys on failure. Folder
 * gives a pack's install folder, which tests inspect and alter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

using Xunit;

using SOLLETRO.Security;
using SOLLETRO.Utils;
using QuizServer;

namespace Quiz.Tests
{
    /// <summary>
    /// The server's playlist packs (EL1, RK1, and JZ1 locked behind an achievement): listed,
    /// downloaded, cancelled, removed, updated, and needed by a challenge.
    /// </summary>
    public class PlaylistJobTests : IDisposable
    {
        private readonly Server m_server = Game.StartServer();

        /// <summary>
        /// Also clears QUIZ_SERVER, which one test repoints at a port with no listener.
        /// </summary>
        public void Dispose()
        {
            m_server.Stop();
            Environment.SetEnvironmentVariable("QUIZ_SERVER", null);
        }

        private static void Until(Game game, Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                // At most 400 passes of one frame and a 5 ms sleep each; the event keys in the
                // message show how far the game got.
                Assert.True(i < 400, "Timed out; events: " + string.Join(", ", game.m_events.Select(e => e.Key)));
                game.Step(1);
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Runs the command, then frames until a PlaylistsChanged raised after it lists BI1 and
        /// the server's three packs (every event carries the manager's one list).
        /// </summary>
        private static List<Playlist> Listed(Game game, string command)
        {
            int before = game.m_events.Count;
            game.Run(command);
            List<Playlist> playlists = null;
            // Skip(before) ignores PlaylistsChanged events from earlier commands, LastOrDefault
            // takes the newest one, and Count == 4 waits out any shorter list.
            Until(game, () => (playlists = game.m_events.Skip(before).Where(e => e.Key == "PlaylistsChanged").Select(e => (List<Playlist>)e.Value[0]).LastOrDefault()) != null && playlists.Count == 4);
            return playlists;
        }

        private static string Folder(string data, string code)
        {
            return Path.Combine(data, "Playlists", code);
        }

        [Fact]
        public void RefreshListsBI1ThenTheServerPacksWithTheLockedOneLast()
        {
            Game game = new Game(Game.NewDataPath());
            List<Playlist> playlists = Listed(game, "RefreshPlaylists false");
            // BI1 comes first and is already downloaded; the locked JZ1 comes last.
            Assert.Equal(new[] { "BI1", "EL1", "RK1", "JZ1" }, playlists.Select(p => p.m_code));
            Assert.Equal(new[] { true, false, false, false }, playlists.Select(p => p.m_downloaded));
            Assert.Equal(new[] { false, false, false, true }, playlists.Select(p => p.m_locked));
        }

        [Fact]
        public void AnInstalledPackIsEncryptedListedAndPlayedFromItsFiles()
        {
            string data = Game.NewDataPath();
            Game game = new Game(data);
            Listed(game, "RefreshPlaylists false");
            // Installing raises PlaylistsChanged again with the new order, which Listed waits for.
            List<Playlist> playlists = Listed(game, "InstallPlaylist RK1");
            Assert.Equal("RK1", ((Playlist)game.WaitFor("PlaylistDownloadStarted")[0]).m_code);
            Assert.Equal(PlaylistDownloadState.DOWNLOADING, game.WaitFor("PlaylistDownloadStateChanged")[0]);
            // Progress is 0 when downloading starts and has reached 1 by the time extraction
            // starts; Last reads the most recent tick.
            Assert.Equal(0f, game.WaitFor("PlaylistDownloadTicked")[0]);
            Assert.Equal(PlaylistDownloadState.EXTRACTING, game.WaitFor("PlaylistDownloadStateChanged")[0]);
            Assert.Equal(1f, game.Last("PlaylistDownloadTicked")[0]);
            Playlist ended = (Playlist)game.WaitFor("PlaylistDownloadEnded")[0];
            Assert.Equal("RK1", ended.m_code);
            Assert.True(ended.m_downloaded);
            // Once installed, RK1 moves ahead of the packs not installed, right after BI1.
            Assert.Equal(new[] { "BI1", "RK1", "EL1", "JZ1" }, playlists.Select(p => p.m_code));
            Assert.True(playlists[1].m_downloaded);

            string folder = Folder(data, "RK1");
            // playlist.txt holds the playlist as encrypted JSON; its checksum must be the
            // uppercase hex MD5 of metadata.txt, as Convert.ToHexString writes it.
            Playlist saved = (Playlist)JSONCoder.Deserialize(Encrypter.Decrypt(File.ReadAllText(Path.Combine(folder, "playlist.txt"))), new Playlist());
            Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(folder, "metadata.txt")))), saved.m_dataChecksum);

            game.Run("InitializeAGame 0");
            game.Run("SelectPlaylist RK1");
            game.Run("LoadChallenge");
            Round round = (Round)game.WaitFor("RoundLoaded")[0];
            Assert.False(game.Raised("ClipNotFoundError"));
            // The track path starts with the pack folder, so questions are played from the
            // installed files.
            Assert.StartsWith(folder, round.m_questions[0].m_track.m_path);
            game.Run("StartRound");
            // Answering with the question's own answer must be reported correct in
            // QuestionAnswered's second argument.
            game.Run("AnswerQuestion " + ((Question)game.WaitFor("QuestionChanged")[0]).m_answer);
            Assert.True((bool)game.WaitFor("QuestionAnswered")[1]);
        }

        [Fact]
        public void CancelDownloadStopsTheDownloadUnderWay()
        {
            string data = Game.NewDataPath();
            Game game = new Game(data);
            Listed(game, "RefreshPlaylists false");
            game.Run("InstallPlaylist EL1");
            game.WaitFor("PlaylistDownloadStarted");
            // In the frame the download starts, before the manager polls it.
            game.Run("CancelDownload");
            game.WaitFor("PlaylistDownloadCancelled");
            // 40 frames after the cancel give any leftover download time to finish; none does, and
            // no folder is created.
            game.Step(40);
            Assert.False(game.Raised("PlaylistDownloadEnded"));
            Assert.False(Directory.Exists(Folder(data, "EL1")));

            // Cancelled once downloaded, before the pack is extracted: nothing is installed.
            game.Run("InstallPlaylist EL1");
            // The first state change is DOWNLOADING; the cancel is issued only once the second
            // one, EXTRACTING, arrives.
            game.WaitFor("PlaylistDownloadStateChanged");
            Assert.Equal(PlaylistDownloadState.EXTRACTING, game.WaitFor("PlaylistDownloadStateChanged")[0]);
            game.Run("CancelDownload");
            game.WaitFor("PlaylistDownloadCancelled");
            game.Step(40);
            Assert.False(game.Raised("PlaylistDownloadEnded"));
            Assert.False(Directory.Exists(Folder(data, "EL1")));
        }

        [Fact]
        public void ADownloadThatFailsIsCancelledOnce()
        {
            Game game = new Game(Game.NewDataPath());
            Listed(game, "RefreshPlaylists false");
            game.Run("InstallPlaylist EL1");
            // The server is gone once asked for the pack's address.
            Environment.SetEnvironmentVariable("QUIZ_SERVER", "http://127.0.0.1:" + Server.FreePort());
            game.WaitFor("PlaylistDownloadCancelled");
            game.Step(40);
            // Exactly one cancel event, even after 40 more frames.
            Assert.Single(game.m_events, e => e.Key == "PlaylistDownloadCancelled");
            Assert.False(game.Raised("PlaylistDownloadEnded"));
        }

        [Fact]
        public void RemovePlaylistDeletesThePackButNotBI1()
        {
            string data = Game.NewDataPath();
            Game game = new Game(data);
            Listed(game, "RefreshPlaylists false");
            Listed(game, "InstallPlaylist RK1");
            game.WaitFor("PlaylistDownloadEnded");
            // BI1 cannot be removed; it is still first in the list that follows.
            game.Run("RemovePlaylist BI1");
            List<Playlist> playlists = Listed(game, "RemovePlaylist RK1");
            Assert.False(Directory.Exists(Folder(data, "RK1")));
            // Once uninstalled, RK1 returns to its catalogue place after EL1.
            Assert.Equal(new[] { "BI1", "EL1", "RK1", "JZ1" }, playlists.Select(p => p.m_code));
            Assert.False(playlists[2].m_downloaded);
        }

        [Fact]
        public void ANewerVersionMakesThePackObsoleteAndAlteredMetadataLeavesItOut()
        {
            string data = Game.NewDataPath();
            Game game = new Game(data);
            Listed(game, "RefreshPlaylists false");
            Listed(game, "InstallPlaylist RK1");
            game.WaitFor("PlaylistDownloadEnded");
            // The server now offers a newer RK1 version than the one installed.
            m_server.RaisePackVersion("RK1");
            // The catalogue is cached for five seconds.
            game.Step(120);
            // The installed copy is still downloaded but flagged obsolete against the newer
            // version.
            Playlist installed = Listed(game, "RefreshPlaylists false").Single(p => p.m_code == "RK1");
            Assert.True(installed.m_downloaded && installed.m_obsolete);

            // The appended line changes metadata.txt, so its MD5 no longer matches the saved
            // checksum.
            File.AppendAllText(Path.Combine(Folder(data, "RK1"), "metadata.txt"), "Someone;Something;RK1099;1999;rock;g;e\n");
            Playlist listed = Listed(game, "RefreshPlaylists false").Single(p => p.m_code == "RK1");
            Assert.False(listed.m_downloaded);

            // A data file that is neither encrypted nor a playlist leaves it out too.
            File.WriteAllText(Path.Combine(Folder(data, "RK1"), "playlist.txt"), "not a playlist");
            Assert.False(Listed(game, "RefreshPlaylists false").Single(p => p.m_code == "RK1").m_downloaded);
        }

        [Fact]
        public void AChallengeOnAPackNotInstalledNeedsItAndLoadsOnceItIs()
        {
            // Two data paths act as two devices; b signs up first so that the second account has
            // exactly one other player to find.
            string a = Game.NewDataPath(), b = Game.NewDataPath();
            Game.SignIn(b, "SaveAccount pat pat@quiz.test secret True");

            // Kim plays his first turn on RK1 against Pat, the only other player.
            Game game = Game.SignIn(a, "SaveAccount kim kim@quiz.test secret True");
            Listed(game, "RefreshPlaylists false");
            Listed(game, "InstallPlaylist RK1");
            game.WaitFor("PlaylistDownloadEnded");
            game.Run("InitializeAGame 1");
            game.Run("SelectARandomGuy");
            game.WaitFor("OpponentSelected");
            game.Run("SelectPlaylist RK1");
            Challenge challenge = (Challenge)game.WaitFor("ChallengeReady")[0];
            // After one round and LeaveChallenge, the challenge is saved and receives its server
            // id, which Until waits for.
            game.PlayRound(5);
            game.Run("LeaveChallenge");
            Until(game, () => challenge.m_id > 0);

            // The second player signs in on a device that does not have RK1 and enters the
            // challenge by its id.
            game = Game.SignIn(b, "Login pat secret");
            Listed(game, "RefreshPlaylists false");
            game.Run("EnterChallenge " + challenge.m_id);
            // m_playlistNeeded is set because the pack is missing, and the LoadChallenge that
            // follows loads no round.
            Assert.True(((Challenge)game.WaitFor("ChallengeReady")[0]).m_playlistNeeded);
            game.Run("LoadChallenge");
            Listed(game, "InstallPlaylist RK1");
            game.WaitFor("PlaylistDownloadEnded");
            Assert.False(game.Raised("RoundLoaded"));
            // With the pack installed, a second LoadChallenge now loads the round from its files.
            game.Run("LoadChallenge");
            game.WaitFor("RoundLoaded");
            Assert.False(game.Raised("ClipNotFoundError"));
        }
    }
}
