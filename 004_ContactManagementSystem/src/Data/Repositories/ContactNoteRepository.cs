using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Repository for managing contact notes data access using Entity Framework Core
    /// </summary>
    public class ContactNoteRepository : IContactNoteRepository
    {
        /// <summary>
        /// The repository owns this context in both constructors, so Dispose always disposes it,
        /// including one passed in by the caller.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of ContactNoteRepository
        /// </summary>
        public ContactNoteRepository()
        {
            // The parameterless constructor relies on ApplicationDbContext configuring its own
            // connection, since no options are passed here.
            _context = new ApplicationDbContext();
        }

        /// <summary>
        /// Initializes a new instance with specified database context
        /// </summary>
        /// <param name="context">Database context to use</param>
        public ContactNoteRepository(ApplicationDbContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Retrieves all contact notes from the database
        /// </summary>
        /// <returns>List of all contact notes ordered by creation date descending</returns>
        public async Task<List<ContactNote>> GetAllAsync()
        {
            // Each note comes back with its Contact loaded, so the whole notes table and the
            // related contacts are read in one query.
            return await _context.ContactNotes
                .Include(n => n.Contact)
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves a specific contact note by its unique identifier
        /// </summary>
        /// <param name="id">The unique identifier of the contact note</param>
        /// <returns>The contact note if found; otherwise null</returns>
        public async Task<ContactNote> GetByIdAsync(int id)
        {
            return await _context.ContactNotes
                .Include(n => n.Contact)
                .FirstOrDefaultAsync(n => n.Id == id);
        }

        /// <summary>
        /// Adds a new contact note to the database
        /// </summary>
        /// <param name="note">The contact note to add</param>
        /// <returns>The added contact note with generated ID</returns>
        public async Task<ContactNote> AddAsync(ContactNote note)
        {
            if (note == null)
                throw new ArgumentNullException(nameof(note));

            // Verify contact exists
            bool contactExists = await _context.Contacts.AnyAsync(c => c.Id == note.ContactId);
            if (!contactExists)
                throw new InvalidOperationException($"Contact with ID {note.ContactId} does not exist.");

            // The creation time is always set here from local server time, overwriting any value
            // the caller supplied.
            note.DateCreated = DateTime.Now;
            // The contact check above and this insert are separate round trips, so a contact
            // deleted in between still reaches the database's own foreign key rule.
            await _context.ContactNotes.AddAsync(note);
            await _context.SaveChangesAsync();
            return note;
        }

        /// <summary>
        /// Updates an existing contact note in the database
        /// </summary>
        /// <param name="note">The contact note to update</param>
        /// <returns>True if update successful; false if note not found</returns>
        public async Task<bool> UpdateAsync(ContactNote note)
        {
            if (note == null)
                throw new ArgumentNullException(nameof(note));

            // FindAsync returns an entity the context already tracks without a query, which keeps
            // SetValues working on that same instance.
            var existing = await _context.ContactNotes.FindAsync(note.Id);
            if (existing == null)
                return false;

            // SetValues copies every scalar property from the passed note, including DateCreated
            // and ContactId, so a caller that leaves DateCreated unset overwrites the stored value
            // with DateTime's default.
            _context.Entry(existing).CurrentValues.SetValues(note);
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Deletes a contact note from the database
        /// </summary>
        /// <param name="id">The unique identifier of the contact note to delete</param>
        /// <returns>True if deletion successful; false if note not found</returns>
        public async Task<bool> DeleteAsync(int id)
        {
            var note = await _context.ContactNotes.FindAsync(id);
            if (note == null)
                return false;

            // Removing a note touches only its own row; the parent contact is left as it is.
            _context.ContactNotes.Remove(note);
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Retrieves notes for a specific contact
        /// </summary>
        /// <param name="contactId">The ID of the contact</param>
        /// <returns>List of notes for the specified contact, ordered by creation date descending</returns>
        public async Task<List<ContactNote>> GetByContactIdAsync(int contactId)
        {
            // Unlike the other queries, this one does not load Contact, so each note's Contact
            // navigation stays null unless it is already tracked.
            return await _context.ContactNotes
                .Where(n => n.ContactId == contactId)
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves notes by category
        /// </summary>
        /// <param name="category">The category to filter by</param>
        /// <returns>List of notes in the specified category, ordered by creation date descending</returns>
        public async Task<List<ContactNote>> GetByCategoryAsync(string category)
        {
            // A null, empty or whitespace category returns an empty list rather than every note.
            if (string.IsNullOrWhiteSpace(category))
                return new List<ContactNote>();

            // Lower-casing both sides makes the match case-insensitive whatever collation the
            // column uses, so "Work" matches "work".
            return await _context.ContactNotes
                .Include(n => n.Contact)
                .Where(n => n.Category != null && n.Category.ToLower() == category.ToLower())
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Searches notes by content and category
        /// </summary>
        /// <param name="searchTerm">Search term to filter by</param>
        /// <returns>List of notes matching the search criteria, ordered by creation date descending</returns>
        public async Task<List<ContactNote>> SearchAsync(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return new List<ContactNote>();

            // The term is lower-cased once here, and inside the query each column is lower-cased,
            // so the match ignores case.
            searchTerm = searchTerm.ToLower();

            return await _context.ContactNotes
                .Include(n => n.Contact)
                .Where(n => n.Content.ToLower().Contains(searchTerm) ||
                           (n.Category != null && n.Category.ToLower().Contains(searchTerm)))
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves recently created notes
        /// </summary>
        /// <param name="days">Number of days to look back</param>
        /// <returns>List of notes created within the specified period, ordered by creation date descending</returns>
        public async Task<List<ContactNote>> GetRecentAsync(int days)
        {
            // With days = 7 at noon on the 10th, the cutoff is noon on the 3rd, so notes from the
            // morning of the 3rd are left out. A negative value moves the cutoff into the future.
            var cutoffDate = DateTime.Now.AddDays(-days);

            return await _context.ContactNotes
                .Include(n => n.Contact)
                .Where(n => n.DateCreated >= cutoffDate)
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves notes created after a specific date
        /// </summary>
        /// <param name="date">The date to filter from</param>
        /// <returns>List of notes created after the specified date, ordered by creation date descending</returns>
        public async Task<List<ContactNote>> GetNotesAfterDateAsync(DateTime date)
        {
            return await _context.ContactNotes
                .Include(n => n.Contact)
                .Where(n => n.DateCreated >= date)
                .OrderByDescending(n => n.DateCreated)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves the count of notes for a specific contact
        /// </summary>
        /// <param name="contactId">The ID of the contact</param>
        /// <returns>The number of notes for the specified contact</returns>
        public async Task<int> GetCountByContactAsync(int contactId)
        {
            return await _context.ContactNotes
                .Where(n => n.ContactId == contactId)
                .CountAsync();
        }

        /// <summary>
        /// Retrieves the total count of contact notes in the database
        /// </summary>
        /// <returns>The total number of contact notes</returns>
        public async Task<int> GetCountAsync()
        {
            return await _context.ContactNotes.CountAsync();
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
                    // This runs only on an explicit Dispose, because the context is a managed
                    // object that a finalizer must not touch.
                    _context?.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
