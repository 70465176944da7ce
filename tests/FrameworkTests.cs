/*
 * Unit tests for the framework under the game: JSONCoder serialization and its filters,
 * GameManager's call order for GameBehaviour V-methods, TimerUtil delays measured in frame time,
 * Encrypter's rejection of foreign text, and ZipManager extraction. Probe instruments the loop
 * tests by appending to one static list, so the order across objects can be asserted as a single
 * sequence. Tests that step frames call EngineLoop.Reset first, and the loop test clears the probe
 * list, because both are process-wide. NewChallenge builds one fixed challenge that both JSON
 * tests serialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using UnityEngine;
using Xunit;

using Lib.Utils.Timer;
using SOLLETRO;
using SOLLETRO.Security;
using SOLLETRO.Utils;

namespace Quiz.Tests
{
    /// <summary>
    /// Records its V-calls in one list shared by every probe, in the order they happen.
    /// </summary>
    public class Probe : GameBehaviour
    {
        /// <summary>
        /// Probe never clears this list itself; a test clears it before the steps it checks.
        /// </summary>
        public static List<string> s_calls = new List<string>();

        internal override void VAwake()
        {
            // Calls the base first, then records; VStart and VUpdate only record.
            base.VAwake();
            s_calls.Add("awake " + name);
        }

        internal override void VStart()
        {
            s_calls.Add("start " + name);
        }

        internal override void VUpdate()
        {
            s_calls.Add("update " + name);
        }
    }

    public class JSONCoderTests
    {
        /// <summary>
        /// given1 and score1 go to player 1's answer, and the answer id is id times ten, for
        /// example 30 for question 3.
        /// </summary>
        private static Question NewQuestion(int id, string type, string answer, string given1, int score1)
        {
            Question question = new Question();
            question.m_id = id;
            question.m_number = id;
            question.m_type = type;
            question.m_trackPath = "track" + id;
            question.m_answer = answer;
            question.m_option1 = "A";
            question.m_option2 = "B";
            question.m_option3 = "C";
            question.m_answer1 = new Answer { m_id = id * 10, m_givenAnswer = given1, m_score = score1 };
            return question;
        }

        private static Challenge NewChallenge()
        {
            // Player2's id 12345678901 is beyond int range, so the round trip checks that 64-bit
            // numbers survive.
            Challenge challenge = new Challenge(new Player(7, "fb7", "alice", "alice@example.com"), ChallengeMode.MULTIPLAYER, false);
            challenge.m_id = 42;
            challenge.m_version = 3;
            challenge.m_player2 = new Player(12345678901L, string.Empty, "bob", "bob@example.com");
            challenge.m_playlist.m_code = "BI1";
            challenge.m_playlist.m_name = "Built in";
            challenge.m_player1Score = 1500;
            challenge.m_tauntMessage = "Beat that";
            challenge.m_creation.m_date = "2015-03-01 10:00:00";
            // Two rounds: the first is closed at turn 2 with two questions; the second is open,
            // with one question whose given answer is empty and whose score is int.MinValue, which
            // must read back as unanswered.
            challenge.m_rounds = new Round[]
            {
                new Round(1, new Question[] { NewQuestion(1, "artist", "Blur", "Blur", 900), NewQuestion(2, "year", "1994", "1990", 0) }, 2, true),
                new Round(2, new Question[] { NewQuestion(3, "name", "Song 2", string.Empty, int.MinValue) }, 1, false)
            };
            return challenge;
        }

        [Fact]
        public void ChallengeRoundTrip()
        {
            Challenge challenge = NewChallenge();
            // An empty second argument and null filters give the full, unfiltered form.
            string text = JSONCoder.Serialize(challenge, string.Empty, null);

            // The result is cast with as, so a failed parse would show up as the null checked
            // next.
            Challenge copy = JSONCoder.Deserialize(text, new Challenge()) as Challenge;

            Assert.NotNull(copy);
            Assert.Equal(42, copy.m_id);
            Assert.Equal(3, copy.m_version);
            Assert.Equal(ChallengeMode.MULTIPLAYER, copy.m_gameMode);
            Assert.Equal("alice", copy.m_player1.m_login);
            Assert.Equal(12345678901L, copy.m_player2.m_id);
            Assert.Equal("BI1", copy.m_playlist.m_code);
            Assert.Equal("2015-03-01 10:00:00", copy.m_creation.m_date);
            Assert.Equal(2, copy.m_rounds.Length);
            Assert.True(copy.m_rounds[0].m_closed);
            Assert.Equal(2, copy.m_rounds[0].m_currentTurn);
            Assert.Equal("1990", copy.m_rounds[0].m_questions[1].m_answer1.m_givenAnswer);
            Assert.Equal(900, copy.m_rounds[0].m_questions[0].GetScoreOf(1));
            Assert.False(copy.m_rounds[1].m_questions[0].HasBeenAnsweredBy(1));
            // Serializing the copy must give the identical text, so no field is lost or reordered
            // in a round trip.
            Assert.Equal(text, JSONCoder.Serialize(copy, string.Empty, null));
        }

        [Fact]
        public void FilterOneKeepsOnlyIdAndVersion()
        {
            // Filter 1 reduces a challenge to id and version; MiniJSON reads integers back as
            // long, hence 42L and 3L.
            Dictionary<string, object> alone = MiniJSON.Json.Deserialize(JSONCoder.Serialize(NewChallenge(), string.Empty, new int[] { 1 })) as Dictionary<string, object>;
            Assert.Equal(new[] { "id", "version" }, Sorted(alone.Keys));
            Assert.Equal(42L, alone["id"]);
            Assert.Equal(3L, alone["version"]);

            // As RefreshData sends it: the request's own fields, its challenges reduced alike.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("playerId", 7L);
            data.Add("challenges", new List<object> { NewChallenge(), NewChallenge() });
            // The request is only built and serialized here; nothing is sent.
            Request request = Request.GetRequest(typeof(Dictionary<string, object>), "refresh_data", "http://example/citf/dispatch", data, null, null);
            request.m_jsonFilters = new int[] { 1 };
            // The request keeps its own keys, such as action and data, while the same filter
            // reduces every nested challenge.
            Dictionary<string, object> sent = MiniJSON.Json.Deserialize(JSONCoder.Serialize(request, string.Empty, request.m_jsonFilters)) as Dictionary<string, object>;
            Assert.Equal("refresh_data", sent["action"]);
            List<object> challenges = (List<object>)((Dictionary<string, object>)sent["data"])["challenges"];
            Assert.Equal(2, challenges.Count);
            Assert.Equal(new[] { "id", "version" }, Sorted(((Dictionary<string, object>)challenges[0]).Keys));
        }

        [Fact]
        public void MiniJSONNumbersFillIntLongAndFloatFields()
        {
            // JSON keys differ from field names (nbOfGamesWon fills m_victories), and the large id
            // must land in the long field intact.
            Player player = JSONCoder.Deserialize("{\"id\": 12345678901, \"nbOfGamesWon\": 4, \"login\": \"bob\"}", new Player()) as Player;
            Assert.Equal(12345678901L, player.m_id);
            Assert.Equal(4, player.m_victories);
            Assert.Equal("bob", player.m_login);

            // 3.0 fills an int field and 1 fills a float field, so the coder converts each parsed
            // number to the field's own type.
            Playlist playlist = JSONCoder.Deserialize("{\"version\": 2, \"difficulty\": 3.0, \"weightedArtist\": 0.5, \"weightedTitle\": 1}", new Playlist()) as Playlist;
            Assert.Equal(2, playlist.m_version);
            Assert.Equal(3, playlist.m_difficultyLevel);
            Assert.Equal(0.5f, playlist.m_weightedArtist);
            Assert.Equal(1f, playlist.m_weightedTitle);

            // Empty or malformed text gives null, not the passed instance and not an exception.
            Assert.Null(JSONCoder.Deserialize(string.Empty, new Player()));
            Assert.Null(JSONCoder.Deserialize("not json", new Player()));
        }

        /// <summary>
        /// An ordinal sort makes the comparison independent of the dictionary's key order.
        /// </summary>
        private static string[] Sorted(IEnumerable<string> keys)
        {
            List<string> list = new List<string>(keys);
            list.Sort(StringComparer.Ordinal);
            return list.ToArray();
        }
    }

    public class GameLoopTests
    {
        [Fact]
        public void GameManagerAwakesEveryBehaviourBeforeStartingAny()
        {
            EngineLoop.Reset();
            Probe.s_calls.Clear();
            // Adding components records nothing; every V-call waits for the first frame.
            new GameObject("Manager").AddComponent<GameManager>();
            new GameObject("A").AddComponent<Probe>();
            new GameObject("B").AddComponent<Probe>();
            Assert.Empty(Probe.s_calls);

            EngineLoop.Step(0.1f);
            // All awakes come before all starts, and starts before updates, each in creation
            // order; the manager is not a Probe, so it adds no entries.
            Assert.Equal(new[] { "awake A", "awake B", "start A", "start B", "update A", "update B" }, Probe.s_calls.ToArray());

            // Made later: RegisterBehaviour awakes and starts it, then it is updated with the rest.
            Probe.s_calls.Clear();
            GameObject later = new GameObject("C");
            later.AddComponent<Probe>();
            GameManager.instance.RegisterBehaviour(later, true, true, true);
            EngineLoop.Step(0.1f);
            // C's awake and start both come before any update in this frame, and C is updated
            // after the earlier probes.
            Assert.Equal(new[] { "awake C", "start C", "update A", "update B", "update C" }, Probe.s_calls.ToArray());
        }

        [Fact]
        public void DelayFiresOnFrameTimeAndNotBefore()
        {
            EngineLoop.Reset();
            // The timer needs a frame first, so time is already 0.25 when the delays are made.
            new GameObject("Timer").AddComponent<TimerUtil>();
            EngineLoop.Step(0.25f);
            int fired = 0;
            // Due 0.5 after creation, at time 0.75: the step to 0.5 leaves it unfired, the step to
            // 0.75 fires it once, and the step to 1.0 does not fire it again.
            TimerUtil.instance.CreateDelay(0.5f, () => fired++);
            Delay removed = TimerUtil.instance.CreateDelay(0.25f, delegate { fired += 100; });
            // The removed delay would have added 100 at time 0.5; fired staying at 0 there shows
            // the removal held.
            TimerUtil.instance.RemoveDelay(removed);

            EngineLoop.Step(0.25f);
            Assert.Equal(0, fired);
            EngineLoop.Step(0.25f);
            Assert.Equal(1, fired);
            EngineLoop.Step(0.25f);
            Assert.Equal(1, fired);
        }
    }

    public class SecurityAndZipTests
    {
        [Fact]
        public void EncrypterRejectsTextItDidNotWrite()
        {
            string plain = "{\"code\":\"BI1\",\"dataChecksum\":\"ABC\"}";
            string secret = Encrypter.Encrypt(plain);
            Assert.NotEqual(plain, secret);
            Assert.Equal(plain, Encrypter.Decrypt(secret));

            // Three inputs must throw FormatException: text Encrypt never produced, well-formed
            // base64 of other bytes, and real ciphertext with one character changed.
            Assert.Throws<FormatException>(() => Encrypter.Decrypt(plain));
            Assert.Throws<FormatException>(() => Encrypter.Decrypt(Convert.ToBase64String(new byte[64])));
            char[] tampered = secret.ToCharArray();
            // Swaps the character at index 20 for a different letter, so the text changes while
            // keeping its length.
            tampered[20] = tampered[20] == 'A' ? 'B' : 'A';
            Assert.Throws<FormatException>(() => Encrypter.Decrypt(new string(tampered)));
        }

        [Fact]
        public void ZipManagerExtractsThenCallsBack()
        {
            // A unique temp folder per run keeps repeated runs apart; it is deleted at the end.
            string folder = Path.Combine(Path.GetTempPath(), "quiz-tests", Guid.NewGuid().ToString("N"));
            // The destination ends with a separator; the expected paths are built from it with
            // Path.Combine.
            string destination = Path.Combine(folder, "Playlists") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(destination);
            string zipPath = Path.Combine(folder, "AB1.zip");
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // An entry ending in a slash is a directory; only the two file entries appear in
                // the callbacks.
                archive.CreateEntry("AB1/Tracks/");
                Write(archive, "AB1/metadata.txt", "meta");
                Write(archive, "AB1/Tracks/t1.mp3", "sound");
            }

            List<string> calls = new List<string>();
            // The completion handler and the per-file handler both add to calls, so their relative
            // order is checked.
            ZipManager.instance.Exract(zipPath, destination, true, (sender, args) => calls.Add("completed"), path => calls.Add(path));

            // Each file's full path is reported before completion, and all of it has happened by
            // the time the call returns.
            Assert.Equal(new[] { Path.Combine(destination, "AB1/metadata.txt"), Path.Combine(destination, "AB1/Tracks/t1.mp3"), "completed" }, calls.ToArray());
            Assert.Equal("meta", File.ReadAllText(Path.Combine(destination, "AB1", "metadata.txt")));
            Assert.Equal("sound", File.ReadAllText(Path.Combine(destination, "AB1", "Tracks", "t1.mp3")));
            // The archive file itself no longer exists after extraction.
            Assert.False(File.Exists(zipPath));
            Directory.Delete(folder, true);
        }

        private static void Write(ZipArchive archive, string name, string text)
        {
            // Disposing the writer flushes the text and closes the entry stream; in create mode
            // ZipArchive allows only one entry to be open at a time.
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
        }
    }
}
