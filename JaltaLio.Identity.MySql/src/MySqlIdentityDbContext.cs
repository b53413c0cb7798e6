/*
 * Identity data context for MySqlIdentityUser. It reads its connection string once per process and
 * registers MySqlInitializer before the first instance exists.
 */
namespace JaltaLio.Identity.MySql
{
    using Microsoft.AspNet.Identity.EntityFramework;
    using System.Configuration;
    using System.Data.Entity;


    public class MySqlIdentityDbContext : IdentityDbContext<MySqlIdentityUser>
    {
        private const string ConnectionStringName = "JaltaLio.Identity.MySqlIdentityDbContext.ConnectionString";
#pragma warning disable RS0030
        /// <summary>
        /// An app setting with this key wins over a connection string entry; if neither exists,
        /// ConnectionStrings returns null and the type initializer throws.
        /// </summary>
        public static string ConnectionString = ConfigurationManager.AppSettings[ConnectionStringName] ?? ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString;
#pragma warning restore RS0030
        static MySqlIdentityDbContext()
        {
            Database.SetInitializer(new MySqlInitializer());
        }

        public MySqlIdentityDbContext()
            : base(ConnectionString, throwIfV1Schema: false)
        {
        }

        public static MySqlIdentityDbContext Create()
        {
            return new MySqlIdentityDbContext();
        }
    }
}
