/*
 * Wraps the Telnyx SDK to provision and use SMS numbers. A caller searches for an available US
 * number, creates a messaging profile for a member, orders the number bound to that profile, and
 * then sends messages from it. Configuration is read once in the static constructor, which also
 * sets the SDK's global API key before any instance method calls a service. Each method builds a
 * fresh service object and returns SDK ids as plain values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using Telnyx;

namespace JaltaLio.DataAccess.Database
{
    public class TelnyxInterface
    {
        /// <summary>
        /// Filled once from app settings by the static constructor and shared by every instance.
        /// </summary>
        private static string apiKey;
        private static string webhookUrl;
        private static string webhookFailoverUrl;
        private static string messagingProfilePrefix;

        /// <summary>
        /// Runs before the type is first used. If any of the four settings is missing, ToString on
        /// the null value throws. The runtime wraps that in a TypeInitializationException, and the
        /// type stays unusable for the rest of the application domain.
        /// </summary>
        static TelnyxInterface()
        {
            apiKey = ConfigurationManager.AppSettings["TelnyxApiKey"].ToString();
            webhookUrl = ConfigurationManager.AppSettings["TelnyxWebhookUrl"].ToString();
            webhookFailoverUrl = ConfigurationManager.AppSettings["TelnyxWebhookFailoverUrl"].ToString();
            messagingProfilePrefix = ConfigurationManager.AppSettings["TelnyxMessagingProfilePrefix"].ToString();

            TelnyxConfiguration.SetApiKey(apiKey);
        }

        /// <summary>
        /// Asks for a single toll-free US number with SMS and returns its number string. Throws
        /// when the search finds none.
        /// </summary>
        public string SearchMarketingPhoneNumber()
        {
            var searchOptions = new NumberSearchOptions();
            searchOptions.CountryCode = "US";
            searchOptions.NumberType = "toll-free";
            searchOptions.Features = new List<string>() { "sms" };
            searchOptions.Limit = 1;

            var searchService = new NumberSearchService();
            var availablePhoneNumbers = searchService.List(searchOptions);

            var phoneNumber = availablePhoneNumbers.FirstOrDefault();
            if (phoneNumber == null)
                throw new Exception("No avialable phone numbers were found");

            return phoneNumber.PhoneNumber;
        }

        /// <summary>
        /// Narrows the search by national destination code (area code) and leading digits. With
        /// throwNotFoundException false, a search with no match returns null instead of throwing.
        /// </summary>
        public string SearchCorrespondencePhoneNumber(string nationalDestinationCode, string startsWith, bool throwNotFoundException)
        {
            var searchOptions = new NumberSearchOptions();
            searchOptions.CountryCode = "US";
            searchOptions.NationalDestinationCode = nationalDestinationCode;
            searchOptions.StartsWith = startsWith;
            searchOptions.Features = new List<string>() { "sms" };
            searchOptions.Limit = 1;

            var searchService = new NumberSearchService();
            var availablePhoneNumbers = searchService.List(searchOptions);

            var phoneNumber = availablePhoneNumbers.FirstOrDefault();
            if(throwNotFoundException && phoneNumber == null)
                throw new Exception("No avialable phone numbers were found");

            return phoneNumber?.PhoneNumber;
        }

        /// <summary>
        /// The profile name is the configured prefix, the lower-cased user name and "_m"; for
        /// prefix "jl_" and user "Clinic7" that gives "jl_clinic7_m". Both webhook URLs come from
        /// configuration. Returns null if the SDK returns no profile.
        /// </summary>
        public Guid? CreateMarketingMessagingProfile(string membershipUserName)
        {
            var createMessagingProfileConfiguration = new NewMessagingProfile();
            createMessagingProfileConfiguration.Name = messagingProfilePrefix + membershipUserName.ToLower() + "_m";
            createMessagingProfileConfiguration.WebhookUrl = webhookUrl;
            createMessagingProfileConfiguration.WebhookFailoverUrl = webhookFailoverUrl;
            createMessagingProfileConfiguration.UrlShortenerSettings =
                new Telnyx.net.Entities.Messaging.Messaging_Profiles.UrlShortenerSettings() { Domain = "shortlinks.example", ReplaceBlackListOnly = false, SendWebhooks = false };

            var messagingProfile = new MessagingProfileService();
            var createdProfile = messagingProfile.Create(createMessagingProfileConfiguration);
            return createdProfile?.Id;
        }

        /// <summary>
        /// Same as the marketing profile except for the "_c" suffix, which keeps a member's two
        /// profiles apart by name.
        /// </summary>
        public Guid? CreateCorrespondenceMessagingProfile(string membershipUserName)
        {
            var createMessagingProfileConfiguration = new NewMessagingProfile();
            createMessagingProfileConfiguration.Name = messagingProfilePrefix + membershipUserName.ToLower() + "_c";
            createMessagingProfileConfiguration.WebhookUrl = webhookUrl;
            createMessagingProfileConfiguration.WebhookFailoverUrl = webhookFailoverUrl;
            createMessagingProfileConfiguration.UrlShortenerSettings =
                new Telnyx.net.Entities.Messaging.Messaging_Profiles.UrlShortenerSettings() { Domain = "shortlinks.example", ReplaceBlackListOnly = false, SendWebhooks = false };

            var messagingProfile = new MessagingProfileService();
            var createdProfile = messagingProfile.Create(createMessagingProfileConfiguration);
            return createdProfile?.Id;
        }

        /// <summary>
        /// Orders one number and attaches it to the given messaging profile. Returns the order id,
        /// which GetOrderPhoneNumber takes as a string to fetch the order later.
        /// </summary>
        public Guid? OrderPhoneNumber(string phoneNumber, Guid? profileId)
        {
            var orderOptions = new NumberOrderCreateOptions();
            var phoneObject = new PhoneNumber { Phone_Number = phoneNumber };
            orderOptions.PhoneNumbers = new List<PhoneNumber>() { phoneObject };
            orderOptions.MessagingProfileId = profileId;

            var numberOrderService = new NumberOrderService();
            var numberOrder = numberOrderService.Create(orderOptions);
            return numberOrder.Id;
        }

        public NumberOrder GetOrderPhoneNumber(string id)
        {
            var numberOrderService = new NumberOrderService();
            return numberOrderService.Get(id);
        }

        /// <summary>
        /// Sends one text message and returns the SDK's message id as a string.
        /// </summary>
        public string Send(string from, string to, string body)
        {
            var messageConfig = new NewMessagingSenderId();
            messageConfig.From = from;
            messageConfig.To = to;
            messageConfig.Text = body;

            var messagingService = new MessagingSenderIdService();
            var messageId = messagingService.Create(messageConfig);

            return messageId.Id.ToString();
        }

        /// <summary>
        /// Downloads the whole resource into memory; the using block disposes the WebClient
        /// afterwards.
        /// </summary>
        public byte[] DownloadImage(string url)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadData(url);
            }
        }
    }
}
