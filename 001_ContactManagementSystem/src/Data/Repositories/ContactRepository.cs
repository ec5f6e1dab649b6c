using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data.Repositories{
    /// <summary>
    /// repository for Contact entity using Entity Framework Core with PostgreSQL
    /// Implements proper repository pattern with IDisposable
    /// </summary>
    public class ContactRepository : IContactRepository, IDisposable
    {
        #region Synchronous Methods

        /// <summary>
        /// Gets all contacts from the database synchronously
        /// </summary>
        public List<Contact> GetAll()
        {
            // This blocks on the async version, so both forms share one query and its ordering.
            return GetAllAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets a contact by ID synchronously
        /// </summary>
        public Contact? GetById(int id)
        {
            return GetByIdAsync(id).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds a new contact to the database synchronously
        /// </summary>
        public Contact Add(Contact contact)
        {
            return AddAsync(contact).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Updates an existing contact synchronously
        /// </summary>
        public bool Update(Contact contact)
        {
            return UpdateAsync(contact).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes a contact by ID synchronously
        /// </summary>
        public bool Delete(int id)
        {
            return DeleteAsync(id).GetAwaiter().GetResult();
        }

        #endregion

        #region Asynchronous Methods

        /// <summary>
        /// Gets all contacts from the database asynchronously
        /// </summary>
        public async Task<List<Contact>> GetAllAsync()
        {
            // A new context per call means each result is detached and not tracked once the method
            // returns.
            using var context = new ApplicationDbContext();
            // Results are sorted by last name, then first name. Every list query here uses this
            // same order.
            return await context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToListAsync();
        }

        /// <summary>
        /// Gets a contact by ID asynchronously
        /// </summary>
        public async Task<Contact?> GetByIdAsync(int id)
        {
            using var context = new ApplicationDbContext();
            return await context.Contacts
                .FirstOrDefaultAsync(c => c.Id == id);
        }

        /// <summary>
        /// Adds a new contact to the database asynchronously
        /// </summary>
        public async Task<Contact> AddAsync(Contact contact)
        {
            // Validate throws before anything is added, so an invalid contact never reaches the
            // database.
            using var context = new ApplicationDbContext();

            // Ensure contact is validated before saving
            contact.Validate();

            context.Contacts.Add(contact);
            await context.SaveChangesAsync();

            // After SaveChanges the same object holds the Id the database generated.
            return contact;
        }

        /// <summary>
        /// Updates an existing contact asynchronously
        /// </summary>
        public async Task<bool> UpdateAsync(Contact contact)
        {
            using var context = new ApplicationDbContext();

            // Ensure contact is validated before updating
            contact.Validate();

            // The Modified state marks every column as modified, so the full row is written even if
            // only one field changed, and an unset Id is not inserted as a new row.
            context.Entry(contact).State = EntityState.Modified;
            var changes = await context.SaveChangesAsync();
            // A missing Id makes SaveChanges throw a concurrency error instead of returning 0.
            return changes > 0;
        }

        /// <summary>
        /// Deletes a contact by ID asynchronously
        /// </summary>
        public async Task<bool> DeleteAsync(int id)
        {
            using var context = new ApplicationDbContext();
            // The row is loaded first so a missing Id gives false instead of an exception.
            var contact = await context.Contacts.FirstOrDefaultAsync(c => c.Id == id);

            if (contact == null)
                return false;

            context.Contacts.Remove(contact);
            var changes = await context.SaveChangesAsync();
            return changes > 0;
        }

        #endregion

        #region Specialized Query Methods

        /// <summary>
        /// Searches contacts by name, email, phone, or company
        /// </summary>
        public List<Contact> Search(string searchTerm)
        {
            return SearchAsync(searchTerm).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Searches contacts by name, email, phone, or company asynchronously
        /// </summary>
        public async Task<List<Contact>> SearchAsync(string searchTerm)
        {
            using var context = new ApplicationDbContext();
            // Contains becomes a SQL LIKE/strpos test. Its case sensitivity follows the database,
            // unlike MatchesSearchTerm. Address is searched here as well.
            return await context.Contacts
                .Where(c =>
                    c.FirstName.Contains(searchTerm) ||
                    c.LastName.Contains(searchTerm) ||
                    c.Email.Contains(searchTerm) ||
                    c.PhoneNumber.Contains(searchTerm) ||
                    (c.Address != null && c.Address.Contains(searchTerm))||
                    (c.Company != null && c.Company.Contains(searchTerm)))
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToListAsync();
        }

        /// <summary>
        /// Gets contacts by company
        /// </summary>
        public List<Contact> GetByCompany(string company)
        {
            return GetByCompanyAsync(company).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets contacts by company asynchronously
        /// </summary>
        public async Task<List<Contact>> GetByCompanyAsync(string company)
        {
            using var context = new ApplicationDbContext();
            // This is a substring match. Contacts with no company are always left out.
            return await context.Contacts
                .Where(c => c.Company != null && c.Company.Contains(company))
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToListAsync();
        }

        /// <summary>
        /// Gets all favorite contacts
        /// </summary>
        public List<Contact> GetFavorites()
        {
            return GetFavoritesAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets all favorite contacts asynchronously
        /// </summary>
        public async Task<List<Contact>> GetFavoritesAsync()
        {
            using var context = new ApplicationDbContext();
            return await context.Contacts
                .Where(c => c.IsFavorite)
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToListAsync();
        }

        /// <summary>
        /// Gets contacts with pagination
        /// </summary>
        public List<Contact> GetPaged(int pageNumber, int pageSize)
        {
            return GetPagedAsync(pageNumber, pageSize).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets contacts with pagination asynchronously
        /// </summary>
        public async Task<List<Contact>> GetPagedAsync(int pageNumber, int pageSize)
        {
            using var context = new ApplicationDbContext();
            // Pages start at 1. Page 2 with size 10 skips 10 rows and takes rows 11 to 20. The
            // fixed ordering keeps pages stable.
            return await context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();
        }

        /// <summary>
        /// Gets the total count of contacts
        /// </summary>
        public int GetCount()
        {
            return GetCountAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the total count of contacts asynchronously
        /// </summary>
        public async Task<int> GetCountAsync()
        {
            using var context = new ApplicationDbContext();
            // The count runs in the database without loading any rows.
            return await context.Contacts.CountAsync();
        }

        /// <summary>
        /// Checks if an email already exists
        /// </summary>
        public bool EmailExists(string email)
        {
            return EmailExistsAsync(email).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Checks if an email already exists asynchronously
        /// </summary>
        public async Task<bool> EmailExistsAsync(string email)
        {
            using var context = new ApplicationDbContext();
            // This is an exact match, so emails that differ only in letter case count as
            // different.
            return await context.Contacts.AnyAsync(c => c.Email == email);
        }

        /// <summary>
        /// Creates the database and its table when missing, then tests the connection
        /// </summary>
        /// <returns>True if connection successful, false otherwise</returns>
        public bool TestConnection()
        {
            using var context = new ApplicationDbContext();
            try
            {
                context.EnsureDatabaseCreated();
            }
            catch
            {
                // EnsureDatabaseCreated has already printed why, so the caller only needs a no.
                return false;
            }

            return context.TestConnection();
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each method disposes its own context, so there is nothing to release here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Since we're using using statements with DbContext, 
            // there are no explicit resources to dispose here
        }
        #endregion
    }
}
