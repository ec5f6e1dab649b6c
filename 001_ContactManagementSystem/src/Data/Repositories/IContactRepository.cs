using ContactManagementSystem.Models;

namespace ContactManagementSystem.Data.Repositories{
    /// <summary>
    /// Repository interface for Contact entity operations
    /// </summary>
    public interface IContactRepository : IDisposable
    {
        /// <summary>
        /// Gets all contacts
        /// </summary>
        List<Contact> GetAll();

        /// <summary>
        /// Gets a contact by ID
        /// </summary>
        Contact? GetById(int id);

        /// <summary>
        /// Adds a new contact
        /// </summary>
        Contact Add(Contact contact);

        /// <summary>
        /// Updates an existing contact
        /// </summary>
        bool Update(Contact contact);

        /// <summary>
        /// Deletes a contact
        /// </summary>
        bool Delete(int id);
        #region Async
        /// <summary>
        /// Gets all contacts asynchronously
        /// </summary>
        Task<List<Contact>> GetAllAsync();

        /// <summary>
        /// Gets a contact by ID asynchronously
        /// </summary>
        Task<Contact?> GetByIdAsync(int id);

        /// <summary>
        /// Adds a new contact asynchronously
        /// </summary>
        Task<Contact> AddAsync(Contact contact);

        /// <summary>
        /// Updates an existing contact asynchronously
        /// </summary>
        Task<bool> UpdateAsync(Contact contact);

        /// <summary>
        /// Deletes a contact asynchronously
        /// </summary>
        Task<bool> DeleteAsync(int id);
        #endregion

        // Specialized query methods
        List<Contact> Search(string searchTerm);
        /// <summary>
        /// This is expected to match the same fields as the sync Search, since the sync form only
        /// waits on this one.
        /// </summary>
        Task<List<Contact>> SearchAsync(string searchTerm);

        List<Contact> GetByCompany(string company);
        /// <summary>
        /// Contacts with no company are never returned.
        /// </summary>
        Task<List<Contact>> GetByCompanyAsync(string company);

        List<Contact> GetFavorites();
        /// <summary>
        /// Favourites come back in the same name order as GetAll.
        /// </summary>
        Task<List<Contact>> GetFavoritesAsync();

        List<Contact> GetPaged(int pageNumber, int pageSize);
        /// <summary>
        /// pageNumber starts at 1, and pageSize sets how many rows come back.
        /// </summary>
        Task<List<Contact>> GetPagedAsync(int pageNumber, int pageSize);

        int GetCount();
        /// <summary>
        /// This returns the number of rows without loading them.
        /// </summary>
        Task<int> GetCountAsync();

        bool EmailExists(string email);
        /// <summary>
        /// This is an exact comparison. The repository does not call it before adding a contact.
        /// </summary>
        Task<bool> EmailExistsAsync(string email);
    }
}
