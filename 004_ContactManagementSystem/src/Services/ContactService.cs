using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ContactManagementSystem.Models;
using ContactManagementSystem.Data;
using ContactManagementSystem.Data.Repositories;

namespace ContactManagementSystem.Services
{
    /// <summary>
    /// Service layer for managing contact operations and business logic
    /// </summary>
    public class ContactService : IDisposable
    {
        private readonly IContactRepository _repository;
        private bool _disposed = false;

        /// <summary>
        /// Initializes a new instance of the ContactService class
        /// </summary>
        /// <param name="repository">The contact repository implementation</param>
        public ContactService(IContactRepository repository)
        {
            // Fails at construction so that no method later has to handle a missing repository.
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Initializes a new instance over a ContactRepository on the given database context
        /// </summary>
        /// <param name="context">Database context to use</param>
        public ContactService(ApplicationDbContext context) : this(new ContactRepository(context))
        {
        }

        /// <summary>
        /// Retrieves all contacts from the database
        /// </summary>
        /// <returns>List of all contacts</returns>
        public async Task<List<Contact>> GetAllContactsAsync()
        {
            return await _repository.GetAllAsync();
        }

        /// <summary>
        /// Retrieves a specific contact by their ID
        /// </summary>
        /// <param name="id">The unique identifier of the contact</param>
        /// <returns>The contact if found, null otherwise</returns>
        public async Task<Contact?> GetContactByIdAsync(int id)
        {
            // Ids are taken to start at 1, so zero and negative ids are refused before any
            // database call.
            if (id <= 0)
                throw new ArgumentException("Contact ID must be greater than 0", nameof(id));

            return await _repository.GetByIdAsync(id);
        }

        /// <summary>
        /// Creates a new contact in the database
        /// </summary>
        /// <param name="contact">The contact to create</param>
        /// <returns>The created contact with assigned ID</returns>
        /// <exception cref="ArgumentNullException">Thrown when contact is null</exception>
        /// <exception cref="ArgumentException">Thrown when contact data is invalid</exception>
        /// <exception cref="InvalidOperationException">Thrown when email already exists</exception>
        public async Task<Contact> CreateContactAsync(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            // Validate required fields
            if (string.IsNullOrWhiteSpace(contact.FirstName))
                throw new ArgumentException("First name is required.", nameof(contact.FirstName));
            
            if (string.IsNullOrWhiteSpace(contact.LastName))
                throw new ArgumentException("Last name is required.", nameof(contact.LastName));
            
            if (string.IsNullOrWhiteSpace(contact.Email))
                throw new ArgumentException("Email is required.", nameof(contact.Email));
            
            if (string.IsNullOrWhiteSpace(contact.PhoneNumber))
                throw new ArgumentException("Phone number is required.", nameof(contact.PhoneNumber));

            // Check if email already exists
            if (await _repository.EmailExistsAsync(contact.Email))
                throw new InvalidOperationException($"Email address already exists: '{contact.Email}'");

            return await _repository.AddAsync(contact);
        }

        /// <summary>
        /// Updates an existing contact
        /// </summary>
        /// <param name="contact">The contact with updated information</param>
        /// <returns>True if update was successful</returns>
        /// <exception cref="ArgumentNullException">Thrown when contact is null</exception>
        /// <exception cref="ArgumentException">Thrown when contact data is invalid</exception>
        /// <exception cref="InvalidOperationException">Thrown when contact not found</exception>
        public async Task<bool> UpdateContactAsync(Contact contact)
        {
            if (contact == null)
                throw new ArgumentNullException(nameof(contact));

            if (contact.Id <= 0)
                throw new ArgumentException("Contact ID must be greater than 0", nameof(contact.Id));

            // Check if contact exists
            var existing = await _repository.GetByIdAsync(contact.Id);
            if (existing == null)
                throw new InvalidOperationException($"Contact with ID {contact.Id} was not found");

            // The same required fields as CreateContactAsync
            if (!ValidateContact(contact))
                throw new ArgumentException("First name, last name, email and phone number are required.", nameof(contact));

            return await _repository.UpdateAsync(contact);
        }

        /// <summary>
        /// Deletes a contact from the database
        /// </summary>
        /// <param name="id">The ID of the contact to delete</param>
        /// <returns>True if deletion was successful, false if contact not found</returns>
        public async Task<bool> DeleteContactAsync(int id)
        {
            if (id <= 0)
                throw new ArgumentException("Contact ID must be greater than 0", nameof(id));

            var existing = await _repository.GetByIdAsync(id);
            // A missing contact gives false, while update and toggle throw
            // InvalidOperationException for the same case.
            if (existing == null)
                return false;

            return await _repository.DeleteAsync(id);
        }

        /// <summary>
        /// Searches contacts by name, email, phone, or company
        /// </summary>
        /// <param name="searchTerm">The search term</param>
        /// <returns>List of matching contacts</returns>
        public async Task<List<Contact>> SearchContactsAsync(string searchTerm)
        {
            // A blank or null term returns an empty list without querying, not every contact.
            if (string.IsNullOrWhiteSpace(searchTerm))
                return new List<Contact>();

            return await _repository.SearchAsync(searchTerm);
        }

        /// <summary>
        /// Retrieves all favorite contacts
        /// </summary>
        /// <returns>List of favorite contacts</returns>
        public async Task<List<Contact>> GetFavoriteContactsAsync()
        {
            return await _repository.GetFavoritesAsync();
        }

        /// <summary>
        /// Retrieves contacts by company name
        /// </summary>
        /// <param name="company">The company name</param>
        /// <returns>List of contacts from the specified company</returns>
        public async Task<List<Contact>> GetContactsByCompanyAsync(string company)
        {
            if (string.IsNullOrWhiteSpace(company))
                throw new ArgumentException("Company name cannot be empty", nameof(company));

            return await _repository.GetByCompanyAsync(company);
        }

        /// <summary>
        /// Toggles the favorite status of a contact
        /// </summary>
        /// <param name="id">The contact ID</param>
        /// <returns>True if toggle was successful</returns>
        public async Task<bool> ToggleFavoriteAsync(int id)
        {
            if (id <= 0)
                throw new ArgumentException("Contact ID must be greater than 0", nameof(id));

            var contact = await _repository.GetByIdAsync(id);
            if (contact == null)
                throw new InvalidOperationException($"Contact with ID {id} not found");

            // The toggle reads the stored value and flips it, so a second call restores the
            // original state.
            contact.IsFavorite = !contact.IsFavorite;
            return await _repository.UpdateAsync(contact);
        }

        /// <summary>
        /// Gets the total count of contacts
        /// </summary>
        /// <returns>Total number of contacts</returns>
        public async Task<int> GetContactCountAsync()
        {
            return await _repository.GetCountAsync();
        }

        /// <summary>
        /// Validates contact data
        /// </summary>
        /// <param name="contact">The contact to validate</param>
        /// <returns>True if contact is valid</returns>
        public bool ValidateContact(Contact contact)
        {
            if (contact == null)
                return false;

            if (string.IsNullOrWhiteSpace(contact.FirstName))
                return false;

            if (string.IsNullOrWhiteSpace(contact.LastName))
                return false;

            if (string.IsNullOrWhiteSpace(contact.Email))
                return false;

            if (string.IsNullOrWhiteSpace(contact.PhoneNumber))
                return false;

            return true;
        }

        /// <summary>
        /// Releases the resources used by the service
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the service
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing, so the repository is disposed at
            // most once.
            if (!_disposed)
            {
                if (disposing)
                {
                    // The service owns the repository it was given and disposes it, so a caller
                    // must not use that repository after disposing the service.
                    _repository?.Dispose();
                }
                _disposed = true;
            }
        }
    }
}
