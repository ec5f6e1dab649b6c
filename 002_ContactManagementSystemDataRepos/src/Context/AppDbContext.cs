using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data.Context
{
    /// <summary>
    /// Database context for the soft-delete repositories using PostgreSQL
    /// </summary>
    public class AppDbContext : DbContext
    {
        /// <summary>
        /// The repositories store DateTime.Now, a local time, which Npgsql accepts only with its
        /// legacy timestamp behaviour.
        /// </summary>
        static AppDbContext()
        {
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public DbSet<Contact> Contacts { get; set; } = null!;

        public DbSet<ContactNote> ContactNotes { get; set; } = null!;

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(
                "Host=127.0.0.1;Port=5432;Username=postgres;Password=YOUR_DB_PASSWORD;Database=ContactManagementSystemDataRepos",
                npgsqlOptions =>
                {
                    npgsqlOptions.EnableRetryOnFailure(
                        maxRetryCount: 3,
                        maxRetryDelay: TimeSpan.FromSeconds(5),
                        errorCodesToAdd: null);
                });
        }
    }
}
