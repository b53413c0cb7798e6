/*
 * Database initializer that creates the database only when it is missing, leaving an existing one
 * as it is.
 */
namespace JaltaLio.Identity.MySql
{
    using System.Data.Entity;

    public class MySqlInitializer : IDatabaseInitializer<MySqlIdentityDbContext>
    {
        public void InitializeDatabase(MySqlIdentityDbContext context)
        {
            if (!context.Database.Exists())
            {
                context.Database.Create();
            }
        }
    }
}
