// Stands for the Telnyx .NET library's services (not served). The account lives in a local folder,
// the setting "TelnyxFolder" (app setting or environment variable), else <temp>/jaltalio-stubs/telnyx:
// messaging_profiles/<id>.json, number_orders/<id>.json and messages/<id>.json. Sent texts are written
// there; a text the account receives is a message file with Direction "inbound" dropped there (a test
// or a person does that), and the last STOP or START keyword a recipient texted decides whether
// texts to it are blocked. Searched numbers are the US numbers of the asked area that no order holds.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Telnyx
{
    public static class TelnyxConfiguration
    {
        public static string ApiKey { get; private set; }

        /// <summary>
        /// The key is only kept and no call here reads it, so any key, or none, works, while the
        /// service refuses calls that do not carry a valid key.
        /// </summary>
        public static void SetApiKey(string apiKey)
        {
            ApiKey = apiKey;
        }
    }

    internal static class Store
    {
        public static string Folder(string kind)
        {
            string folder = ConfigurationManager.AppSettings["TelnyxFolder"] ?? Environment.GetEnvironmentVariable("TelnyxFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "telnyx");
            folder = Path.Combine(folder, kind);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void Save(string kind, Guid? id, object record)
        {
            File.WriteAllText(Path.Combine(Folder(kind), id + ".json"), JsonConvert.SerializeObject(record));
        }

        public static List<T> All<T>(string kind)
        {
            return Directory.GetFiles(Folder(kind), "*.json").Select(f => JsonConvert.DeserializeObject<T>(File.ReadAllText(f))).ToList();
        }

        public static string Digits(string number)
        {
            string digits = Regex.Replace(number ?? "", @"\D", "");
            return digits.Length == 11 && digits[0] == '1' ? digits.Substring(1) : digits;
        }

        public static bool IsOrdered(string number)
        {
            return All<NumberOrder>("number_orders").Any(o => o.Status == NumberOrderStatus.Success
                && o.PhoneNumbers.Any(p => Digits(p.Phone_Number) == Digits(number)));
        }
    }

    public class NumberSearchService
    {
        private static readonly string[] TollFreeCodes = { "800", "833", "844", "855", "866", "877", "888" };

        public List<AvailablePhoneNumber> List(NumberSearchOptions options)
        {
            var found = new List<AvailablePhoneNumber>();
            if (options.CountryCode != "US") return found;
            string[] codes = options.NumberType == "toll-free" ? TollFreeCodes
                : options.NationalDestinationCode != null ? new[] { options.NationalDestinationCode } : new[] { "201" };
            string prefix = options.StartsWith ?? "";
            foreach (string code in codes)
            {
                if (!Regex.IsMatch(code + prefix, @"^[2-9]\d{2}\d{0,7}$")) continue;
                int free = 7 - prefix.Length;
                for (int n = 0; n < Math.Pow(10, free) && found.Count < (options.Limit ?? 10); n++)
                {
                    string number = "+1" + code + prefix + (free > 0 ? n.ToString().PadLeft(free, '0') : "");
                    if (!Store.IsOrdered(number)) found.Add(new AvailablePhoneNumber { PhoneNumber = number });
                }
            }
            return found;
        }
    }

    public class MessagingProfileService
    {
        public MessagingProfile Create(NewMessagingProfile options)
        {
            var profile = new MessagingProfile
            {
                Id = Guid.NewGuid(),
                Name = options.Name,
                WebhookUrl = options.WebhookUrl,
                WebhookFailoverUrl = options.WebhookFailoverUrl,
                UrlShortenerSettings = options.UrlShortenerSettings
            };
            Store.Save("messaging_profiles", profile.Id, profile);
            return profile;
        }
    }

    public class NumberOrderService
    {
        // A number that another order already holds makes the whole order fail.
        public NumberOrder Create(NumberOrderCreateOptions options)
        {
            // The status is settled at once as Success or Failure and is never Pending, whereas
            // the service can leave an order pending and complete it later.
            var order = new NumberOrder
            {
                Id = Guid.NewGuid(),
                PhoneNumbers = options.PhoneNumbers,
                MessagingProfileId = options.MessagingProfileId,
                Status = options.PhoneNumbers.Any(p => Store.IsOrdered(p.Phone_Number)) ? NumberOrderStatus.Failure : NumberOrderStatus.Success
            };
            Store.Save("number_orders", order.Id, order);
            return order;
        }

        public NumberOrder Get(string id)
        {
            string file = Path.Combine(Store.Folder("number_orders"), id + ".json");
            if (!Guid.TryParse(id, out _) || !File.Exists(file))
            {
                throw new TelnyxException("10005", "Resource not found", "The requested resource or URL could not be found.");
            }
            return JsonConvert.DeserializeObject<NumberOrder>(File.ReadAllText(file));
        }
    }

    public class MessagingSenderIdService
    {
        private static readonly string[] StopWords = { "stop", "stopall", "unsubscribe", "cancel", "end", "quit" };
        private static readonly string[] StartWords = { "start", "unstop" };

        public MessagingSenderId Create(NewMessagingSenderId options)
        {
            // Only the 'to' number is checked; the 'from' number need not be held by any order,
            // whereas the service refuses to send from a number the account does not have.
            if (!Regex.IsMatch(Regex.Replace(options.To ?? "", @"[\s\-\(\)\.]", ""), @"^(\+?1?\d{10}|\+[1-9]\d{7,14})$"))
            {
                throw new TelnyxException("10002", "Invalid phone number", $"The 'to' number {options.To} is not a valid phone number.");
            }
            var last = Store.All<MessagingSenderId>("messages")
                .Where(m => m.Direction == "inbound" && Store.Digits(m.From) == Store.Digits(options.To) && Store.Digits(m.To) == Store.Digits(options.From))
                .Where(m => StopWords.Contains(Keyword(m.Text)) || StartWords.Contains(Keyword(m.Text)))
                .OrderBy(m => m.CreatedAt).LastOrDefault();
            if (last != null && StopWords.Contains(Keyword(last.Text)))
            {
                throw new TelnyxException("40300", "Blocked due to STOP message", "The recipient has opted out of messages from this number.");
            }

            var message = new MessagingSenderId
            {
                Id = Guid.NewGuid(),
                From = options.From,
                To = options.To,
                Text = options.Text,
                Direction = "outbound",
                CreatedAt = DateTime.UtcNow
            };
            Store.Save("messages", message.Id, message);
            return message;
        }

        private static string Keyword(string text) => (text ?? "").Trim().ToLowerInvariant();
    }
}
