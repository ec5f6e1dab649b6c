using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ContactManagementSystem.Models;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Interface defining all contact note data access operations
    /// </summary>
    public interface IContactNoteRepository : IDisposable 
    {
        /// <summary>
        /// Retrieves all contact notes (async).
        /// </summary>
        Task<List<ContactNote>> GetAllAsync();

        /// <summary>
        /// Gets a specific note by ID (async).
        /// </summary>
        Task<ContactNote?> GetByIdAsync(int id);

        /// <summary>
        /// Adds a new note (async).
        /// </summary>
        Task<ContactNote> AddAsync(ContactNote note);

        /// <summary>
        /// Updates an existing note (async).
        /// </summary>
        Task<bool> UpdateAsync(ContactNote note);

        /// <summary>
        /// Deletes a note (async).
        /// </summary>
        Task<bool> DeleteAsync(int id);

        /// <summary>
        /// Gets all notes for a specific contact (async).
        /// </summary>
        Task<List<ContactNote>> GetByContactIdAsync(int contactId);

        /// <summary>
        /// Gets all notes by category (async).
        /// </summary>
        Task<List<ContactNote>> GetByCategoryAsync(string category);

        /// <summary>
        /// Searches for notes by title or content (async).
        /// </summary>
        Task<List<ContactNote>> SearchAsync(string searchTerm);

        /// <summary>
        /// Gets recent notes from the last X days (async).
        /// </summary>
        Task<List<ContactNote>> GetRecentAsync(int days);

        /// <summary>
        /// Gets notes after a specific date (async).
        /// </summary>
        Task<List<ContactNote>> GetNotesAfterDateAsync(DateTime date);

        /// <summary>
        /// Gets count of notes for a specific contact (async).
        /// </summary>
        Task<int> GetCountByContactAsync(int contactId);

        /// <summary>
        /// Gets total count of all notes (async).
        /// </summary>
        Task<int> GetCountAsync();
    }
}
