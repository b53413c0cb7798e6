// Not a service: how a client of these stand-ins under Mono takes an answer of 300 (multiple choices), which the coding
// service sends for a term it has several readings of. JaltaLio.DataAccess.Database reads it from the WebException of a
// request that follows redirects, as .NET raises it for a 3xx that it cannot follow (no Location); Mono instead raises
// "Ambiguous redirect." without the answer. Registered for a service's address (WebRequest.RegisterPrefix), the
// requests made there are Mono's own, with their fields taken over by one that does not follow redirects and raises a
// 3xx answer as a protocol error holding it.
using System;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;

namespace PartnerServices
{
    public class RedirectAsError : HttpWebRequest
    {
        [Obsolete]
        RedirectAsError() : base(null, default(StreamingContext))
        {
        }

        /// <summary>Has the requests to the address given (scheme, host and port) raise their 3xx answers.</summary>
        public static void Register(Uri address) => WebRequest.RegisterPrefix(address.GetLeftPart(UriPartial.Authority) + "/", new Creator());

        public override WebResponse GetResponse()
        {
            var response = (HttpWebResponse)base.GetResponse();
            if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400)
                throw new WebException("The remote server returned an error: (" + (int)response.StatusCode + ") " + response.StatusDescription + ".", null, WebExceptionStatus.ProtocolError, response);
            return response;
        }

        class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                var mono = (HttpWebRequest)Activator.CreateInstance(typeof(HttpWebRequest), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { uri }, null);
                mono.AllowAutoRedirect = false;
                var request = (RedirectAsError)FormatterServices.GetUninitializedObject(typeof(RedirectAsError));
                for (var type = typeof(HttpWebRequest); type != typeof(object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        // The request's parts that point back at it (its authorization states, values) point at the new one.
                        var value = field.GetValue(mono);
                        if (value != null && value.GetType().Assembly == typeof(HttpWebRequest).Assembly && !value.GetType().IsPrimitive)
                            foreach (var inner in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                                if (inner.FieldType == typeof(HttpWebRequest) && inner.GetValue(value) == mono) inner.SetValue(value, request);
                        field.SetValue(request, value);
                    }
                return request;
            }
        }
    }
}
