// Stand-in for Microsoft.AspNet.Identity.Owin, Microsoft.Owin and Microsoft.Owin.Security (not served here):
// the OWIN context lookup, the factory options and the data-protector token provider the user manager is given.
using System;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        T Get<T>(string key);
    }
}

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector { }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    using Microsoft.Owin;
    using Microsoft.Owin.Security.DataProtection;

    public static class OwinContextExtensions
    {
        /// <summary>The object registered for T in the OWIN environment.</summary>
        public static T Get<T>(this IOwinContext context) => context.Get<T>("AspNet.Identity.Owin:" + typeof(T).AssemblyQualifiedName);
    }

    public class IdentityFactoryOptions<T> where T : IDisposable
    {
        public IDataProtectionProvider DataProtectionProvider { get; set; }
    }

    public class DataProtectorTokenProvider<TUser> : IUserTokenProvider<TUser, string> where TUser : class, IUser<string>
    {
        public DataProtectorTokenProvider(IDataProtector protector)
        {
            Protector = protector ?? throw new ArgumentNullException(nameof(protector));
        }

        public IDataProtector Protector { get; private set; }
    }
}
