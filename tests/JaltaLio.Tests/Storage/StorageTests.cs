/*
 * Tests both storage clients, the S3 one and the local-disk one, through the same upload, copy,
 * download, thumbnail and remove path. The S3Server fixture is made once for the test class: it
 * fills in test credentials and region when they are unset, uses the S3 endpoint from the
 * environment or else starts moto_server on a free loopback port and waits for it, then creates
 * the bucket. The S3-only tests cover listing, dropping stale thumbnails and multipart uploads.
 * The disk-only tests cover paths that climb out of the root, names that share a prefix, and sizes
 * beyond Int32. Each test gets its own temporary folder, removed in Dispose.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Amazon.S3;
using JaltaLio.Storage;
using Xunit;

namespace JaltaLio.Tests.Storage
{
    /// <summary>
    /// The local S3 server: the one AWS_ENDPOINT_URL_S3 names, else a moto server started here on a free port.
    /// </summary>
    public sealed class S3Server : IDisposable
    {
        public const String Bucket = "jaltalio-test";
        /// <summary>
        /// Stays null when an existing endpoint is used, so Dispose only stops a process it
        /// started.
        /// </summary>
        readonly Process server;

        public S3Server()
        {
            // A value is set only when missing, so values already in the environment win.
            foreach (var setting in new[] { "AWS_ACCESS_KEY_ID=test", "AWS_SECRET_ACCESS_KEY=test", "AWS_REGION=us-east-1", "AWS_EC2_METADATA_DISABLED=true" })
                if (Environment.GetEnvironmentVariable(setting.Split('=')[0]) == null) Environment.SetEnvironmentVariable(setting.Split('=')[0], setting.Split('=')[1]);
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") == null)
            {
                // Binding to port 0 makes the system pick a free port. The port is released again
                // so that the server can take it.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                // moto_server must be on the PATH. Standard error is redirected and read
                // asynchronously so that its output is drained instead of shown.
                server = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + port) { UseShellExecute = false, RedirectStandardError = true });
                server.BeginErrorReadLine();
                // The S3 client below is built without an endpoint, so it picks this address up
                // from the variable.
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + port);
                // Up to 100 tries, 200 ms apart (about 20 seconds), until the port accepts a
                // connection.
                for (int i = 0; i < 100; i++)
                {
                    try { using (new TcpClient("127.0.0.1", port)) break; }
                    catch (SocketException) { System.Threading.Thread.Sleep(200); }
                }
            }
            // The bucket is created every time the fixture is built.
            using (var client = new AmazonS3Client())
                client.PutBucket(Bucket);
        }

        public void Dispose()
        {
            // Kills the server only if it was started here and is still running.
            if (server != null && !server.HasExited) server.Kill();
        }
    }

    public class StorageTests : IClassFixture<S3Server>, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh, uniquely named
        /// folder.
        /// </summary>
        readonly String folder = Path.Combine(Path.GetTempPath(), "t013-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Returns a solid-colour PNG of the given size.
        /// </summary>
        internal static byte[] Png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        static Size SizeOf(byte[] image)
        {
            // Decodes the image bytes to read back their pixel size.
            using (var bitmap = new Bitmap(new MemoryStream(image))) return bitmap.Size;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>Upload, copy, download, thumbnail and remove: the same path through either client.</summary>
        static void StoreCopyFetchThumbnailRemove(IStorageClient client, byte[] photo)
        {
            client.ChangeTo("North");
            client.Upload(new UploadRequest { Path = "photos/a.png", Bytes = photo });
            client.Copy(new CopyRequest { SourcePath = "photos/a.png", TargetPath = "photos/b.png" });
            // Downloading the copy must return the uploaded bytes unchanged.
            Assert.Equal(photo, client.Download(new DownloadRequest { Path = "photos/b.png" }).Bytes);

            // 80x40 fitted into 20x20 keeps its ratio: 20x10.
            var thumbnail = client.DownloadImageThumbnail(new DownloadImageThumbnailRequest { Path = "photos/b.png", Width = 20, Height = 20 }).Bytes;
            Assert.Equal(new Size(20, 10), SizeOf(thumbnail));

            // Removing the source leaves the copy in place.
            client.Remove(new RemoveRequest { Path = "photos/a.png" });
            Assert.False(client.Exists(new ExistsRequest { Path = "photos/a.png" }).Exists);
            Assert.True(client.Exists(new ExistsRequest { Path = "photos/b.png" }).Exists);
        }

        [Fact]
        public void StoreListCopyFetchAndRemoveOnS3()
        {
            // PrefixKeyBase holds a {practice} placeholder.
            var client = new AmazonStorageClient { BucketName = S3Server.Bucket, PrefixKeyBase = "practices/{practice}/" };
            StoreCopyFetchThumbnailRemove(client, Png(80, 40));
            // After the shared path, the folder holds the copy and its 20x20 thumbnail, named
            // after the file plus the width and height.
            Assert.Equal(new[] { "b.png", "b.png_20_20.png" }, client.GetList(new GetListRequest { Path = "photos/" }).Paths);

            // A new upload drops the thumbnails made from the old content.
            client.Upload(new UploadRequest { Path = "photos/b.png", Bytes = Png(40, 80) });
            // Only the file itself is left.
            Assert.Equal(new[] { "b.png" }, client.GetList(new GetListRequest { Path = "photos/" }).Paths);
        }

        [Fact]
        public void MultipartUploadJoinsThePartsOnS3()
        {
            var client = new AmazonStorageClient { BucketName = S3Server.Bucket, PrefixKeyBase = "practices/{practice}/" };
            client.ChangeTo("South");
            // 5 MiB plus 10 bytes gives a full 5 MiB first part (S3's minimum for any part but the
            // last) and a 10-byte last part. The fixed seed makes the data the same on every run.
            var bytes = new byte[5 * 1024 * 1024 + 10];
            new Random(1).NextBytes(bytes);
            var id = client.UploadPartInitiate(new UploadPartInitiateRequest { Path = "big.bin" }).UploadId;
            // Each part returns a checksum. The checksums are passed back in part order to join
            // the upload.
            var first = client.UploadPart(new UploadPartRequest { Path = "big.bin", UploadId = id, PartNumber = 1, PartBytes = bytes.Take(5 * 1024 * 1024).ToArray() }).CheckSum;
            var second = client.UploadPart(new UploadPartRequest { Path = "big.bin", UploadId = id, PartNumber = 2, PartBytes = bytes.Skip(5 * 1024 * 1024).ToArray(), IsLastPart = true }).CheckSum;
            client.UploadPartComplete(new UploadPartCompleteRequest { Path = "big.bin", UploadId = id, CheckSums = new[] { first, second } });
            // The download must equal the original bytes, which shows the parts were joined in
            // order.
            Assert.Equal(bytes, client.Download(new DownloadRequest { Path = "big.bin" }).Bytes);
        }

        [Fact]
        public void StoreCopyFetchAndRemoveOnLocalDisk()
        {
            var client = new LocalStorageClient { InitialPath = folder };
            StoreCopyFetchThumbnailRemove(client, Png(80, 40));
            // A path with ".." that would leave InitialPath is rejected.
            Assert.Throws<ArgumentException>(() => client.Download(new DownloadRequest { Path = "../outside.png" }));
        }

        [Fact]
        public void UploadOnLocalDiskKeepsAnotherFileStartingWithTheName()
        {
            var client = new LocalStorageClient { InitialPath = folder };
            client.Upload(new UploadRequest { Path = "notes/visit.txt_backup.txt", Bytes = new byte[] { 1 } });
            client.Upload(new UploadRequest { Path = "notes/visit.txt", Bytes = new byte[] { 2 } });
            // Uploading visit.txt leaves the file whose name merely starts with visit.txt
            // untouched.
            Assert.True(client.Exists(new ExistsRequest { Path = "notes/visit.txt_backup.txt" }).Exists);
        }

        [Fact]
        public void ABackupOfTwoGigabytesOrMoreHasItsWholeSizeOnLocalDisk()
        {
            var client = new LocalStorageClient { InitialPath = folder };
            client.Upload(new UploadRequest { Path = "backups/demo.sql", Bytes = new byte[] { 1 } });
            // The file is found by searching the folder, since its layout under InitialPath is not
            // assumed. It is then lengthened to 2 GiB + 1 = 2,147,483,649 bytes, one more than
            // 2^31 and so beyond Int32.MaxValue.
            using (var file = File.OpenWrite(Directory.GetFiles(folder, "demo.sql", SearchOption.AllDirectories).Single())) file.SetLength(2L * 1024 * 1024 * 1024 + 1);
            Assert.Equal(2L * 1024 * 1024 * 1024 + 1, client.GetSize(new GetSizeRequest { Path = "backups/demo.sql" }).Size);
        }
    }
}
