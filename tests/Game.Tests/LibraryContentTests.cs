/*
 * Exercises the content library on a reset engine: the asset cache and its storage layer, bundled
 * copies in streaming assets, size-limited eviction, the startup integrity check, playback
 * requests that rewrite the shared startup parameters, typed parameter getters, exam result
 * reporting and localized text lookup. Each cache test builds its own ContentCache over the
 * per-test persistent folder from the base class, and a second cache over the same folder stands
 * in for the next start. Static registrations set through ContentApplication and
 * ExaminationResults are cleared in Dispose before the base class resets the engine and deletes
 * the folders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LibraryContent;
using LibraryContent.Database;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LibraryContentTests : EngineTest
    {
        /// <summary>
        /// Cache root that stored paths are compared against; it sits under the per-test persistent
        /// path, so each test begins with no cached files.
        /// </summary>
        private string CacheFolder { get { return Path.Combine(Application.persistentDataPath, "Cache", "Content"); } }

        /// <summary>
        /// Buffer of count copies of fill, e.g. Bytes(3, 2) is {2, 2, 2}.
        /// </summary>
        private static byte[] Bytes(int count, byte fill) { return Enumerable.Repeat(fill, count).ToArray(); }

        /// <summary>
        /// Builds an AssetFile whose expected CRC-32 is computed from data, so adding those same
        /// bytes passes a checked add.
        /// </summary>
        private static AssetFile Asset(int id, int version, byte[] data) { return new AssetFile(id, version, Utils.CRC.ComputeCRC32(data)); }

        /// <summary>
        /// Clears the static state these tests set before the base class resets the engine;
        /// otherwise a registered implementation or leftover parameters would be seen by the next
        /// test.
        /// </summary>
        public override void Dispose()
        {
            ContentApplication.SetImplementation(null);
            ContentApplication.ContentStartupParameters.ClearAllStartupParameters();
            ExaminationResults.SetExaminationResults(null);
            base.Dispose();
        }

        [Fact]
        public void CacheAddFindGetEvictPurgeAndKeepAcrossStarts()
        {
            var cache = new ContentCache();
            cache.InitializeStorage();

            // "123456789" has the standard CRC-32 check value, as the server computes it.
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            var first = new AssetFile(1, 1, 0xCBF43926u);
            string source = Path.Combine(TempRoot, "download.data");
            File.WriteAllBytes(source, data);
            // The overload taking a file path copies the download into the cache; with true the
            // declared CRC is compared against the bytes.
            Assert.True(cache.AddAssetFile(first, source, true));

            var second = new AssetFile(2, 1, 12345u);
            // With the check on, the declared CRC 12345 does not match the bytes, so the add
            // returns false and nothing is stored.
            Assert.False(cache.AddAssetFile(second, Bytes(50, 2), true));
            Assert.False(cache.AssetIsAvailable(second));
            // The same bytes without the flag are accepted, so the checksum is only compared when
            // asked.
            Assert.True(cache.AddAssetFile(second, Bytes(50, 2)));

            Assert.True(cache.AssetIsAvailable(first));
            Assert.True(cache.AssetIsAvailable(second));
            // Availability is keyed on id and version: id 1 version 2 is absent even with a
            // matching CRC.
            Assert.False(cache.AssetIsAvailable(new AssetFile(1, 2, 0xCBF43926u)));
            string path = cache.GetAssetFile(first);
            Assert.StartsWith(CacheFolder, path);
            Assert.Equal(data, File.ReadAllBytes(path));

            // A new cache over the same folder (the next start) still has both files.
            var next = new ContentCache();
            next.InitializeStorage();
            Assert.True(next.AssetIsAvailable(first));
            Assert.Equal(path, next.GetAssetFile(first));
            Assert.True(next.AssetIsAvailable(second));

            // Eviction removes the index entry and the file on disk, and leaves other assets
            // alone.
            next.EvictAssetFile(first);
            Assert.False(next.AssetIsAvailable(first));
            Assert.False(File.Exists(path));
            Assert.True(next.AssetIsAvailable(second));

            next.Purge();
            Assert.False(next.AssetIsAvailable(second));
            // Purge deletes every stored file and leaves only the index file in the cache folder.
            Assert.Equal(new[] { "index.dat" }, Directory.GetFiles(CacheFolder, "*", SearchOption.AllDirectories).Select(Path.GetFileName));

            // Two versions with identical bytes share one stored file: evicting one keeps it for the other.
            var storage = new ContentCacheStorage("Cache/Content");
            // Uses the storage layer directly, addressed by id and version, with the same folder
            // name as CacheFolder's tail.
            storage.Initialize();
            storage.Commit(data, 3, 1);
            storage.Commit(data, 3, 2);
            storage.Evict(3, 1);
            Assert.Equal(data, File.ReadAllBytes(storage.GetFile(3, 2)));
        }

        [Fact]
        public void BundledCopyInStreamingAssetsCountsAsAvailable()
        {
            // A bundled copy is found under StreamingAssets/BundledAssetFiles by the name
            // id_version.data.
            string bundled = Path.Combine(Application.streamingAssetsPath, "BundledAssetFiles", "7_2.data");
            Directory.CreateDirectory(Path.GetDirectoryName(bundled));
            File.WriteAllBytes(bundled, Bytes(10, 7));

            var cache = new ContentCache();
            cache.InitializeStorage();
            // The bundled file counts as available even with CRC 0, and GetAssetFile returns the
            // bundled path itself; version 3 has no such file.
            Assert.True(cache.AssetIsAvailable(new AssetFile(7, 2, 0)));
            Assert.Equal(bundled, cache.GetAssetFile(new AssetFile(7, 2, 0)));
            Assert.False(cache.AssetIsAvailable(new AssetFile(7, 3, 0)));
        }

        [Fact]
        public void SizeLimitEvictsTheLeastRecentlyUsedFile()
        {
            var cache = new ContentCache();
            cache.CacheSizeLimit = 250;     // set before initialization, as a consumer may
            cache.InitializeStorage();

            AssetFile one = Asset(1, 1, Bytes(100, 1)), two = Asset(2, 1, Bytes(100, 2)), three = Asset(3, 1, Bytes(100, 3));
            cache.AddAssetFile(one, Bytes(100, 1));
            // Sleeps give each use a distinct time so the least-recent order is unambiguous.
            Thread.Sleep(5);
            cache.AddAssetFile(two, Bytes(100, 2));
            Thread.Sleep(5);
            // This read with true refreshes one's use time, so two becomes the oldest entry.
            cache.GetAssetFile(one, true);
            Thread.Sleep(5);
            cache.AddAssetFile(three, Bytes(100, 3));

            // Adding three makes 300 bytes against a limit of 250, so the least recently used
            // file, two, is evicted.
            Assert.True(cache.AssetIsAvailable(one));
            Assert.False(cache.AssetIsAvailable(two));
            Assert.True(cache.AssetIsAvailable(three));

            // Lowering the limit evicts down to it, oldest use first.
            cache.CacheSizeLimit = 100;
            // Trace: one and three hold 200 bytes against 100; one's last use precedes three's
            // add, so one goes and 100 bytes remain.
            Assert.False(cache.AssetIsAvailable(one));
            Assert.True(cache.AssetIsAvailable(three));

            // A file larger than the whole limit is not stored.
            Assert.True(cache.AddAssetFile(Asset(4, 1, Bytes(300, 4)), Bytes(300, 4)));
            // The add still returned true though nothing was kept, and three survives, so an
            // oversized file evicts nothing.
            Assert.False(cache.AssetIsAvailable(new AssetFile(4, 1, 0)));
            Assert.True(cache.AssetIsAvailable(three));
        }

        [Fact]
        public void StartupCheckDropsDamagedAndUnindexedFiles()
        {
            var cache = new ContentCache();
            cache.InitializeStorage();
            AssetFile good = Asset(1, 1, Bytes(20, 1)), damaged = Asset(2, 1, Bytes(20, 2));
            cache.AddAssetFile(good, Bytes(20, 1));
            cache.AddAssetFile(damaged, Bytes(20, 2));
            // Overwrites the stored bytes so they no longer match the recorded CRC.
            File.WriteAllBytes(cache.GetAssetFile(damaged), Bytes(20, 9));
            // A file inside a cache subfolder that the index never recorded.
            string stray = Path.Combine(CacheFolder, "ab", "stray");
            Directory.CreateDirectory(Path.GetDirectoryName(stray));
            File.WriteAllBytes(stray, Bytes(5, 5));

            var next = new ContentCache();
            // Initializing the next cache checks what is on disk: the mismatched entry is dropped
            // and the unindexed stray file is deleted.
            next.InitializeStorage();
            Assert.True(next.AssetIsAvailable(good));
            Assert.False(next.AssetIsAvailable(damaged));
            Assert.False(File.Exists(stray));
        }

        [Fact]
        public void PlaybackRequestFillsStartupParametersAndCallsTheSubscriber()
        {
            var course = new Course("Phonics");
            // Content 42 sits in learning path 3 of the course "Phonics" and carries its own
            // parameter mode=quiz.
            var content = new Content(42, new LearningPath(3, course), new CommonStartupParameter[] { new GenericStartupParameter<string>("mode", "quiz") });
            ContentApplication.ContentDatabase.AddContent(content);
            ContentStartupParameters parameters = ContentApplication.ContentStartupParameters;
            // A leftover parameter that the playback request should clear.
            parameters.AddStartupParameter(new GenericStartupParameter<int>("stale", 1), false);

            var played = new List<Content>();
            int exits = 0;
            ContentPlaybackRequest.ContentPlaybackRequestCallback onPlay = c => played.Add(c);
            ContentPlaybackRequest.ContentExitRequestCallback onExit = () => exits++;
            // The events are static, so the handlers are removed in finally even when an assertion
            // fails.
            ContentPlaybackRequest.OnContentPlaybackRequest += onPlay;
            ContentPlaybackRequest.OnContentExitRequest += onExit;
            try
            {
                // Issuing by id looks the content up in the database, clears the parameters, adds
                // the content's own plus the path id and the course name, then raises the event;
                // the course name arrives lowercased, "Phonics" to "phonics".
                ContentPlaybackRequest.IssueContentPlaybackRequest(42);
                Assert.Same(content, Assert.Single(played));
                Assert.Empty(parameters.GetStartupParameters("stale"));
                Assert.Equal("quiz", parameters.GetStartupParameters("mode")[0].GetStringValue());
                Assert.Equal(3, Assert.Single(parameters.GetStartupParameters("path")).GetIntValue());
                Assert.Equal("phonics", Assert.Single(parameters.GetStartupParameters("course")).GetStringValue());

                // By Content, keeping what is there: path and course are replaced, not added.
                var other = new Content(43, new LearningPath(5, course), new CommonStartupParameter[] { new GenericStartupParameter<int>("level", 2) });
                ContentPlaybackRequest.IssueContentPlaybackRequest(other, false);
                Assert.Same(other, played[1]);
                Assert.Equal("quiz", parameters.GetStartupParameters("mode")[0].GetStringValue());
                Assert.Equal(2, parameters.GetStartupParameters("level")[0].GetIntValue());
                Assert.Equal(5, Assert.Single(parameters.GetStartupParameters("path")).GetIntValue());

                // An unknown id logs an error and raises no event, so played stays at two.
                ContentPlaybackRequest.IssueContentPlaybackRequest(999);
                Assert.Equal(2, played.Count);
                Assert.Contains("Error: [ContentPlaybackRequest] Cannot find content with ID: 999", Log);

                // The exit request raises the exit event once.
                ContentPlaybackRequest.IssueContentExitRequest();
                Assert.Equal(1, exits);
            }
            finally
            {
                ContentPlaybackRequest.OnContentPlaybackRequest -= onPlay;
                ContentPlaybackRequest.OnContentExitRequest -= onExit;
            }
        }

        [Fact]
        public void StartupParameterGettersReturnEachTypeSet()
        {
            // A standalone instance, separate from the shared ContentApplication parameters.
            var parameters = new ContentStartupParameters();
            parameters.AddStartupParameter(new GenericStartupParameter<int>("int", 7), false);
            parameters.AddStartupParameter(new GenericStartupParameter<float>("float", 2.5f), false);
            parameters.AddStartupParameter(new GenericStartupParameter<string>("string", "12"), false);
            parameters.AddStartupParameter(new GenericStartupParameter<bool>("bool", true), false);
            parameters.AddStartupParameter(new GenericStartupParameter<string[]>("strings", new[] { "1", "x", "3" }), false);
            parameters.AddStartupParameter(new GenericStartupParameter<int[]>("ints", new[] { 4, 5 }), false);
            // Reads the first parameter stored under a key.
            CommonStartupParameter Get(string key) { return parameters.GetStartupParameters(key)[0]; }

            Assert.Equal(7, Get("int").GetIntValue());
            // Getters convert across types: int 7 reads as 7f and "7", and the string "12" parses
            // to 12 and 12f.
            Assert.Equal(7f, Get("int").GetFloatValue());
            Assert.Equal("7", Get("int").GetStringValue());
            Assert.Equal(2.5f, Get("float").GetFloatValue());
            Assert.Equal("12", Get("string").GetStringValue());
            Assert.Equal(12, Get("string").GetIntValue());
            Assert.Equal(12f, Get("string").GetFloatValue());
            Assert.True(Get("bool").GetBoolValue());
            Assert.Equal(new[] { "1", "x", "3" }, Get("strings").GetStringArrayValue());
            // Each element is parsed on its own; "x" does not parse and becomes 0, so
            // {"1","x","3"} gives {1,0,3}.
            Assert.Equal(new[] { 1, 0, 3 }, Get("strings").GetIntArrayValue());
            Assert.Equal(new[] { 4, 5 }, Get("ints").GetIntArrayValue());

            // A missing key gives no parameters; a wrong type gives the getter's default.
            Assert.Empty(parameters.GetStartupParameters("missing"));
            Assert.Null(Get("int").GetStringArrayValue());
            Assert.Null(Get("float").GetIntArrayValue());
            Assert.False(Get("string").GetBoolValue());

            // With true the new value replaces every entry under the key instead of appending, so
            // "int" holds only 8 and the count stays at six.
            parameters.AddStartupParameter(new GenericStartupParameter<int>("int", 8), true);
            Assert.Equal(8, Assert.Single(parameters.GetStartupParameters("int")).GetIntValue());
            Assert.Equal(6, parameters.GetAllStartupParameters().Length);
        }

        /// <summary>
        /// Records each call as text: a single answer as "q=a", a batch as comma-joined questions
        /// and answers.
        /// </summary>
        private class RecordingResults : IExaminationResults
        {
            public readonly List<string> Calls = new List<string>();
            public void ReportAnswer(string questionID, int answerID) { Calls.Add(questionID + "=" + answerID); }
            public void ReportAnswers(string[] questions, int[] answers) { Calls.Add(string.Join(",", questions) + "=" + string.Join(",", answers)); }
        }

        [Fact]
        public void ExamAnswersReachTheImplementationOrTheLog()
        {
            var results = new RecordingResults();
            ExaminationResults.SetExaminationResults(results);
            ExaminationResults.ReportAnswer("q1", 2);
            ExaminationResults.ReportAnswers(new[] { "q2", "q3" }, new[] { 0, 1 });
            Assert.Equal(new[] { "q1=2", "q2,q3=0,1" }, results.Calls);

            // With no implementation, reports only reach the log as the formatted call, and the
            // recorder gets nothing more.
            ExaminationResults.SetExaminationResults(null);
            ExaminationResults.ReportAnswer("q1", 2);
            ExaminationResults.ReportAnswers(new[] { "q2", "q3" }, new[] { 0, 1 });
            Assert.Contains("Log: ExaminationResults.ReportAnswer(q1, 2)", Log);
            Assert.Contains("Log: ExaminationResults.ReportAnswers(q2, q3, 0, 1)", Log);
            Assert.Equal(2, results.Calls.Count);
        }

        [Fact]
        public void LocalizedTextComesFromTheStringTable()
        {
            Assert.Equal("Record", Localization.Localization.LT("BOOKS_RECORD"));
            Assert.Equal("This license key is not valid.", Localization.Localization.LT("INVALID_LICENSE", true));

            // With true, a missing key returns the key in braces and logs nothing.
            Assert.Equal("{NO_SUCH_KEY}", Localization.Localization.LT("NO_SUCH_KEY", true));
            Assert.DoesNotContain(Log, l => l.Contains("NO_SUCH_KEY"));
            // Without the flag the same text comes back, plus a warning naming the key.
            Assert.Equal("{NO_SUCH_KEY}", Localization.Localization.LT("NO_SUCH_KEY"));
            Assert.Contains("Warning: Localization: no text for key NO_SUCH_KEY.", Log);

            // Without an application registered, content gets the key in braces and finishing is only logged.
            Assert.Equal("{BOOKS_RECORD}", ContentApplication.GetLocalizatedText("BOOKS_RECORD"));
            ContentApplication.ReportFinished();
            Assert.Contains("Log: ContentApplication.ReportFinished()", Log);
        }
    }
}
