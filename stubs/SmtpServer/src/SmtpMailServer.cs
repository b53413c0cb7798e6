// Stands for the practice's outgoing mail server (the SMTP server named in the practice's settings): a small SMTP
// server on 127.0.0.1 at the port given. It takes EHLO/HELO, AUTH PLAIN or LOGIN (any user is let in), MAIL FROM,
// RCPT TO, DATA, RSET, NOOP and QUIT, without TLS, and keeps each mail it is given as an .eml file (the message as it
// was sent, with a first header line X-Smtp-Envelope naming the envelope sender and recipients) in its folder: the setting "SmtpServerFolder" (app setting or environment variable), else <temp>/jaltalio-stubs/smtpserver.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    public class SmtpMailServer : IDisposable
    {
        readonly TcpListener listener;
        readonly Thread thread;

        /// <summary>The port it listens at on 127.0.0.1.</summary>
        public int Port { get; }

        /// <summary>The folder that keeps the mails, one .eml file each.</summary>
        public string Folder { get; }

        public SmtpMailServer(int port)
        {
            Folder = ConfigurationManager.AppSettings["SmtpServerFolder"] ?? Environment.GetEnvironmentVariable("SmtpServerFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "smtpserver");
            Directory.CreateDirectory(Folder);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(Listen) { IsBackground = true, Name = "SMTP stand-in" };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                // Latin-1 reads and writes each byte as it is, so 8-bit message text is kept unchanged.
                var bytes = Encoding.GetEncoding(28591);
                var reader = new StreamReader(stream, bytes);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 127.0.0.1 SMTP ready");
                string from = null;
                var to = new List<string>();
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Only the first four characters pick the command, so a longer word that
                        // starts with a known verb runs as that verb, and the rest of the line is
                        // never checked; an SMTP server matches the whole verb.
                        var command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        switch (command)
                        {
                            case "EHLO":
                                writer.WriteLine("250-127.0.0.1");
                                writer.WriteLine("250-AUTH PLAIN LOGIN");
                                writer.WriteLine("250-8BITMIME");
                                writer.WriteLine("250 OK");
                                break;
                            case "HELO":
                                writer.WriteLine("250 127.0.0.1");
                                break;
                            case "AUTH":
                                var parts = line.Split(' ');
                                if (parts.Length > 1 && parts[1].ToUpperInvariant() == "LOGIN")
                                {
                                    if (parts.Length < 3)
                                    {
                                        writer.WriteLine("334 VXNlcm5hbWU6");
                                        reader.ReadLine();
                                    }
                                    writer.WriteLine("334 UGFzc3dvcmQ6");
                                    reader.ReadLine();
                                }
                                else if (parts.Length < 3)
                                {
                                    writer.WriteLine("334 ");
                                    reader.ReadLine();
                                }
                                writer.WriteLine("235 Authentication successful");
                                break;
                            case "MAIL":
                                from = Address(line);
                                to.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                if (from == null)
                                {
                                    writer.WriteLine("503 MAIL first");
                                    break;
                                }
                                to.Add(Address(line));
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                if (to.Count == 0)
                                {
                                    writer.WriteLine("503 RCPT first");
                                    break;
                                }
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                var mail = new StringBuilder();
                                mail.Append("X-Smtp-Envelope: from <" + from + "> to <" + string.Join(">, <", to) + ">\r\n");
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    mail.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                                var file = Path.Combine(Folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml");
                                File.WriteAllText(file, mail.ToString(), bytes);
                                writer.WriteLine("250 OK queued as " + Path.GetFileNameWithoutExtension(file));
                                from = null;
                                to.Clear();
                                break;
                            case "RSET":
                                from = null;
                                to.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "NOOP":
                                writer.WriteLine("250 OK");
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                return;
                            default:
                                writer.WriteLine("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        // The address of "MAIL FROM:<a@b> SIZE=..." or "RCPT TO:<a@b>".
        static string Address(string line)
        {
            var start = line.IndexOf('<');
            var end = line.IndexOf('>', start + 1);
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
