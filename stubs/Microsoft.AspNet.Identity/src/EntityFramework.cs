// Stand-in for Microsoft.AspNet.Identity.EntityFramework and its MySQL provider (MySql.Data.EntityFramework),
// which NuGet does not serve here: the user entity, the identity context and the user store. Users live
// in the context's table AspNetUsers, read and written over MySql.Data.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Unlike the library's IdentityUser, this stub has no Roles, Claims or Logins collections.
    /// </summary>
    public class IdentityUser : IUser
    {
        public IdentityUser() { Id = Guid.NewGuid().ToString(); }

        public virtual string Id { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Email { get; set; }
        public virtual bool EmailConfirmed { get; set; }
        public virtual string PasswordHash { get; set; }
        public virtual string SecurityStamp { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual bool PhoneNumberConfirmed { get; set; }
        public virtual bool TwoFactorEnabled { get; set; }
        public virtual DateTime? LockoutEndDateUtc { get; set; }
        public virtual bool LockoutEnabled { get; set; }
        public virtual int AccessFailedCount { get; set; }
    }

    /// <summary>
    /// The identity context over one MySQL database; its users table is made when missing.
    /// </summary>
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        internal const string UsersTable = @"CREATE TABLE IF NOT EXISTS AspNetUsers (
  Id varchar(128) NOT NULL PRIMARY KEY, Email varchar(256) NULL, EmailConfirmed tinyint(1) NOT NULL,
  PasswordHash longtext NULL, SecurityStamp longtext NULL, PhoneNumber longtext NULL, PhoneNumberConfirmed tinyint(1) NOT NULL,
  TwoFactorEnabled tinyint(1) NOT NULL, LockoutEndDateUtc datetime NULL, LockoutEnabled tinyint(1) NOT NULL,
  AccessFailedCount int NOT NULL, UserName varchar(256) NOT NULL, UNIQUE KEY UserNameIndex (UserName))";

        /// <summary>
        /// throwIfV1Schema is ignored here, and the context exposes no Users or Roles sets, unlike
        /// the library's.
        /// </summary>
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema)
            : base(new MySqlConnection(nameOrConnectionString), true)
        {
        }
    }

    /// <summary>
    /// Implements only IUserStore, not the password, email, lockout or other store interfaces that
    /// the library's UserStore also implements.
    /// </summary>
    public class UserStore<TUser> : IUserStore<TUser> where TUser : IdentityUser, new()
    {
        private readonly string connectionString;

        /// <summary>
        /// Unlike the library's store, which reads and saves through the given context, this stub
        /// keeps only its connection string, opens its own MySqlConnection for each call and
        /// creates AspNetUsers itself when missing.
        /// </summary>
        public UserStore(DbContext context)
        {
            connectionString = context.Database.Connection.ConnectionString;
            Execute(IdentityDbContext<TUser>.UsersTable, null);
        }

        private static readonly string[] Columns = { "Id", "Email", "EmailConfirmed", "PasswordHash", "SecurityStamp", "PhoneNumber", "PhoneNumberConfirmed", "TwoFactorEnabled", "LockoutEndDateUtc", "LockoutEnabled", "AccessFailedCount", "UserName" };

        private void Execute(string sql, TUser user)
        {
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                if (user != null)
                    foreach (var column in Columns)
                        command.Parameters.AddWithValue("@" + column, typeof(IdentityUser).GetProperty(column).GetValue(user) ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        private List<TUser> Query(string where, string value)
        {
            var users = new List<TUser>();
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand("SELECT " + string.Join(", ", Columns) + " FROM AspNetUsers" + where, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@value", value);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var user = new TUser();
                        foreach (var column in Columns)
                        {
                            var property = typeof(IdentityUser).GetProperty(column);
                            var data = reader[column];
                            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                            property.SetValue(user, data is DBNull ? null : Convert.ChangeType(data, type));
                        }
                        users.Add(user);
                    }
            }
            return users;
        }

        public IQueryable<TUser> Users => Query("", null).AsQueryable();

        public Task CreateAsync(TUser user)
        {
            Execute("INSERT INTO AspNetUsers (" + string.Join(", ", Columns) + ") VALUES (" + string.Join(", ", Columns.Select(c => "@" + c)) + ")", user);
            return Task.FromResult(0);
        }

        public Task UpdateAsync(TUser user)
        {
            Execute("UPDATE AspNetUsers SET " + string.Join(", ", Columns.Skip(1).Select(c => c + " = @" + c)) + " WHERE Id = @Id", user);
            return Task.FromResult(0);
        }

        public Task<TUser> FindByIdAsync(string userId) => Task.FromResult(Query(" WHERE Id = @value", userId).FirstOrDefault());

        public Task<TUser> FindByNameAsync(string userName) => Task.FromResult(Query(" WHERE UserName = @value", userName).FirstOrDefault());

        public void Dispose() { }
    }
}
