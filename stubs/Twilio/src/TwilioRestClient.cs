// Stands for the old Twilio REST API client (not served). The account lives in a local folder laid
// out like the REST paths: <folder>/2010-04-01/Accounts/<AccountSid>/Messages/<Sid>.json, and each
// picture at Messages/<Sid>/Media/<MediaSid>.json (its details) beside <MediaSid> (its bytes).
// The folder is the setting "TwilioFolder" (app setting or environment variable), else
// <temp>/jaltalio-stubs/twilio. Sent texts are written there; a text the account receives is a
// message file with Direction "inbound" dropped there (a test or a person does that). BaseUrl is
// the folder's file: URL, so the pictures are fetched from it as from the service.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Twilio
{
    public class TwilioRestClient
    {
        private const string ApiVersion = "2010-04-01";
        // The keywords the carrier treats as opting out of, and back into, texts from a number.
        private static readonly string[] StopWords = { "stop", "stopall", "unsubscribe", "cancel", "end", "quit" };
        private static readonly string[] StartWords = { "start", "yes", "unstop" };

        private readonly string accountSid;
        /// <summary>
        /// The token is kept but never checked, so any account SID and token work, while the
        /// service rejects a request whose credentials are wrong.
        /// </summary>
        private readonly string authToken;
        private readonly string folder;

        public TwilioRestClient(string accountSid, string authToken)
        {
            this.accountSid = accountSid;
            this.authToken = authToken;
            folder = ConfigurationManager.AppSettings["TwilioFolder"] ?? Environment.GetEnvironmentVariable("TwilioFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "twilio");
        }

        public string BaseUrl => new Uri(Path.GetFullPath(folder) + Path.DirectorySeparatorChar).AbsoluteUri;

        private string MessagesFolder => Path.Combine(folder, ApiVersion, "Accounts", accountSid, "Messages");

        public Message SendMessage(string from, string to, string body)
        {
            // A US number may come without its country code; otherwise 8 to 15 digits after a "+".
            string digits = Regex.Replace(to ?? "", @"[\s\-\(\)\.]", "");
            if (!Regex.IsMatch(digits, @"^(\+?1?\d{10}|\+[1-9]\d{7,14})$"))
            {
                return new Message { RestException = new RestException { Code = "21211", Status = 400, Message = $"The 'To' number {to} is not a valid phone number." } };
            }
            if (IsUnsubscribed(from, to))
            {
                return new Message { RestException = new RestException { Code = "21610", Status = 400, Message = "Attempt to send to unsubscribed recipient" } };
            }

            // Neither the body nor the 'from' number is checked here, so an empty or very long
            // body and a number the account does not own are all sent, while the service refuses a
            // text with no body or media, a body over 1600 characters and a sender number the
            // account does not have.
            DateTime now = DateTime.UtcNow;
            // The text is stored as "sent" at once, while the service first answers with a status
            // such as "queued" and delivers the text later.
            var message = new Message
            {
                Sid = "SM" + Guid.NewGuid().ToString("N"),
                AccountSid = accountSid,
                From = from,
                To = to,
                Body = body,
                Direction = "outbound-api",
                Status = "sent",
                DateCreated = now,
                DateSent = now
            };
            Directory.CreateDirectory(MessagesFolder);
            File.WriteAllText(Path.Combine(MessagesFolder, message.Sid + ".json"), JsonConvert.SerializeObject(message));
            return message;
        }

        // The last keyword the recipient texted to this number decides.
        private bool IsUnsubscribed(string from, string to)
        {
            var last = ReadMessages()
                .Where(m => m.Direction == "inbound" && SameNumber(m.From, to) && SameNumber(m.To, from))
                .Where(m => StopWords.Contains(Keyword(m.Body)) || StartWords.Contains(Keyword(m.Body)))
                .OrderBy(m => m.DateSent).LastOrDefault();
            return last != null && StopWords.Contains(Keyword(last.Body));
        }

        private static string Keyword(string body) => (body ?? "").Trim().ToLowerInvariant();

        private static bool SameNumber(string a, string b)
        {
            string da = Regex.Replace(a ?? "", @"\D", ""), db = Regex.Replace(b ?? "", @"\D", "");
            if (da.Length == 11 && da[0] == '1') da = da.Substring(1);
            if (db.Length == 11 && db[0] == '1') db = db.Substring(1);
            return da.Length > 0 && da == db;
        }

        private IEnumerable<Message> ReadMessages()
        {
            if (!Directory.Exists(MessagesFolder)) return Enumerable.Empty<Message>();
            return Directory.GetFiles(MessagesFolder, "*.json").Select(f => JsonConvert.DeserializeObject<Message>(File.ReadAllText(f))).ToList();
        }

        public MessageResult ListMessages(MessageListRequest options)
        {
            return ListMessages(options.From, options.To, options.DateSent, options.DateSentComparison, options.Count ?? 50, options.PageNumber ?? 0);
        }

        // Like the service, the date filter compares whole days, and the newest texts come first.
        private MessageResult ListMessages(string from, string to, DateTime? dateSent, ComparisonType comparison, int pageSize, int page)
        {
            var all = ReadMessages()
                .Where(m => from == null || m.From == from)
                .Where(m => to == null || m.To == to)
                .Where(m => dateSent == null
                    || (comparison == ComparisonType.Equal && m.DateSent.Date == dateSent.Value.Date)
                    || (comparison == ComparisonType.GreaterThanOrEqualTo && m.DateSent.Date >= dateSent.Value.Date)
                    || (comparison == ComparisonType.LessThanOrEqualTo && m.DateSent.Date <= dateSent.Value.Date))
                .OrderByDescending(m => m.DateSent).ToList();

            var result = new MessageResult { Messages = all.Skip(page * pageSize).Take(pageSize).ToList() };
            if ((page + 1) * pageSize < all.Count)
            {
                var query = new List<string> { "PageSize=" + pageSize, "Page=" + (page + 1) };
                if (from != null) query.Add("From=" + Uri.EscapeDataString(from));
                if (to != null) query.Add("To=" + Uri.EscapeDataString(to));
                if (dateSent != null)
                {
                    string op = comparison == ComparisonType.GreaterThanOrEqualTo ? ">=" : comparison == ComparisonType.LessThanOrEqualTo ? "<=" : "=";
                    query.Add("DateSent" + op + dateSent.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                result.NextPageUri = new Uri($"/{ApiVersion}/Accounts/{accountSid}/Messages.json?" + string.Join("&", query), UriKind.Relative);
            }
            return result;
        }

        public T GetNextPage<T>(TwilioListBase list) where T : TwilioListBase
        {
            string uri = list.NextPageUri.OriginalString;
            string from = null, to = null;
            DateTime? dateSent = null;
            var comparison = ComparisonType.Equal;
            int pageSize = 50, page = 0;
            foreach (string pair in uri.Substring(uri.IndexOf('?') + 1).Split('&'))
            {
                var m = Regex.Match(pair, @"^([A-Za-z]+)([<>]?)=(.*)$");
                string value = Uri.UnescapeDataString(m.Groups[3].Value);
                switch (m.Groups[1].Value)
                {
                    case "PageSize": pageSize = int.Parse(value); break;
                    case "Page": page = int.Parse(value); break;
                    case "From": from = value; break;
                    case "To": to = value; break;
                    case "DateSent":
                        dateSent = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        comparison = m.Groups[2].Value == ">" ? ComparisonType.GreaterThanOrEqualTo : m.Groups[2].Value == "<" ? ComparisonType.LessThanOrEqualTo : ComparisonType.Equal;
                        break;
                }
            }
            // Whatever T is asked for, the next page is a message listing, so asking for any other
            // list type fails at this cast, while the library fetches the next page of any list.
            return (T)(TwilioListBase)ListMessages(from, to, dateSent, comparison, pageSize, page);
        }

        public MediaResult ListMessageMedia(string messageSid, MediaListRequest options)
        {
            string mediaFolder = Path.Combine(MessagesFolder, messageSid, "Media");
            if (!Directory.Exists(mediaFolder)) return new MediaResult { Medias = new List<Media>() };
            var medias = new List<Media>();
            foreach (string file in Directory.GetFiles(mediaFolder, "*.json"))
            {
                var media = JsonConvert.DeserializeObject<Media>(File.ReadAllText(file));
                media.Sid = Path.GetFileNameWithoutExtension(file);
                media.ParentSid = messageSid;
                media.Uri = new Uri($"/{ApiVersion}/Accounts/{accountSid}/Messages/{messageSid}/Media/{media.Sid}.json", UriKind.Relative);
                medias.Add(media);
            }
            return new MediaResult { Medias = medias };
        }

        public void DeleteMedia(string messageSid, string mediaSid)
        {
            string mediaFile = Path.Combine(MessagesFolder, messageSid, "Media", mediaSid);
            File.Delete(mediaFile + ".json");
            File.Delete(mediaFile);
        }
    }
}
