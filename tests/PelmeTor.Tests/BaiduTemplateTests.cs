/*
 * Covers BaiduTemplate's drive calls against a loopback DriveServer that serves a temporary
 * folder. Each test starts its own server, points SPRING_REST_HOST at it, and takes the file
 * operations from the provider for a token. Every asynchronous call is blocked on with Result or
 * Wait, so failures surface as AggregateException. Results are checked in two ways: through the
 * JSON replies, and through the server's folder on disk via Exists. Dispose stops the server,
 * clears the variable and deletes the work folder.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using CloudDriveServer;
using PelmeTor.Social.Baidu.Api;
using PelmeTor.Social.Baidu.Api.Impl;
using PelmeTor.Social.Baidu.Connect;
using Spring.Json;
using Spring.Social.Baidu.Api;
using Xunit;

namespace PelmeTor.Tests
{
    /// <summary>
    /// The drive calls of BaiduTemplate, as BaiduServiceProvider hands it out, against the loopback
    /// drive stand-in that SPRING_REST_HOST points the template at.
    /// </summary>
    public class BaiduTemplateTests : IDisposable
    {
        /// <summary>
        /// Every remote path in these tests lies under this folder.
        /// </summary>
        const string Dir = "/apps/ZALDELIX";
        readonly string work = Path.Combine(Path.GetTempPath(), "PelmeTorTests", Guid.NewGuid().ToString("N"));
        readonly DriveServer server;
        readonly BaiduServiceProvider provider = new BaiduServiceProvider("id", "secret", null);
        readonly IFiles files;

        public BaiduTemplateTests()
        {
            server = new DriveServer(Path.Combine(work, "drive"));
            // Set before GetApi, so the template the provider hands out talks to this server.
            Environment.SetEnvironmentVariable("SPRING_REST_HOST", server.Address);
            files = provider.GetApi("token").FilesOperations;
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("SPRING_REST_HOST", null);
            Directory.Delete(work, true);
        }

        /// <summary>
        /// Writes the text to a fresh local file, uploads it under Dir and blocks for the reply;
        /// the default option overwrites.
        /// </summary>
        JsonObject Upload(string name, string text, OverwriteOption option = OverwriteOption.Overwrite)
        {
            string local = Path.Combine(work, Guid.NewGuid().ToString("N"));
            File.WriteAllText(local, text);
            using (var stream = new FileStream(local, FileMode.Open, FileAccess.Read))
                return files.UploadAsync(stream, Dir + "/" + name, option).Result;
        }

        /// <summary>
        /// Pulls the "path" string out of each object in the reply's array member, "list" by
        /// default.
        /// </summary>
        static string[] Paths(JsonObject reply, string member = "list") =>
            ((JsonArray)reply.GetValue(member)).GetValues().Select(v => ((JsonObject)v).GetValue("path").GetValue<string>()).ToArray();

        /// <summary>
        /// Concatenates instead of using Path.Combine, because Path.Combine returns a rooted second
        /// argument unchanged and would drop the drive folder.
        /// </summary>
        bool Exists(string path) => File.Exists(Path.Combine(work, "drive") + path) || Directory.Exists(Path.Combine(work, "drive") + path);

        [Fact]
        public void Provider_GivesATemplateBoundToTheToken()
        {
            IBaidu api = provider.GetApi("other");
            // The provider keeps the template it created and exposes it as Api, even when a
            // different token is passed.
            Assert.Same(api, provider.Api);
            Assert.True(api.IsAuthorized);
            Assert.Equal("loopback user", ((BaiduTemplate)api).GetUserInfo().Result.GetValue("uname").GetValue<string>());
        }

        [Fact]
        public void UploadAndDownload_KeepTheContent_AndNewCopyKeepsBoth()
        {
            Assert.Equal(Dir + "/a.txt", Upload("a.txt", "first").GetValue("path").GetValue<string>());
            Assert.Equal("first", Encoding.UTF8.GetString(files.DownloadAsync(Dir + "/a.txt").Result));

            // Rename keeps the existing a.txt and stores the new upload as a(1).txt.
            Assert.Equal(Dir + "/a(1).txt", Upload("a.txt", "second", OverwriteOption.Rename).GetValue("path").GetValue<string>());
            // An overwriting upload replaces a.txt, so the download now returns "third".
            Upload("a.txt", "third");
            Assert.Equal("third", Encoding.UTF8.GetString(files.DownloadAsync(Dir + "/a.txt").Result));
        }

        [Fact]
        public void DownloadOfAMissingPath_GetsTheErrorHandlersError()
        {
            // Result wraps the failure in AggregateException; the inner exception carries the
            // drive error.
            var error = Assert.Throws<AggregateException>(() => files.DownloadAsync(Dir + "/missing.txt").Result).InnerException;
            var drive = Assert.IsType<BaiduApiException>(error);
            Assert.Equal(31066, drive.ErrorCode);
        }

        [Fact]
        public void CreateAndFileInfo_OneOrMany()
        {
            Assert.Equal(Dir + "/folder", files.CreateAsync(Dir + "/folder").Result.GetValue("path").GetValue<string>());
            Upload("b.txt", "b");
            Assert.Equal(1, ((JsonObject)((JsonArray)files.GetFileInfo(Dir + "/folder").Result.GetValue("list")).GetValues()[0]).GetValue("isdir").GetValue<int>());
            // Three paths go in, one of them empty, and only the two real paths come back.
            Assert.Equal(new[] { Dir + "/b.txt", Dir + "/folder" }, Paths(files.GetFileInfo(new[] { Dir + "/b.txt", "", Dir + "/folder" }).Result));
        }

        [Fact]
        public void QuotaAndDelta_CountTheUploadedFiles()
        {
            Upload("c.txt", "12345");
            // Five bytes uploaded gives 5 bytes used.
            Assert.Equal(5, files.GetQuotaInfo().Result.GetValue("used").GetValue<long>());
            // A null cursor asks for the full state, and the reply is expected to flag a reset.
            var delta = files.DeltaAsync(null).Result;
            Assert.NotNull(((JsonObject)delta.GetValue("entries")).GetValue(Dir + "/c.txt"));
            Assert.True(delta.GetValue("reset").GetValue<bool>());
        }

        [Fact]
        public void List_SortsAndLimits()
        {
            Upload("x.txt", "x");
            Upload("y.txt", "y");
            Upload("z.txt", "z");
            // Sorted by name descending (z, y, x), then limited by "0-2" to the first two.
            Assert.Equal(new[] { Dir + "/z.txt", Dir + "/y.txt" }, Paths(files.ListAsync(Dir, "name", "desc", "0-2").Result));
        }

        [Fact]
        public void CopyAndMove_OneOrMany()
        {
            Upload("a.txt", "a");
            Upload("b.txt", "b");
            files.CopyAsync(Dir + "/a.txt", Dir + "/copy/a.txt").Wait();
            files.MoveAsync(Dir + "/b.txt", Dir + "/moved/b.txt").Wait();
            Assert.True(Exists(Dir + "/a.txt") && Exists(Dir + "/copy/a.txt"));
            Assert.True(!Exists(Dir + "/b.txt") && Exists(Dir + "/moved/b.txt"));
            // A move onto the same name in another letter case is expected to return no task at
            // all.
            Assert.Null(files.MoveAsync(Dir + "/a.txt", Dir + "/A.TXT"));

            // The second pair copies a file onto itself; the batch must still succeed for the
            // first pair to land.
            var pairs = new NameValueCollection { { Dir + "/a.txt", Dir + "/batch/a.txt" }, { Dir + "/moved/b.txt", Dir + "/moved/b.txt" } };
            files.CopyAsync(pairs).Wait();
            files.MoveAsync(new NameValueCollection { { Dir + "/copy/a.txt", Dir + "/batch/a2.txt" } }).Wait();
            // The batch move must remove copy/a.txt as well as create batch/a2.txt.
            Assert.True(Exists(Dir + "/batch/a.txt") && Exists(Dir + "/batch/a2.txt") && !Exists(Dir + "/copy/a.txt"));
        }

        [Fact]
        public void Delete_OneOrMany()
        {
            Upload("a.txt", "a");
            Upload("b.txt", "b");
            Upload("c.txt", "c");
            files.DeleteAsync(Dir + "/a.txt").Wait();
            // The null entry sits among real paths; both b.txt and c.txt must still be deleted.
            files.DeleteAsync(new[] { Dir + "/b.txt", null, Dir + "/c.txt" }).Wait();
            // Null sort, order and limit list the folder as is; after the deletes it must be
            // empty.
            Assert.Empty(Paths(files.ListAsync(Dir, null, null, null).Result));
        }

        [Fact]
        public void Search_FindsByKeyword()
        {
            Upload("report.txt", "r");
            Upload("notes.txt", "n");
            // Only the file whose name contains "report" is expected.
            Assert.Equal(new[] { Dir + "/report.txt" }, Paths(files.SearchAsync(Dir, "report").Result));
        }
    }
}
