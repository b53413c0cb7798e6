/*
 * Registers the "storage" job, which runs one fixed sequence on an S3 client or a local-disk
 * client: upload, copy, list (S3 only), download the copy, thumbnail the original, remove both,
 * then check existence. For S3, StartS3 fills in default AWS settings and, when no endpoint is
 * set, starts moto_server for the run. The job's finally block kills that server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Amazon.S3;
using JaltaLio.Storage;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// The S3 endpoint is the setting AWS_ENDPOINT_URL_S3; without it a moto server is started on a free port of
        /// 127.0.0.1 for this run. Keys default to test/test and the region to us-east-1.
        /// </summary>
        static Process StartS3()
        {
            // A variable is set only when absent, so values already in the environment win; this
            // runs before any AmazonS3Client is made, since the client reads these settings.
            foreach (var setting in new[] { "AWS_ACCESS_KEY_ID=test", "AWS_SECRET_ACCESS_KEY=test", "AWS_REGION=us-east-1", "AWS_EC2_METADATA_DISABLED=true" })
                if (Environment.GetEnvironmentVariable(setting.Split('=')[0]) == null) Environment.SetEnvironmentVariable(setting.Split('=')[0], setting.Split('=')[1]);
            // A null return tells the job there is no server process to kill.
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") != null) return null;
            // Binding to port 0 lets the system pick a free port; the listener is stopped so
            // moto_server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Standard error is redirected and read asynchronously, which keeps the server's
            // output off the console and its pipe drained.
            var server = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + port) { UseShellExecute = false, RedirectStandardError = true });
            server.BeginErrorReadLine();
            // Set after the server starts, so the S3 client made later connects to it.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + port);
            // Up to 100 connection attempts 200 ms apart, about twenty seconds; if none succeeds
            // the method still returns the process.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { System.Threading.Thread.Sleep(200); }
            }
            return server;
        }

        // JaltaLio.Storage: store, list, copy, fetch and remove a file, and make a thumbnail, on S3 or on local disk.
        static void RegisterStorage()
        {
            Job("storage", "s3|local IMAGEFILE [PRACTICE]   (upload, list, copy, download, thumbnail and remove on the local S3 server or under ./storage)", args =>
            {
                if (args.Length < 2) return 1;
                Process server = null;
                IStorageClient client;
                if (args[0] == "s3")
                {
                    server = StartS3();
                    // The bucket is created when it doesn't exist yet.
                    var bucket = Environment.GetEnvironmentVariable("JALTALIO_S3_BUCKET") ?? "jaltalio";
                    using (var s3 = new AmazonS3Client())
                        if (!Amazon.S3.Util.AmazonS3Util.DoesS3BucketExistV2(s3, bucket)) s3.PutBucket(bucket);
                    client = new AmazonStorageClient { BucketName = bucket, PrefixKeyBase = "practices/{practice}/" };
                    Console.WriteLine("S3 endpoint " + Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") + ", bucket " + bucket);
                }
                else
                    client = new LocalStorageClient { InitialPath = Path.GetFullPath("storage") };
                try
                {
                    // The practice defaults to North when no third argument is given.
                    client.ChangeTo(args.Length > 2 ? args[2] : "North");
                    var name = Path.GetFileName(args[1]);
                    var bytes = File.ReadAllBytes(args[1]);
                    client.Upload(new UploadRequest { Path = "documents/" + name, Bytes = bytes });
                    Console.WriteLine("uploaded documents/" + name + " (" + bytes.Length + " bytes)");
                    client.Copy(new CopyRequest { SourcePath = "documents/" + name, TargetPath = "documents/copy-" + name });
                    if (client is AmazonStorageClient)
                        Console.WriteLine("listed: " + string.Join(", ", client.GetList(new GetListRequest { Path = "documents/" }).Paths));
                    var copy = client.Download(new DownloadRequest { Path = "documents/copy-" + name }).Bytes;
                    Console.WriteLine("downloaded documents/copy-" + name + " (" + copy.Length + " bytes)");
                    // The thumbnail is taken from the original upload at 100 by 100.
                    var thumbnail = client.DownloadImageThumbnail(new DownloadImageThumbnailRequest { Path = "documents/" + name, Width = 100, Height = 100 }).Bytes;
                    File.WriteAllBytes("thumbnail-" + name + ".jpg", thumbnail);
                    Console.WriteLine("thumbnail written to " + Path.GetFullPath("thumbnail-" + name + ".jpg") + " (" + thumbnail.Length + " bytes)");
                    client.Remove(new RemoveRequest { Path = "documents/" + name });
                    client.Remove(new RemoveRequest { Path = "documents/copy-" + name });
                    // Prints whether the original still exists after both removes.
                    Console.WriteLine("removed; still there: " + client.Exists(new ExistsRequest { Path = "documents/" + name }).Exists);
                    return 0;
                }
                finally
                {
                    // The server is killed only when this run started it, including when a step
                    // throws.
                    if (server != null && !server.HasExited) server.Kill();
                }
            });
        }
    }
}
