using ContactManagementSystem.Models;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Interface for contact note repository operations
    /// </summary>
    public interface IContactNoteRepository : IDisposable
    {
        /// <summary>
        /// Retrieves all contact notes from the database
        /// </summary>
        /// <returns>List of all contact notes ordered by creation date descending</returns>
        Task<List<ContactNote>> GetAllAsync();

        /// <summary>
        /// Retrieves a specific contact note by its unique identifier
        /// </summary>
        /// <param name="id">The unique identifier of the contact note</param>
        /// <returns>The contact note if found; otherwise null</returns>
        Task<ContactNote> GetByIdAsync(int id);

        /// <summary>
        /// Adds a new contact note to the database
        /// </summary>
        /// <param name="note">The contact note to add</param>
        /// <returns>The added contact note with generated ID</returns>
        Task<ContactNote> AddAsync(ContactNote note);

        /// <summary>
        /// Updates an existing contact note in the database
        /// </summary>
        /// <param name="note">The contact note to update</param>
        /// <returns>True if update successful; false if note not found</returns>
        Task<bool> UpdateAsync(ContactNote note);

        /// <summary>
        /// Deletes a contact note from the database
        /// </summary>
        /// <param name="id">The unique identifier of the contact note to delete</param>
        /// <returns>True if deletion successful; false if note not found</returns>
        Task<bool> DeleteAsync(int id);

        /// <summary>
        /// Retrieves notes for a specific contact
        /// </summary>
        /// <param name="contactId">The ID of the contact</param>
        /// <returns>List of notes for the specified contact, ordered by creation date descending</returns>
        Task<List<ContactNote>> GetByContactIdAsync(int contactId);

        /// <summary>
        /// Retrieves notes by category
        /// </summary>
        /// <param name="category">The category to filter by</param>
        /// <returns>List of notes in the specified category, ordered by creation date descending</returns>
        Task<List<ContactNote>> GetByCategoryAsync(string category);

        /// <summary>
        /// Searches notes by content and category
        /// </summary>
        /// <param name="searchTerm">Search term to filter by</param>
        /// <returns>List of notes matching the search criteria, ordered by creation date descending</returns>
        Task<List<ContactNote>> SearchAsync(string searchTerm);

        /// <summary>
        /// Retrieves recently created notes
        /// </summary>
        /// <param name="days">Number of days to look back</param>
        /// <returns>List of notes created within the specified period, ordered by creation date descending</returns>
        Task<List<ContactNote>> GetRecentAsync(int days);

        /// <summary>
        /// Retrieves notes created after a specific date
        /// </summary>
        /// <param name="date">The date to filter from</param>
        /// <returns>List of notes created after the specified date, ordered by creation date descending</returns>
        Task<List<ContactNote>> GetNotesAfterDateAsync(DateTime date);

        /// <summary>
        /// Retrieves the count of notes for a specific contact
        /// </summary>
        /// <param name="contactId">The ID of the contact</param>
        /// <returns>The number of notes for the specified contact</returns>
        Task<int> GetCountByContactAsync(int contactId);

        /// <summary>
        /// Retrieves the total count of contact notes in the database
        /// </summary>
        /// <returns>The total number of contact notes</returns>
        Task<int> GetCountAsync();
    }
}
