namespace JaltaLio.Identity.MySql
{
    using JaltaLio.Identity.MySql;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Migrations.History;

    // Sets a MySql specific history context for migrations
    public class MySqlConfiguration: DbConfiguration
    {
        /// <summary>
        /// Registers this history context only for the "MySql.Data.MySqlClient" provider. Other
        /// providers keep the default history context.
        /// </summary>
        public MySqlConfiguration()
        {
            // Use a function to avoid using a connection for context creation:
#pragma warning disable RS0030
            SetHistoryContext("MySql.Data.MySqlClient", (conn, schema) => new MySqlHistoryContext(conn, schema));
#pragma warning restore RS0030
        }
    }
}
