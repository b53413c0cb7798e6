/*
 * Shapes the Entity Framework migrations history table, capping MigrationId at 100 and ContextKey
 * at 200 characters and making both required.
 */
namespace JaltaLio.Identity.MySql
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Migrations.History;
    
    public class MySqlHistoryContext : HistoryContext
    {
        public MySqlHistoryContext(DbConnection existingConnection, string defaultSchema)
            : base(existingConnection, defaultSchema)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base model is built first so these two settings replace its defaults for the
            // same columns.
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<HistoryRow>().Property(h => h.MigrationId).HasMaxLength(100).IsRequired();
            modelBuilder.Entity<HistoryRow>().Property(h => h.ContextKey).HasMaxLength(200).IsRequired();
        }

    }
}
