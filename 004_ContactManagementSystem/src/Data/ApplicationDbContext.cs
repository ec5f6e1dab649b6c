using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data
{
    /// <summary>
    /// Database context for contacts and their notes using PostgreSQL
    /// </summary>
    public class ApplicationDbContext : DbContext
    {
        /// <summary>
        /// The repositories store DateTime.Now, a local time, which Npgsql accepts only with its
        /// legacy timestamp behaviour.
        /// </summary>
        static ApplicationDbContext()
        {
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public ApplicationDbContext()
        {
        }

        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        public DbSet<Contact> Contacts { get; set; } = null!;

        public DbSet<ContactNote> ContactNotes { get; set; } = null!;

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Settings from the caller take priority. The built-in connection is used only when
            // none are given.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseNpgsql(
                    "Host=127.0.0.1;Port=5432;Username=postgres;Password=YOUR_DB_PASSWORD;Database=ContactManagementSystemNotes",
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
}
