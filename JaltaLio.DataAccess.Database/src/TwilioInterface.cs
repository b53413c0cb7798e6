/*
 * Wraps the Twilio REST client for sending SMS, listing messages page by page, downloading JPEG
 * media and deleting media. The account sid and auth token are read once at construction. The REST
 * client and a credentialed WebClient are then created lazily on first use and reused by every
 * call. GetMessages stores the result page so that GetMoreMessages can continue from it.
 */
using System;
using System.Net;
using System.IO;
using Twilio;
using System.Configuration;
using NLog;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    [DataAccessObject("TwilioInterface")]
    public class TwilioInterface : IDisposable
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private string accountSid;
        private string authToken;
        private TwilioRestClient twilioRestClient;
        private WebClient twilioWebClient;
        private MessageResult lastMessageResult;
        
        /// <summary>
        /// Both app settings must exist. A missing key returns null from AppSettings, and calling
        /// ToString on it throws.
        /// </summary>
        public TwilioInterface()
        {
            this.accountSid = ConfigurationManager.AppSettings[ "TwillioAccountSid" ].ToString();
            this.authToken = ConfigurationManager.AppSettings[ "TwillioAuthToken" ].ToString();
        }

        /// <summary>
        /// Created on the first call and reused afterwards, so every API call in this instance
        /// shares one client.
        /// </summary>
        private TwilioRestClient  getTwilioRestClient()
        {
            if (this.twilioRestClient == null) {
                this.twilioRestClient = new TwilioRestClient(accountSid, authToken);
            }
            return this.twilioRestClient;
        }

        /// <summary>
        /// The WebClient sends the account sid and token as credentials on media downloads, because
        /// those go through raw URLs rather than the REST wrapper.
        /// </summary>
        private WebClient getTwilioWebClient()
        {
            if (this.twilioWebClient == null) {
                this.twilioWebClient = new WebClient();
                this.twilioWebClient.Credentials = new NetworkCredential(accountSid, authToken);
            }
            return this.twilioWebClient;
        }

        /// <summary>
        /// Returns the new message's sid. When Twilio reports an error on the send, it is turned
        /// into an exception carrying the Twilio code and message.
        /// </summary>
        public string Send(string from, string to, string body)
        {
            var message = getTwilioRestClient().SendMessage(from, to, body);
            if (message.RestException != null) {
                throw new Exception(string.Format("CODE [{0}]. {1}", message.RestException.Code, message.RestException.Message));
            }
            return message.Sid;
        }

        /// <summary>
        /// Asks for messages sent on or after dtLastDate, 50 per page. The page is kept in
        /// lastMessageResult as the starting point for GetMoreMessages.
        /// </summary>
        public MessageResult GetMessages(DateTime dtLastDate)
        {
            MessageListRequest mlRequest = new MessageListRequest();
            mlRequest.DateSentComparison = ComparisonType.GreaterThanOrEqualTo;
            mlRequest.DateSent = dtLastDate;
            mlRequest.Count = 50;
            var result = getTwilioRestClient().ListMessages(mlRequest);
            this.lastMessageResult = result;
            return result;
        }

        /// <summary>
        /// Must be called after GetMessages, since lastMessageResult is null until then. Returns
        /// null once the stored page has no NextPageUri; otherwise the stored page moves forward to
        /// the new one.
        /// </summary>
        public MessageResult GetMoreMessages()
        {
            if (this.lastMessageResult.NextPageUri != null) {
                var pageResult = getTwilioRestClient().GetNextPage<MessageResult>(lastMessageResult);
                this.lastMessageResult = pageResult;
                return pageResult;
            }
            return null;
        }

        public Dictionary<string, byte[]> GetImages(Message twilioMessage)
        {
            // The sid is lowercased before the "mm" prefix check. A message with any other prefix
            // returns null without calling the API.
            if (!twilioMessage.Sid.ToLower().StartsWith("mm")) {
                //no images
                return null;
            }
            var result = getTwilioRestClient().ListMessageMedia(twilioMessage.Sid, new MediaListRequest());

            if (result.Medias == null) {
                //no images
                return null;
            }

            var url = getTwilioRestClient().BaseUrl;
            // Drops the final character of BaseUrl before the media URI path is appended to it.
            var baseUrl = url.Substring(0, url.Length - 1);
            Dictionary<string, byte[]> ret = new Dictionary<string, byte[]>();
            foreach (var media in result.Medias) {
                // Only media with content type "image/jpeg" are downloaded; every other type is
                // skipped.
                if (media.ContentType != "image/jpeg") {
                    continue;
                }

                try {
                    // Every ".json" is removed from the media URI before it is requested through
                    // the credentialed WebClient.
                    var uriStr = baseUrl + media.Uri.OriginalString.Replace(".json", "");
                    var uri = new Uri(uriStr);
                    using (Stream stream = getTwilioWebClient().OpenRead(uri)) {
                        using (MemoryStream ms = new MemoryStream()) {
                            int count;
                            byte[] buffer = new byte[0x4000];
                            // Copies the response in 16384-byte chunks into memory until Read
                            // returns 0.
                            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) {
                                ms.Write(buffer, 0, count);
                            }

                            var b = ms.ToArray();

                            // The result is keyed by media sid, and Add throws if the same sid
                            // appears twice.
                            ret.Add(media.Sid, b);
                        }
                    }
                } catch (WebException we) {
                    // A WebException whose message contains "(403)" is logged as a warning, and
                    // the loop moves on to the next media item. Any other WebException is
                    // rethrown, which ends the method without returning the images already
                    // collected.
                    if (we.Message != null && we.Message.IndexOf("(403)") != -1) {
                        //this error happens when trying to get a previously deleted image
                        //so we log it as warn instead of error
                        logger.Warn<WebException>("Error while getting twilio images, tried to get a deleted image", we);
                    } else {
                        throw;
                    }
                }
            }
            return ret;
        }

        public void DeleteImage(string messageId, string mediaId)
        {
            getTwilioRestClient().DeleteMedia(messageId, mediaId);
        }

        /// <summary>
        /// Disposes the WebClient only if it was created. Any error during disposal is logged as a
        /// warning instead of being thrown.
        /// </summary>
        public void Dispose()
        {
            try {
                if (twilioWebClient != null) {
                    twilioWebClient.Dispose();
                }
            } catch (Exception e) {
                logger.Warn(e, "Error while disposing twilio client");
            }
        }
    }
}
