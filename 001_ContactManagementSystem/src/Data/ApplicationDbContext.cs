using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data
{
    /// <summary>
    /// Database context for Contact Management System using PostgreSQL
    /// Handles database connections and configuration for contact management
    /// </summary>
    public class ApplicationDbContext : DbContext
    {
        /// <summary>
        /// DbSet for Contact entities - represents the Contacts table
        /// </summary>
        public DbSet<Contact> Contacts { get; set; } = null!;

        /// <summary>
        /// Configures the database connection string and options
        /// </summary>
        /// <param name="optionsBuilder">Database context options builder</param>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Settings from the caller take priority. The built-in connection is used only when
            // none are given.
            if (!optionsBuilder.IsConfigured)
            {
                // Every repository call creates a new context, so this setup runs on each call.
                optionsBuilder.UseNpgsql(
                    "Host=127.0.0.1;Port=5432;Username=postgres;Password=YOUR_DB_PASSWORD;Database=ContactManagementSystem",
                    npgsqlOptions =>
                    {
                        // Failed connections or commands are retried up to 3 times, waiting no
                        // more than 5 seconds between tries.
                        npgsqlOptions.EnableRetryOnFailure(
                            maxRetryCount: 3,
                            maxRetryDelay: TimeSpan.FromSeconds(5),
                            errorCodesToAdd: null);
                    });
            }
        }

        /// <summary>
        /// Configures the database model and relationships for contact management
        /// </summary>
        /// <param name="modelBuilder">Model configuration builder</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Configure Contact entity
            modelBuilder.Entity<Contact>(entity =>
            {
                // Also marked by [Key] on Id, so the two settings must agree.
                entity.HasKey(e => e.Id);
                entity.Property(e => e.FirstName).IsRequired().HasMaxLength(100);
                entity.Property(e => e.LastName).IsRequired().HasMaxLength(100);

                // Indexes for search optimization
                entity.HasIndex(e => e.FirstName);
                // These are non-unique indexes, so duplicate emails or phone numbers are allowed.
                entity.HasIndex(e => e.LastName);
                entity.HasIndex(e => e.Email);
                entity.HasIndex(e => e.PhoneNumber);
                entity.HasIndex(e => e.IsFavorite);
                entity.HasIndex(e => e.Company);
                entity.HasIndex(e => e.DateCreated);
            });
        }

      
        /// <summary>
        /// Ensures the database is created when no migrations are pending
        /// Creates the PostgreSQL database if it doesn't exist
        /// </summary>
        public void EnsureDatabaseCreated()
        {
            // EnsureCreated runs only when no migrations are pending, so it does not bypass the
            // migration path.
            try
            {
                // First ensure the database exists
                if (Database.GetPendingMigrations().Any() == false)
                {
                    // EnsureCreated does nothing if the database already exists. It does not
                    // update an existing schema.
                    Database.EnsureCreated();
                    Console.WriteLine("Database created successfully!");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Database creation failed: {ex.Message}");
                throw;
            }
        }
      
        /// <summary>
        /// Applies pending database migrations automatically
        /// </summary>
        public void ApplyMigrations()
        {
            try
            {
                // Migrate applies pending migrations in order. With none pending, nothing changes.
                if (Database.GetPendingMigrations().Any())
                {
                    Database.Migrate();
                    Console.WriteLine("Database migrations applied successfully!");
                }
                else
                {
                    Console.WriteLine("Database is up to date. No migrations needed.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Migration failed: {ex.Message}");
                throw;
            }
        }
      
        /// <summary>
        /// Tests database connection
        /// </summary>
        /// <returns>True if connection successful, false otherwise</returns>
        public bool TestConnection()
        {
            try
            {
                // Any exception during the check is returned as false, so the caller gets a simple
                // yes or no.
                return Database.CanConnect();
            }
            catch
            {
                return false;
            }
        }
    }
}
