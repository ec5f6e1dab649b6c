using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Repository for managing contact data access using Entity Framework Core
    /// </summary>
    public class ContactRepository : IContactRepository
    {
        /// <summary>
        /// Both the synchronous and the asynchronous methods share this one context, which is not
        /// thread-safe, so calls must not overlap.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of ContactRepository
        /// </summary>
        public ContactRepository()
        {
            _context = new ApplicationDbContext();
        }

        /// <summary>
        /// Initializes a new instance with specified database context
        /// </summary>
        /// <param name="context">Database context to use</param>
        public ContactRepository(ApplicationDbContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Retrieves all contacts from the database ordered by last name and first name
        /// </summary>
        /// <returns>List of all contacts</returns>
        public List<Contact> GetAll()
        {
            return _context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToList();
        }

        /// <summary>
        /// Retrieves a specific contact by its unique identifier
        /// </summary>
        /// <param name="id">The unique identifier of the contact</param>
        /// <returns>The contact if found; otherwise null</returns>
        public Contact GetById(int id)
        {
            // Find checks tracked entities first and queries only when the id is not already
            // loaded.
            return _context.Contacts.Find(id);
        }

        /// <summary>
        /// Adds a new contact to the database
        /// </summary>
        /// <param name="contact">The contact to add</param>
        /// <returns>The added contact with generated ID</returns>
        public Contact Add(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            // Validation runs before the duplicate check, so an invalid contact never reaches the
            // database.
            contact.Validate();

            // Check for duplicate email
            if (EmailExists(contact.Email))
                throw new InvalidOperationException($"A contact with email '{contact.Email}' already exists.");

            // Both timestamps are taken from separate DateTime.Now calls and can differ by a few
            // ticks.
            contact.DateCreated = DateTime.Now;
            contact.DateModified = DateTime.Now;

            _context.Contacts.Add(contact);
            // The email check and this insert are not atomic, so two concurrent adds of the same
            // email can both pass; only a database unique index would stop the second one.
            _context.SaveChanges();
            return contact;
        }

        /// <summary>
        /// Updates an existing contact in the database
        /// </summary>
        /// <param name="contact">The contact to update</param>
        /// <returns>True if the update was successful; false if contact not found</returns>
        public bool Update(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            contact.Validate();

            var existingContact = _context.Contacts.Find(contact.Id);
            if (existingContact == null)
                return false;

            // Check for duplicate email (excluding current contact)
            if (_context.Contacts.Any(c => c.Email.ToLower() == contact.Email.ToLower() && c.Id != contact.Id))
                throw new InvalidOperationException($"A contact with email '{contact.Email}' already exists.");

            // The new DateModified is set on the incoming object so that SetValues copies it onto
            // the tracked entity. DateCreated is kept from the stored row.
            contact.DateModified = DateTime.Now;
            contact.DateCreated = existingContact.DateCreated;
            
            // Update the existing entity
            _context.Entry(existingContact).CurrentValues.SetValues(contact);
            _context.SaveChanges();
            return true;
        }

        /// <summary>
        /// Deletes a contact from the database
        /// </summary>
        /// <param name="id">The unique identifier of the contact to delete</param>
        /// <returns>True if deletion was successful; false if contact not found</returns>
        public bool Delete(int id)
        {
            var contact = _context.Contacts.Find(id);
            if (contact == null)
                return false;

            // What happens to this contact's notes depends on the delete behaviour configured in
            // the model; this method removes only the contact row.
            _context.Contacts.Remove(contact);
            _context.SaveChanges();
            return true;
        }

        /// <summary>
        /// Asynchronously retrieves all contacts from the database ordered by last name and first name
        /// </summary>
        /// <returns>Task that contains the list of all contacts</returns>
        public async Task<List<Contact>> GetAllAsync()
        {
            return await _context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .ToListAsync();
        }

        /// <summary>
        /// Asynchronously retrieves a specific contact by its unique identifier
        /// </summary>
        /// <param name="id">The unique identifier of the contact</param>
        /// <returns>Task that contains the contact if found; otherwise null</returns>
        public async Task<Contact> GetByIdAsync(int id)
        {
            return await _context.Contacts.FindAsync(id);
        }

        /// <summary>
        /// Asynchronously adds a new contact to the database
        /// </summary>
        /// <param name="contact">The contact to add</param>
        /// <returns>Task that contains the added contact with generated ID</returns>
        public async Task<Contact> AddAsync(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            contact.Validate();

            // Check for duplicate email
            if (await EmailExistsAsync(contact.Email))
                throw new InvalidOperationException($"A contact with email '{contact.Email}' already exists.");

            contact.DateCreated = DateTime.Now;
            contact.DateModified = DateTime.Now;

            await _context.Contacts.AddAsync(contact);
            await _context.SaveChangesAsync();
            return contact;
        }

        /// <summary>
        /// Asynchronously updates an existing contact in the database
        /// </summary>
        /// <param name="contact">The contact to update</param>
        /// <returns>Task that contains true if the update was successful; false if contact not found</returns>
        public async Task<bool> UpdateAsync(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            contact.Validate();

            var existingContact = await _context.Contacts.FindAsync(contact.Id);
            if (existingContact == null)
                return false;

            // Check for duplicate email (excluding current contact)
            if (await _context.Contacts.AnyAsync(c => c.Email.ToLower() == contact.Email.ToLower() && c.Id != contact.Id))
                throw new InvalidOperationException($"A contact with email '{contact.Email}' already exists.");

            contact.DateModified = DateTime.Now;
            contact.DateCreated = existingContact.DateCreated;
            
            // Update the existing entity
            _context.Entry(existingContact).CurrentValues.SetValues(contact);
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Asynchronously deletes a contact from the database
        /// </summary>
        /// <param name="id">The unique identifier of the contact to delete</param>
        /// <returns>Task that contains true if deletion was successful; false if contact not found</returns>
        public async Task<bool> DeleteAsync(int id)
        {
            var contact = await _context.Contacts.FindAsync(id);
            if (contact == null)
                return false;

            _context.Contacts.Remove(contact);
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Searches for contacts based on a search term
        /// </summary>
        /// <param name="searchTerm">The search term to look for</param>
        /// <returns>List of contacts matching the search criteria</returns>
        public List<Contact> Search(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return new List<Contact>();

            // The phone number is compared without lower-casing, which makes no difference for
            // digits.
            searchTerm = searchTerm.ToLower();

            return _context.Contacts
                .Where(c =>
                    c.FirstName.ToLower().Contains(searchTerm) ||
                    c.LastName.ToLower().Contains(searchTerm) ||
                    c.Email.ToLower().Contains(searchTerm) ||
                    c.PhoneNumber.Contains(searchTerm) ||
                    (c.Company != null && c.Company.ToLower().Contains(searchTerm))
                )
                .OrderBy(c => c.LastName)
                .ToList();
        }

        /// <summary>
        /// Asynchronously searches for contacts based on a search term
        /// </summary>
        /// <param name="searchTerm">The search term to look for</param>
        /// <returns>Task that contains the list of contacts matching the search criteria</returns>
        public async Task<List<Contact>> SearchAsync(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return new List<Contact>();

            searchTerm = searchTerm.ToLower();

            return await _context.Contacts
                .Where(c =>
                    c.FirstName.ToLower().Contains(searchTerm) ||
                    c.LastName.ToLower().Contains(searchTerm) ||
                    c.Email.ToLower().Contains(searchTerm) ||
                    c.PhoneNumber.Contains(searchTerm) ||
                    (c.Company != null && c.Company.ToLower().Contains(searchTerm))
                )
                .OrderBy(c => c.LastName)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves contacts from a specific company
        /// </summary>
        /// <param name="company">The company name to filter by</param>
        /// <returns>List of contacts from the specified company</returns>
        public List<Contact> GetByCompany(string company)
        {
            if (string.IsNullOrWhiteSpace(company))
                return new List<Contact>();

            // Lower-casing both sides makes the company match ignore case, for example "Acme" and
            // "ACME".
            return _context.Contacts
                .Where(c => c.Company != null && c.Company.ToLower() == company.ToLower())
                .OrderBy(c => c.LastName)
                .ToList();
        }

        /// <summary>
        /// Asynchronously retrieves contacts from a specific company
        /// </summary>
        /// <param name="company">The company name to filter by</param>
        /// <returns>Task that contains the list of contacts from the specified company</returns>
        public async Task<List<Contact>> GetByCompanyAsync(string company)
        {
            if (string.IsNullOrWhiteSpace(company))
                return new List<Contact>();

            return await _context.Contacts
                .Where(c => c.Company != null && c.Company.ToLower() == company.ToLower())
                .OrderBy(c => c.LastName)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves favorite contacts
        /// </summary>
        /// <returns>List of favorite contacts</returns>
        public List<Contact> GetFavorites()
        {
            return _context.Contacts
                .Where(c => c.IsFavorite)
                .OrderBy(c => c.LastName)
                .ToList();
        }

        /// <summary>
        /// Asynchronously retrieves favorite contacts
        /// </summary>
        /// <returns>Task that contains the list of favorite contacts</returns>
        public async Task<List<Contact>> GetFavoritesAsync()
        {
            return await _context.Contacts
                .Where(c => c.IsFavorite)
                .OrderBy(c => c.LastName)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves contacts with pagination
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve</param>
        /// <param name="pageSize">The number of contacts per page</param>
        /// <returns>List of contacts for the specified page</returns>
        public List<Contact> GetPaged(int pageNumber, int pageSize)
        {
            // Values below 1 fall back to page 1 and a page size of 10, so bad input returns the
            // first page instead of throwing.
            if (pageNumber < 1) pageNumber = 1;
            if (pageSize < 1) pageSize = 10;

            return _context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToList();
        }

        /// <summary>
        /// Asynchronously retrieves contacts with pagination
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve</param>
        /// <param name="pageSize">The number of contacts per page</param>
        /// <returns>Task that contains the list of contacts for the specified page</returns>
        public async Task<List<Contact>> GetPagedAsync(int pageNumber, int pageSize)
        {
            if (pageNumber < 1) pageNumber = 1;
            if (pageSize < 1) pageSize = 10;

            return await _context.Contacts
                .OrderBy(c => c.LastName)
                .ThenBy(c => c.FirstName)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves the total count of contacts in the database
        /// </summary>
        /// <returns>The total number of contacts</returns>
        public int GetCount()
        {
            return _context.Contacts.Count();
        }

        /// <summary>
        /// Asynchronously retrieves the total count of contacts in the database
        /// </summary>
        /// <returns>Task that contains the total number of contacts</returns>
        public async Task<int> GetCountAsync()
        {
            return await _context.Contacts.CountAsync();
        }

        /// <summary>
        /// Checks if a contact with the specified email already exists
        /// </summary>
        /// <param name="email">The email to check</param>
        /// <returns>True if email exists; otherwise false</returns>
        public bool EmailExists(string email)
        {
            // A blank email is treated as never existing, so blank emails are never rejected as
            // duplicates.
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return _context.Contacts.Any(c =>
                c.Email.ToLower() == email.ToLower());
        }

        /// <summary>
        /// Asynchronously checks if a contact with the specified email already exists
        /// </summary>
        /// <param name="email">The email to check</param>
        /// <returns>Task that contains true if email exists; otherwise false</returns>
        public async Task<bool> EmailExistsAsync(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return await _context.Contacts.AnyAsync(c =>
                c.Email.ToLower() == email.ToLower());
        }

        /// <summary>
        /// Disposes the database context
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the database context
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _context?.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
