using System;
using System.Collections.Generic;
using ContactManagementSystem.Models;
using System.Threading.Tasks;

namespace ContactManagementSystem.Data.Repositories
{
    /// <summary>
    /// Interface defining all contact data access operations
    /// </summary>
    public interface IContactRepository : IDisposable
    {
        /// <summary>
        /// Gets all contacts (non-async).
        /// </summary>
        List<Contact> GetAll();

        /// <summary>
        /// Gets a specific contact as per ID (non-async).
        /// </summary>
        Contact? GetById(int id);

        /// <summary>
        /// Adds a new contact (non-async).
        /// </summary>
        Contact Add(Contact contact);

        /// <summary>
        /// Updates a contact (non-async).
        /// </summary>
        bool Update(Contact contact);

        /// <summary>
        /// Deletes a contact (non-async).
        /// </summary>
        bool Delete(int id);

        /// <summary>
        /// Gets all contacts (async).
        /// </summary>
        Task<List<Contact>> GetAllAsync();

        /// <summary>
        /// Gets a specific contact as per ID (async).
        /// </summary>
        Task<Contact?> GetByIdAsync(int id);

        /// <summary>
        /// Adds a new contact (async).
        /// </summary>
        Task<Contact> AddAsync(Contact contact);

        /// <summary>
        /// Updates a contact (async).
        /// </summary>
        Task<bool> UpdateAsync(Contact contact);

        /// <summary>
        /// Deletes a contact (async).
        /// </summary>
        Task<bool> DeleteAsync(int id);

        /// <summary>
        /// Searches for contacts (non-async).
        /// </summary>
        List<Contact> Search(string searchTerm);

        /// <summary>
        /// Searches for contacts (async).
        /// </summary>
        Task<List<Contact>> SearchAsync(string searchTerm);

        /// <summary>
        /// Gets all contacts from a specific company (non-async).
        /// </summary>
        List<Contact> GetByCompany(string company);

        /// <summary>
        /// Gets all contacts from a specific company (async).
        /// </summary>
        Task<List<Contact>> GetByCompanyAsync(string company);

        /// <summary>
        /// Gets all favorite contacts (non-async).
        /// </summary>
        List<Contact> GetFavorites();

        /// <summary>
        /// Gets all favorite contacts (async).
        /// </summary>
        Task<List<Contact>> GetFavoritesAsync();

        /// <summary>
        /// Gets paged contacts (non-async).
        /// </summary>
        List<Contact> GetPaged(int pageNumber, int pageSize);

        /// <summary>
        /// Gets paged contacts (async).
        /// </summary>
        Task<List<Contact>> GetPagedAsync(int pageNumber, int pageSize);

        /// <summary>
        /// Gets total contact count (non-async).
        /// </summary>
        int GetCount();

        /// <summary>
        /// Gets total contact count (async).
        /// </summary>
        Task<int> GetCountAsync();

        /// <summary>
        /// Checks if email exists (non-async).
        /// </summary>
        bool EmailExists(string email);

        /// <summary>
        /// Checks if email exists (async).
        /// </summary>
        Task<bool> EmailExistsAsync(string email);
    }
}
