/*
 * Tests the file-sync classes against local servers: an HttpListener serving a temporary remote
 * tree and, when moto_server is on PATH, moto's S3 emulation. MakeRemote builds a small tree plus
 * a dirInfo.json manifest of folder paths and MD5 hashes. Each sync is then expected to bring a
 * local folder in line, downloading files whose hash differs and deleting untracked files and
 * folders. A last test covers file splitting and LZ4 compression.
 */
using System.Net;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using BeldeVel.Core.NETFramework.Helpers;
using BeldeVel.Core.NETStandard.FileSyncing;
using Newtonsoft.Json;
using Xunit;

namespace BeldeVel.Tests.Core;

public class FileSyncTests
{
    /// <summary>
    /// A remote tree (a.txt, sub/b.txt) with its dirInfo.json manifest, built with Md5FileSync.
    /// </summary>
    internal static string MakeRemote(string root)
    {
        // The files are written first so their hashes can be taken for the manifest.
        Directory.CreateDirectory(Path.Combine(root, "sub"));
        File.WriteAllText(Path.Combine(root, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "beta");
        var manifest = new MD5Directory { DirectoryName = "repo" };
        // Each entry gets its folder as path segments: none for a.txt at the root, and ["sub"] for
        // b.txt.
        Md5FileSync.Addfile(manifest, new string[0], "a.txt", Md5FileSync.GetMd5HashOfFile(Path.Combine(root, "a.txt")));
        Md5FileSync.Addfile(manifest, new[] { "sub" }, "b.txt", Md5FileSync.GetMd5HashOfFile(Path.Combine(root, "sub", "b.txt")));
        Assert.Equal(2, manifest.GetFileCount());
        // Checks that the hash Md5FileSync stores matches the separate MD5Helpers checksum of the
        // same file.
        Assert.Equal(MD5Helpers.GetFileMD5CheckSum(Path.Combine(root, "a.txt")), manifest.ChildFiles.Single().FileMD5);
        var json = JsonConvert.SerializeObject(manifest);
        // Written into the remote root, so it is served at /repo/dirInfo.json like any other file.
        File.WriteAllText(Path.Combine(root, "dirInfo.json"), json);
        return json;
    }

    internal static string TempDir()
    {
        // A fresh GUID per call keeps tests from sharing folders.
        var dir = Path.Combine(Path.GetTempPath(), "p003sync" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public async Task HttpFileSyncFetchesOnlyMissingOrChangedFilesAndDeletesUntrackedOnes()
    {
        var remote = TempDir();
        var local = TempDir();
        MakeRemote(remote);
        var port = SocketTests.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var requests = new List<string>();
        var serving = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Stopping the listener makes GetContextAsync throw, which ends the loop.
                try { context = await listener.GetContextAsync(); } catch { return; }
                var path = Path.Combine(remote, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Substring("/repo/".Length));
                // Locked because the test thread reads the list while this loop may still add to
                // it.
                lock (requests) requests.Add(context.Request.Url.AbsolutePath);
                if (File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });
        try
        {
            Directory.CreateDirectory(Path.Combine(local, "sub"));
            Directory.CreateDirectory(Path.Combine(local, "old"));
            File.WriteAllText(Path.Combine(local, "a.txt"), "changed");
            File.WriteAllText(Path.Combine(local, "sub", "b.txt"), "beta");
            File.WriteAllText(Path.Combine(local, "stale.txt"), "x");
            var sync = new HttpFileSync($"http://127.0.0.1:{port}/repo/", local);

            var result = await sync.SyncAllFolders();
            Assert.True(result.Success);
            // Only a.txt differs, so one file is downloaded and sub/b.txt is never requested.
            Assert.Equal(1, result.NumberOfFilesDownloaded);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(local, "a.txt")));
            Assert.False(File.Exists(Path.Combine(local, "stale.txt")));
            Assert.False(Directory.Exists(Path.Combine(local, "old")));
            lock (requests) Assert.DoesNotContain("/repo/sub/b.txt", requests);

            // With everything matching, a second sync downloads nothing.
            Assert.Equal(0, (await sync.SyncAllFolders()).NumberOfFilesDownloaded);

            File.Delete(Path.Combine(local, "sub", "b.txt"));
            File.WriteAllText(Path.Combine(local, "a.txt"), "changed again");
            // SyncFile is given only the file name and still restores sub/b.txt, while the locally
            // changed a.txt is left as it is.
            Assert.True(await sync.SyncFile("b.txt"));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(local, "sub", "b.txt")));
            Assert.Equal("changed again", File.ReadAllText(Path.Combine(local, "a.txt")));

            // A download that fails leaves the local file as it was.
            File.Delete(Path.Combine(remote, "a.txt"));
            Assert.False((await sync.SyncAllFolders()).Success);
            Assert.Equal("changed again", File.ReadAllText(Path.Combine(local, "a.txt")));

