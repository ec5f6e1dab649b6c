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
    /// Repository implementation for Contact entity operations
    /// </summary>
    /// <remarks>
    /// This repository provides comprehensive data access methods for managing contacts in the database.
    /// All database operations use Entity Framework Core to ensure secure parameterization and prevent SQL injection.
    /// 
    /// OWASP Protection:
    /// - A03:2021 - Injection: All queries use EF Core parameterization (no raw SQL)
    /// 
    /// Features:
    /// - CRUD operations (Create, Read, Update, Delete)
    /// - Search functionality across multiple fields
    /// - Filter by company
    /// - Get favorites
    /// - Email uniqueness validation
    /// - Automatic resource cleanup with IDisposable
    /// </remarks>
    public class ContactRepository : IContactRepository
    {
        #region Synchronous Methods (Backward Compatibility)
        /// <summary>
        /// The list of synchronous methods, you can use them if you don't want to use async version
        /// </summary>
        public List<Contact> GetAll()
        {
            // Soft-deleted contacts are excluded, and the newest are listed first.
            using var context = new AppDbContext();
            return context.Contacts
                .Where(c => c.IsActive)
                .OrderByDescending(c => c.CreatedAt)
                .ToList();
        }

        public Contact? GetById(int id)
        {
            using var context = new AppDbContext();
            // A soft-deleted contact returns null, the same as an unknown id.
            return context.Contacts
                .Where(c => c.IsActive)
                .FirstOrDefault(c => c.Id == id);
        }

        public Contact Add(Contact contact)
        {
            using var context = new AppDbContext();
            // The audit fields and IsActive are always set here, overriding what the caller
            // supplied.
            contact.CreatedAt = DateTime.Now;
            contact.UpdatedAt = DateTime.Now;
            contact.IsActive = true;

            context.Contacts.Add(contact);
            context.SaveChanges();
            return contact;
        }

        public bool Update(Contact contact)
        {
            using var context = new AppDbContext();
            // All columns are written from the detached object, so the caller must send the full
            // contact, including CreatedAt and IsActive.
            contact.UpdatedAt = DateTime.Now;

            context.Contacts.Update(contact);
            int rowsAffected = context.SaveChanges();
            return rowsAffected > 0;
        }

        public bool Delete(int id)
        {
            using var context = new AppDbContext();
            // Find ignores IsActive, so a repeated delete still returns true and refreshes
            // UpdatedAt.
            var contact = context.Contacts.Find(id);

            if (contact != null)
            {
                // Deletion is soft; notes that belong to this contact keep IsActive true and are
                // not changed.
                contact.IsActive = false;
                contact.UpdatedAt = DateTime.Now;
                int rowsAffected = context.SaveChanges();
                return rowsAffected > 0;
            }

            return false;
        }

        public List<Contact> Search(string searchTerm)
        {
            using var context = new AppDbContext();
            // A null term matches every contact that has at least one non-null searched field.
            var keyword = (searchTerm ?? "").ToLower();

            return context.Contacts
                .Where(c => c.IsActive &&
                       ((c.FirstName != null && c.FirstName.ToLower().Contains(keyword)) ||
                        (c.LastName != null && c.LastName.ToLower().Contains(keyword)) ||
                        (c.Email != null && c.Email.ToLower().Contains(keyword)) ||
                        (c.Phone != null && c.Phone.Contains(keyword)) ||
                        (c.Company != null && c.Company.ToLower().Contains(keyword))))
                .OrderByDescending(c => c.CreatedAt)
                .ToList();
        }

        public List<Contact> GetByCompany(string company)
        {
            using var context = new AppDbContext();
            // The match is exact equality, so case and surrounding spaces must match; whether
            // comparison ignores case depends on the database collation.
            return context.Contacts
                .Where(c => c.IsActive && c.Company == company)
                .OrderByDescending(c => c.CreatedAt)
                .ToList();
        }

        public List<Contact> GetFavorites()
        {
            using var context = new AppDbContext();
            return context.Contacts
                .Where(c => c.IsActive && c.IsFavorite)
                .OrderByDescending(c => c.CreatedAt)
                .ToList();
        }
        //Get contacts with paging.
        public List<Contact> GetPaged(int pageNumber, int pageSize)
        {
            // pageNumber is 1-based; for example, page 3 with size 20 skips 40 rows and takes rows
            // 41 to 60. The sort on CreatedAt keeps pages stable only when the timestamps differ.
            using var context = new AppDbContext();
            return context.Contacts
                .Where(c => c.IsActive)
                .OrderByDescending(c => c.CreatedAt)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToList();
        }

        public int GetCount()
        {
            using var context = new AppDbContext();
            return context.Contacts.Count(c => c.IsActive);
        }

        public bool EmailExists(string email)
        {
            using var context = new AppDbContext();
            // Only active contacts count, so an e-mail address belonging to a soft-deleted contact
            // may be reused; the check is exact equality, not case-folded in code.
            return context.Contacts.Any(c => c.IsActive && c.Email == email);
        }
        #endregion

        #region Async Methods (Even more performance)

        /// <summary>
        /// Retrieves all contacts from the database (async).
        /// </summary>
        public async Task<List<Contact>> GetAllAsync()
        {
            using var context = new AppDbContext();
            return await context.Contacts
                .Where(c => c.IsActive)
                .OrderByDescending(c => c.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves a specific contact by its unique identifier (async).
        /// </summary>
        public async Task<Contact?> GetByIdAsync(int id)
        {
            using var context = new AppDbContext();
            return await context.Contacts
                .Where(c => c.IsActive)
                .FirstOrDefaultAsync(c => c.Id == id);
        }

        /// <summary>
        /// Adds a new contact to the database (async).
        /// </summary>
        public async Task<Contact> AddAsync(Contact contact)
        {
            using var context = new AppDbContext();
            // These are the same rules as Add: the timestamps and IsActive are set by the
            // repository.
            contact.CreatedAt = DateTime.Now;
            contact.UpdatedAt = DateTime.Now;
            contact.IsActive = true;

            context.Contacts.Add(contact);
            await context.SaveChangesAsync();
            return contact;
        }

        /// <summary>
        /// Updates an existing contact's information (async).
        /// </summary>
        public async Task<bool> UpdateAsync(Contact contact)
        {
            using var context = new AppDbContext();
            contact.UpdatedAt = DateTime.Now;

            // Every column is overwritten from the supplied object, as in Update.
            context.Contacts.Update(contact);
            int rowsAffected = await context.SaveChangesAsync();
            return rowsAffected > 0;
        }

        /// <summary>
        /// Deletes a contact from the database by its identifier (async).
        /// </summary>
        public async Task<bool> DeleteAsync(int id)
        {
            using var context = new AppDbContext();
            // As in Delete, inactive rows are still found and marked again.
            var contact = await context.Contacts.FindAsync(id);

            if (contact != null)
            {
                contact.IsActive = false;
                contact.UpdatedAt = DateTime.Now;
                int rowsAffected = await context.SaveChangesAsync();
                return rowsAffected > 0;
            }

            return false;
        }

        /// <summary>
        /// Searches for contacts by name, email, phone, or company (async).
        /// </summary>
        public async Task<List<Contact>> SearchAsync(string searchTerm)
        {
            using var context = new AppDbContext();
            // An empty or null term returns all active contacts that have any searchable field.
            var keyword = (searchTerm ?? "").ToLower();

            return await context.Contacts.Where(c => c.IsActive && ((c.FirstName != null && c.FirstName.ToLower().Contains(keyword)) ||
                            (c.LastName != null && c.LastName.ToLower().Contains(keyword)) ||
                            (c.Email != null && c.Email.ToLower().Contains(keyword)) ||
                            (c.Phone != null && c.Phone.Contains(keyword)) ||
                            (c.Company != null && c.Company.ToLower().Contains(keyword))))
                .OrderByDescending(c => c.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves all contacts from a specific company (async).
        /// </summary>
        public async Task<List<Contact>> GetByCompanyAsync(string company)
        {
            using var context = new AppDbContext();
            return await context.Contacts.Where(c => c.IsActive && c.Company == company)
                .OrderByDescending(c => c.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Retrieves all contacts that are marked as favorites (async).
        /// </summary>
        public async Task<List<Contact>> GetFavoritesAsync()
        {
            using var context = new AppDbContext();
            return await context.Contacts.Where(c => c.IsActive && c.IsFavorite)
                         .OrderByDescending(c => c.CreatedAt)
                         .ToListAsync();
        }

        /// <summary>
        /// Gets paged contacts (async).
        /// </summary>
        /// <param name="pageNumber">Page number (1-based)</param>
        /// <param name="pageSize">Number of contacts per page</param>
        public async Task<List<Contact>> GetPagedAsync(int pageNumber, int pageSize)
        {
            using var context = new AppDbContext();
            // Skip equals (pageNumber - 1) * pageSize; for example, page 1 with size 10 gives the
            // first ten.
            return await context.Contacts
            .Where(c => c.IsActive)
            .OrderByDescending(c => c.CreatedAt)
            .Skip((pageNumber - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();
        }

        /// <summary>
        /// Gets the total number of contacts (async).
        /// </summary>
        public async Task<int> GetCountAsync()
        {
            using var context = new AppDbContext();
            return await context.Contacts.CountAsync(c => c.IsActive);
        }

        /// <summary>
        /// Checks if an email address already exists in the database (async).
        /// </summary>
        public async Task<bool> EmailExistsAsync(string email)
        {
            using var context = new AppDbContext();
            // Soft-deleted contacts are ignored, so their addresses do not count as duplicates.
            return await context.Contacts.AnyAsync(c => c.IsActive && c.Email == email);
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No context is kept between calls, so there is nothing to dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // No managed resources to dispose
        }
    }
}
