using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ContactManagementSystem.Data.Context;
using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Repository implementation for ContactNote entity operations
    /// </summary>
    /// <remarks>
    /// This repository provides comprehensive data access methods for managing contact notes in the database.
    /// All database operations use Entity Framework Core to ensure secure parameterization and prevent SQL injection.
    /// 
    /// OWASP Protection:
    /// - A03:2021 - Injection: All queries use EF Core parameterization (no raw SQL)
    /// - A04:2021 - Insecure Design: Validates foreign key existence before operations
    /// 
    /// Features:
    /// - CRUD operations for contact notes
    /// - Filter by contact ID
    /// - Filter by category
    /// - Search functionality
    /// - Recent notes retrieval
    /// - Count operations
    /// - Automatic resource cleanup with IDisposable
    /// </remarks>
    public class ContactNoteRepository : IContactNoteRepository
    {
        /// <summary>
        /// Retrieves all contact notes from the database (async).
        /// Includes related Contact data.
        /// </summary>
        public async Task<List<ContactNote>> GetAllAsync()
        {
            // Each call opens and disposes its own context, so returned entities are detached and
            // nothing is cached between calls; the repository itself holds no state.
            using var context = new AppDbContext();
            // Soft-deleted notes are filtered out; the included Contact is loaded even if that
            // contact has since been soft-deleted.
            return await context.ContactNotes
                .Where(cn => cn.IsActive)
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves a specific contact note by its unique identifier (async).
        /// </summary>
        public async Task<ContactNote?> GetByIdAsync(int id)
        {
            // Filtering on IsActive means a soft-deleted note returns null here, the same as an id
            // that never existed.
            using var context = new AppDbContext();
            return await context.ContactNotes
                .Where(cn => cn.IsActive)
                .Include(cn => cn.Contact)
                .FirstOrDefaultAsync(cn => cn.Id == id);
        }

        /// <summary>
        /// Adds a new contact note to the database (async).
        /// </summary>
        public async Task<ContactNote> AddAsync(ContactNote note)
        {
            // The note is only stored if its ContactId points to an active contact; a missing or
            // soft-deleted contact throws before anything is written.
            using var context = new AppDbContext();

            // Verify if the contact exists
            var contactExists = await context.Contacts.AnyAsync(c => c.Id == note.ContactId && c.IsActive);
            if (!contactExists)
            {
                throw new InvalidOperationException($"Contact with ID {note.ContactId} does not exist or is deleted");
            }

            // CreatedAt, UpdatedAt and IsActive are always overwritten here, so values set by the
            // caller are ignored; times are local server time.
            note.CreatedAt = DateTime.Now;
            note.UpdatedAt = DateTime.Now;
            note.IsActive = true;

            // After SaveChangesAsync the database-generated Id is set on the same instance that is
            // returned.
            context.ContactNotes.Add(note);
            await context.SaveChangesAsync();
            return note;
        }

        /// <summary>
        /// Updates an existing contact note's information (async).
        /// </summary>
        public async Task<bool> UpdateAsync(ContactNote note)
        {
            // The contact check uses the note's incoming ContactId, so moving a note to a deleted
            // contact also throws.
            using var context = new AppDbContext();

            // Verify if the contact exists
            var contactExists = await context.Contacts.AnyAsync(c => c.Id == note.ContactId && c.IsActive);
            if (!contactExists)
            {
                throw new InvalidOperationException($"Contact with ID {note.ContactId} does not exist or is deleted");
            }

            // Update attaches the detached note and marks every property modified, so all columns,
            // including CreatedAt and IsActive, are written from the caller's object.
            note.UpdatedAt = DateTime.Now;

            // Explicitly mark entity properties as modified
            context.ContactNotes.Update(note);

            // Zero affected rows yields false; a note id that is not in the table makes EF Core
            // throw a concurrency exception instead.
            int rowsAffected = await context.SaveChangesAsync();
            return rowsAffected > 0;
        }

        /// <summary>
        /// Deletes a contact note from the database by its identifier (async).
        /// </summary>
        public async Task<bool> DeleteAsync(int id)
        {
            using var context = new AppDbContext();
            // FindAsync ignores IsActive, so deleting an already soft-deleted note still succeeds
            // and refreshes UpdatedAt.
            var note = await context.ContactNotes.FindAsync(id);

            if (note != null)
            {
                // Deletion is soft: the row stays and only IsActive and UpdatedAt change, so
                // counts and queries that filter on IsActive drop it.
                note.IsActive = false;
                note.UpdatedAt = DateTime.Now;
                int rowsAffected = await context.SaveChangesAsync();
                return rowsAffected > 0;
            }

            return false;
        }

        /// <summary>
        /// Retrieves all notes for a specific contact (async).
        /// </summary>
        public async Task<List<ContactNote>> GetByContactIdAsync(int contactId)
        {
            using var context = new AppDbContext();
            return await context.ContactNotes
                .Where(cn => cn.IsActive && cn.ContactId == contactId)
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves all notes with a specific category (async).
        /// </summary>
        public async Task<List<ContactNote>> GetByCategoryAsync(string category)
        {
            using var context = new AppDbContext();
            return await context.ContactNotes
                .Where(cn => cn.IsActive && cn.Category == category)
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Searches for notes by title or content (async).
        /// </summary>
        public async Task<List<ContactNote>> SearchAsync(string searchTerm)
        {
            using var context = new AppDbContext();
            // A null term becomes an empty string, and Contains with an empty string matches every
            // note that has a non-null Title or Content.
            var keyword = (searchTerm ?? "").ToLower();

            return await context.ContactNotes
                .Where(cn => cn.IsActive &&
                       ((cn.Title != null && cn.Title.ToLower().Contains(keyword)) ||
                        (cn.Content != null && cn.Content.ToLower().Contains(keyword))))
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves notes created within a specific number of days (async).
        /// </summary>
        public async Task<List<ContactNote>> GetRecentAsync(int days)
        {
            using var context = new AppDbContext();
            // The cutoff is measured from now, not from midnight; for example, days = 7 at 15:00
            // includes notes from 15:00 seven days earlier. A negative value moves the cutoff into
            // the future.
            var cutoffDate = DateTime.Now.AddDays(-days);

            return await context.ContactNotes
                .Where(cn => cn.IsActive && cn.CreatedAt >= cutoffDate)
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves notes created after a specific date (async).
        /// </summary>
        public async Task<List<ContactNote>> GetNotesAfterDateAsync(DateTime date)
        {
            using var context = new AppDbContext();
            // The comparison is inclusive, so a note created exactly at the given time is
            // returned.
            return await context.ContactNotes
                .Where(cn => cn.IsActive && cn.CreatedAt >= date)
                .Include(cn => cn.Contact)
                .OrderByDescending(cn => cn.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Gets the total count of notes for a specific contact (async).
        /// </summary>
        public async Task<int> GetCountByContactAsync(int contactId)
        {
            using var context = new AppDbContext();
            return await context.ContactNotes.CountAsync(cn => cn.IsActive && cn.ContactId == contactId);
        }

        /// <summary>
        /// Gets the total number of all notes (async).
        /// </summary>
        public async Task<int> GetCountAsync()
        {
            using var context = new AppDbContext();
            return await context.ContactNotes.CountAsync(cn => cn.IsActive);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The class owns no context between calls, so there is nothing to release here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // No managed resources to dispose
        }
    }
}
