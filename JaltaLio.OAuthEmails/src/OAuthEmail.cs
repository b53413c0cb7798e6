/*
 * Base type for the OAuth mail senders, plus a factory that picks one from the user's stored email
 * server record. Create returns null when the user has no record or uses SMTP. It returns a Google
 * or Microsoft sender for those types and throws for any other stored type value.
 */
using JaltaLio.DataAccess;
using System;

namespace JaltaLio.OAuthEmails
{
    public abstract class OAuthEmail
    {
        public abstract bool Authenticate();

        public abstract bool IsAuthenticating();

        public abstract void Forget();

        public abstract string GetEmail();

        public abstract string SendEmail(string rawMessage);

        public static OAuthEmail? Create(IDataAccessClient dataAccessClient)
        {
            // Uses user id 0, the same default the senders' one-argument constructors use.
            return Create(dataAccessClient, 0);
        }

        public static OAuthEmail? Create(IDataAccessClient dataAccessClient, int userId)
        {
            var userSetting = dataAccessClient.EmailServers.GetByUserId(userId);
            if (userSetting == null)
            {
                return null;
            }

            // The stored number is cast straight to the enum, and any integer casts without error,
            // so unknown values reach the final throw.
            EmailServerType type = (EmailServerType)Convert.ToInt32(userSetting["EmailServerType"]);


            if (type == EmailServerType.SMTP)
            {
                return null;
            }

            if (type == EmailServerType.Gmail)
            {
                return new GoogleOAuthEmail(dataAccessClient ,userId);
            }

            if(type == EmailServerType.Microsoft)
            {
                return new MicrosotfOAuthEmail(dataAccessClient, userId);
            }

            throw new Exception($"Not supported OAuthEmail of type {type}");

        }

    }
}