            // A base URL whose manifest cannot be fetched must give a failed result with no
            // downloads.
            var missing = await new HttpFileSync($"http://127.0.0.1:{port}/nothing", local).SyncAllFolders();
            Assert.False(missing.Success);
            Assert.Equal(0, missing.NumberOfFilesDownloaded);
        }
        finally
        {
            listener.Stop();
            Directory.Delete(remote, true);
            Directory.Delete(local, true);
        }
    }

    /// <summary>
    /// Returns the full path of the first PATH folder that contains the file, or null.
    /// </summary>
    private static string FindOnPath(string name) =>
        (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator).Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists);

    /// <summary>
    /// S3FileSync against moto's S3 server, started here on 127.0.0.1; the AWS SDK is pointed at it
    /// through its AWS_ENDPOINT_URL_S3 setting.
    /// </summary>
    [SkippableFact]
    public async Task S3FileSyncSyncsATreeFromABucket()
    {
        var motoServer = FindOnPath("moto_server");
        // Skip.If marks the test as skipped, not failed, when moto_server is not installed.
        Skip.If(motoServer == null, "moto_server is not on PATH");
        var port = SocketTests.FreePort();
        var endpoint = $"http://127.0.0.1:{port}";
        using var moto = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(motoServer, $"-H 127.0.0.1 -p {port}") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        var remote = TempDir();
        var local = Path.Combine(TempDir(), "repo");
        var previous = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3");
        try
        {
            // Path-style addressing lets the bucket be reached as endpoint/bucket on a plain IP
            // address.
            using var s3 = new AmazonS3Client("key", "secret", new AmazonS3Config { ServiceURL = endpoint, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
            // Retries creating the bucket until moto accepts connections or the 30000 limit passed
            // to Until is reached.
            await SocketTests.Until(() => { try { s3.PutBucketAsync("bucket").Wait(); return true; } catch { return false; } }, 30000);
            MakeRemote(remote);
            foreach (var file in Directory.GetFiles(remote, "*", SearchOption.AllDirectories))
            {
                // Keys are repo/ plus the path relative to the remote folder with forward slashes,
                // so dirInfo.json, a.txt and sub/b.txt all land under repo/.
                var request = new PutObjectRequest { BucketName = "bucket", Key = "repo/" + file.Substring(remote.Length + 1).Replace('\\', '/'), FilePath = file };
                request.Metadata.Add("title", "manifest");
                await s3.PutObjectAsync(request);
            }

            // S3FileSync receives only a region, so this environment override is what points the
            // SDK at moto; the earlier value is restored in finally.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", endpoint);
            var sync = new S3FileSync(local, "repo", "key", "secret", "bucket", RegionEndpoint.USEast1);
            var result = await sync.SyncAllFolders();
            Assert.True(result.Success);
            // The local folder does not exist yet, so both tracked files are downloaded.
            Assert.Equal(2, result.NumberOfFilesDownloaded);
            Assert.Equal("beta", File.ReadAllText(Path.Combine(local, "sub", "b.txt")));
            // A bucket that does not exist must give a failed result rather than an exception.
            Assert.False((await new S3FileSync(local, "repo", "key", "secret", "nobucket", RegionEndpoint.USEast1).SyncAllFolders()).Success);
        }
        finally
        {
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", previous);
            moto.Kill();
            Directory.Delete(remote, true);
            Directory.Delete(Path.GetDirectoryName(local), true);
        }
    }

    [Fact]
    public void FileHelpersSplitIntoMegabytePartsAndCompressWithLz4()
    {
        var dir = TempDir();
        try
        {
            // A little over 2 MB split into 1 MB parts gives three parts of 1 MB, 1 MB and 100
            // bytes; the fixed seed makes the bytes repeatable.
            var data = new byte[2 * 1024 * 1024 + 100];
            new Random(1).NextBytes(data);
            var path = Path.Combine(dir, "data.bin");
            File.WriteAllBytes(path, data);
            var parts = BeldeVel.Core.NETStandard.Helpers.FileHelperFunctions.SplitFile(path, dir, 1);
            Assert.Equal(new[] { "data.bin.part_001", "data.bin.part_002", "data.bin.part_003" }, parts.Select(Path.GetFileName));
            // The parts joined in order must give back exactly the original bytes.
            Assert.Equal(data, parts.SelectMany(File.ReadAllBytes).ToArray());

            var compressed = BeldeVel.Core.NETStandard.Helpers.FileHelperFunctions.CompressFile(path, "packed", dir);
            // The output is the given name plus .lz4 in the given folder, and decoding it with the
            // LZ4 stream reader must return the original data.
            Assert.Equal(Path.Combine(dir, "packed.lz4"), compressed);
            using var decoded = K4os.Compression.LZ4.Streams.LZ4Stream.Decode(File.OpenRead(compressed));
            var copy = new MemoryStream();
            decoded.CopyTo(copy);
            Assert.Equal(data, copy.ToArray());
            // The freshly written file can be opened for write, while a missing file gives false
            // for read rather than an exception.
            Assert.True(BeldeVel.Core.NETStandard.Helpers.FileHelperFunctions.FileCanBeOpenedForWrite(path));
            Assert.False(BeldeVel.Core.NETStandard.Helpers.FileHelperFunctions.FileCanBeOpenedForRead(Path.Combine(dir, "missing")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
