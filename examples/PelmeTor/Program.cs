// Example of 014 PelmeTor: signs in, then uploads, lists, downloads, moves and deletes files on
// the cloud drive through BaiduTemplate. The drive is the loopback stand-in (stubs/CloudDriveServer)
// keeping its files in a temporary folder; the setting SPRING_REST_HOST points the template's
// server addresses at it.
using System;
using System.IO;
using System.Linq;
using CloudDriveServer;
using PelmeTor;
using PelmeTor.Social.Baidu.Api;
using PelmeTor.Social.Baidu.Api.Impl;
using PelmeTor.Social.Baidu.Connect;
using Spring.Json;
using Spring.Social.Baidu.Api;

static class Program
{
    static int Main()
    {
        string work = Path.Combine(Path.GetTempPath(), "PelmeTorExample", Guid.NewGuid().ToString("N"));
        using (var server = new DriveServer(Path.Combine(work, "drive")))
        {
            Environment.SetEnvironmentVariable("SPRING_REST_HOST", server.Address);
            Console.WriteLine("Drive stand-in at " + server.Address + ", files in " + Path.Combine(work, "drive"));

            var provider = new BaiduServiceProvider("client-id", "client-secret", null);
            string token = provider.OAuthOperations.ExchangeForAccessAsync("authorization-code", "oob", null).Result.AccessToken;
            IFiles files = provider.GetApi(token).FilesOperations;

            string dir = BaiduUtility.s_sAppRoot;
            foreach (string name in new[] { "a.txt", "b.txt" })
            {
                string local = Path.Combine(work, name);
                File.WriteAllText(local, "content of " + name);
                using (var stream = new FileStream(local, FileMode.Open, FileAccess.Read))
                    Console.WriteLine("upload:   " + files.UploadAsync(stream, dir + "/" + name, OverwriteOption.Overwrite).Result);
            }

            var list = (JsonArray)files.ListAsync(dir, "name", "asc", null).Result.GetValue("list");
            Console.WriteLine("list:     " + string.Join(", ", list.GetValues().Select(f => ((JsonObject)f).GetValue("path").GetValue<string>())));

            byte[] content = files.DownloadAsync(dir + "/a.txt").Result;
            Console.WriteLine("download: " + dir + "/a.txt = \"" + System.Text.Encoding.UTF8.GetString(content) + "\"");

            Console.WriteLine("move:     " + files.MoveAsync(dir + "/b.txt", dir + "/moved/b.txt").Result);
            Console.WriteLine("delete:   " + files.DeleteAsync(dir + "/moved/b.txt").Result);

            try
            {
                // GetAwaiter().GetResult() rethrows the task's own exception. .Result would wrap
                // it in an AggregateException that the catch below would not match. A download
                // that succeeds here counts as failure.
                files.DownloadAsync(dir + "/missing.txt").GetAwaiter().GetResult();
                Console.WriteLine("download of a missing file: no error");
                return 1;
            }
            catch (BaiduApiException e)
            {
                Console.WriteLine("download of a missing file: " + e.Message);
            }
            // Expected: a.txt and the folder moved. That folder stays behind, empty, because the
            // delete removed only the file inside it. A null sort and order fall back to name
            // ascending.
            var left = (JsonArray)files.ListAsync(dir, null, null, null).Result.GetValue("list");
            Console.WriteLine("left:     " + string.Join(", ", left.GetValues().Select(f => ((JsonObject)f).GetValue("path").GetValue<string>())));
        }
        // Runs after the using block has disposed the server.
        Directory.Delete(work, true);
        return 0;
    }
}
