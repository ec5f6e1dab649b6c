/*
 * Runs the console front end: it checks the database once, then loops over a numbered menu and
 * sends each choice to an async handler that works through the one ContactRepository created at
 * start-up. The connection check also creates the database when it is missing, and a failed check
 * ends the program before the menu appears. Each handler catches its own exceptions and reports
 * them through DisplayMessage, so bad input or a database error returns to the menu instead of
 * ending the loop. After every choice except exit, the program waits for a key and clears the
 * screen.
 */
using System;
using System.Linq;
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;

namespace ContactManagementSystem
{
    /// <summary>
    /// Main program entry point for Contact Management System
    /// </summary>
    partial class Program
    {
        /// <summary>
        /// Main entry point of the application
        /// </summary>
        /// <param name="args">Command line arguments</param>
        static async Task Main(string[] args)
        {
            Console.WriteLine("=== Contact Management System - Database Edition ===\n");

            // The using declaration disposes the repository when Main returns, both on the early
            // return after a failed check and after exit. Each repository call opens and closes
            // its own database context, so nothing stays connected between menu choices.
            using var repository = new ContactRepository();

            // Test database connection first
            if (!repository.TestConnection())
            {
                // TestConnection returns false both when creating the database throws and when the
                // connection itself fails, so this one message covers both cases.
                DisplayMessage("Failed to connect to database. Please check your connection string and ensure PostgreSQL is running.", MessageType.Error);
                return;
            }

            DisplayMessage("Database connection successful.", MessageType.Success);

            bool running = true;

            while (running)
            {
                ShowMenu();
                // The choice is compared as a whole string against the cases below; anything else
                // reaches the default branch.
                string choice = GetUserInput("Please select an option");

                switch (choice)
                {
                    case "1":
                        await AddNewContactAsync(repository);
                        break;
                    case "2":
                        await ViewAllContactsAsync(repository);
                        break;
                    case "3":
                        await SearchContactsAsync(repository);
                        break;
                    case "4":
                        await UpdateContactAsync(repository);
                        break;
                    case "5":
                        await DeleteContactAsync(repository);
                        break;
                    case "6":
                        await ViewContactDetailsAsync(repository);
                        break;
                    case "7":
                        await ViewFavoritesAsync(repository);
                        break;
                    case "8":
                        await ViewContactsByCompanyAsync(repository);
                        break;
                    case "9":
                        await ShowRepositoryStatisticsAsync(repository);
                        break;
                    case "0":
                        running = false;
                        DisplayMessage("Thank you for using Contact Management System!", MessageType.Info);
                        break;
                    default:
                        DisplayMessage("Invalid option. Please try again.", MessageType.Error);
                        break;
                }

                // Exit sets running to false, so the pause and screen clear are skipped and the
                // loop ends at once.
                if (running && choice != "0")
                {
                    Console.WriteLine("\nPress any key to continue...");
                    Console.ReadKey();
                    Console.Clear();
                }
            }
        }

        /// <summary>
        /// Displays the main menu options
        /// </summary>
        static void ShowMenu()
        {
            Console.WriteLine("=== MAIN MENU ===");
            Console.WriteLine("1. Add New Contact");
            Console.WriteLine("2. View All Contacts");
            Console.WriteLine("3. Search Contacts");
            Console.WriteLine("4. Update Contact");
            Console.WriteLine("5. Delete Contact");
            Console.WriteLine("6. View Contact Details");
            Console.WriteLine("7. View Favorites");
            Console.WriteLine("8. View Contacts by Company");
            Console.WriteLine("9. View Database Statistics");
            Console.WriteLine("0. Exit");
            Console.WriteLine();
        }

        /// <summary>
        /// Handles adding a new contact
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task AddNewContactAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Add New Contact ---");

            try
            {
                string firstName = GetUserInput("First Name");
                string lastName = GetUserInput("Last Name");
                string email = GetUserInput("Email");
                string phoneNumber = GetUserInput("Phone Number");
                // Address is read without allowEmpty, unlike the three fields after it, and is
                // stored as entered. Company, Job Title and Notes become null when left blank.
                string address = GetUserInput("Address");
                string company = GetUserInput("Company", allowEmpty: true);
                string jobTitle = GetUserInput("Job Title", allowEmpty: true);
                string notes = GetUserInput("Notes", allowEmpty: true);

                Console.Write("Mark as Favorite? (y/n): ");
                string favoriteInput = Console.ReadLine() ?? "";
                // Accepts 'y' or 'yes' in any letter case; anything else, including an empty line,
                // leaves the contact out of favorites.
                bool isFavorite = favoriteInput.ToLower() == "y" || favoriteInput.ToLower() == "yes";

                // The parameterless constructor already fills both dates, and the initializer sets
                // them again. Nothing here checks the input, because AddAsync calls Validate
                // before saving, and its ArgumentException lands in the catch below with its
                // message.
                var contact = new Contact
                {
                    FirstName = firstName,
                    LastName = lastName,
                    Email = email,
                    PhoneNumber = phoneNumber,
                    Address = address,
                    Company = string.IsNullOrWhiteSpace(company) ? null : company,
                    JobTitle = string.IsNullOrWhiteSpace(jobTitle) ? null : jobTitle,
                    Notes = string.IsNullOrWhiteSpace(notes) ? null : notes,
                    IsFavorite = isFavorite,
                    DateCreated = DateTime.UtcNow,
                    DateModified = DateTime.UtcNow
                };

                var addedContact = await repository.AddAsync(contact);
                // The Id shown here is the one the database generated during AddAsync.
                DisplayMessage($"Contact '{addedContact.GetFullName()}' added successfully with ID: {addedContact.Id}", MessageType.Success);
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error adding contact: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles viewing all contacts
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task ViewAllContactsAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- All Contacts ---");

            try
            {
                // Contacts come back ordered by last name, then first name, the same order used by
                // the search, favorites and company views.
                var contacts = await repository.GetAllAsync();

                if (!contacts.Any())
                {
                    DisplayMessage("No contacts found in database.", MessageType.Info);
                    return;
                }

                DisplayContactsTable(contacts);
                DisplayMessage($"Total contacts found: {contacts.Count}", MessageType.Info);
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error retrieving contacts: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles searching contacts
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task SearchContactsAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Search Contacts ---");
            // SearchAsync also matches the address, even though the prompt lists only name, email,
            // phone and company.
            string searchTerm = GetUserInput("Enter search term (name, email, phone, or company)");

            try
            {
                var results = await repository.SearchAsync(searchTerm);

                if (!results.Any())
                {
                    DisplayMessage("No contacts found matching your search criteria.", MessageType.Info);
                    return;
                }

                DisplayContactsTable(results);
                DisplayMessage($"Found {results.Count} contact(s) matching '{searchTerm}'", MessageType.Info);
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error searching contacts: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles updating a contact
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task UpdateContactAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Update Contact ---");

            try
            {
                int id = GetNumericInput("Enter Contact ID to update");
                // The contact is loaded through its own short-lived context, so the object edited
                // below is detached. UpdateAsync attaches it as modified and writes every column
                // back, not only the ones the user changed.
                var existingContact = await repository.GetByIdAsync(id);

                if (existingContact == null)
                {
                    DisplayMessage($"Contact with ID {id} not found.", MessageType.Error);
                    return;
                }

                Console.WriteLine($"\nUpdating: {existingContact.GetFullName()}");
                Console.WriteLine("Press Enter to keep current value, or enter new value:");

                // Each prompt shows the current value in brackets and passes that value along with
                // allowEmpty set to true; whatever comes back replaces the field.
                existingContact.FirstName = GetUserInput($"First Name [{existingContact.FirstName}]", existingContact.FirstName, true);
                existingContact.LastName = GetUserInput($"Last Name [{existingContact.LastName}]", existingContact.LastName, true);
                existingContact.Email = GetUserInput($"Email [{existingContact.Email}]", existingContact.Email, true);
                existingContact.PhoneNumber = GetUserInput($"Phone [{existingContact.PhoneNumber}]", existingContact.PhoneNumber, true);
                existingContact.Address = GetUserInput($"Address [{existingContact.Address}]", existingContact.Address, true);

                string company = GetUserInput($"Company [{existingContact.Company ?? "None"}]", existingContact.Company, true);
                // A blank or whitespace answer clears the optional field to null, the same form
                // AddNewContactAsync uses for an unset value.
                existingContact.Company = string.IsNullOrWhiteSpace(company) ? null : company;

                string jobTitle = GetUserInput($"Job Title [{existingContact.JobTitle ?? "None"}]", existingContact.JobTitle, true);
                existingContact.JobTitle = string.IsNullOrWhiteSpace(jobTitle) ? null : jobTitle;

                string notes = GetUserInput($"Notes [{existingContact.Notes ?? "None"}]", existingContact.Notes, true);
                existingContact.Notes = string.IsNullOrWhiteSpace(notes) ? null : notes;

                Console.Write($"Mark as Favorite? [{(existingContact.IsFavorite ? "Yes" : "No")}] (y/n/Enter to keep): ");
                string favoriteInput = Console.ReadLine() ?? "";

                // An empty answer keeps the current flag. Any other text sets it: 'y' or 'yes' in
                // any case makes the contact a favorite, and 'n', 'no' or anything else removes
                // it.
                if (!string.IsNullOrWhiteSpace(favoriteInput))
                {
                    existingContact.IsFavorite = favoriteInput.ToLower() == "y" || favoriteInput.ToLower() == "yes";
                }

                // Validate inside UpdateAsync refreshes DateModified again just before saving, so
                // the stored time comes from that later call.
                existingContact.UpdateModifiedDate();

                // False means the save reported no affected rows. Validation errors and database
                // failures throw instead and reach the catch below.
                bool success = await repository.UpdateAsync(existingContact);

                if (success)
                {
                    DisplayMessage("Contact updated successfully.", MessageType.Success);
                }
                else
                {
                    DisplayMessage("Failed to update contact.", MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error updating contact: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles deleting a contact
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task DeleteContactAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Delete Contact ---");

            try
            {
                int id = GetNumericInput("Enter Contact ID to delete");
                // This lookup only shows the user what will be removed. DeleteAsync finds the row
                // again by Id in its own context and returns false if the row is gone by then.
                var contact = await repository.GetByIdAsync(id);

                if (contact == null)
                {
                    DisplayMessage($"Contact with ID {id} not found.", MessageType.Error);
                    return;
                }

                Console.WriteLine($"Contact to delete: {contact.GetFullName()} ({contact.Email})");
                string confirmation = GetUserInput("Are you sure you want to delete this contact? (y/n)");

                // Only 'y' or 'yes', in any letter case, goes ahead; every other answer, including
                // an empty one, cancels without touching the database.
                if (confirmation.ToLower() != "y" && confirmation.ToLower() != "yes")
                {
                    DisplayMessage("Delete operation cancelled.", MessageType.Info);
                    return;
                }

                bool success = await repository.DeleteAsync(id);

                if (success)
                {
                    DisplayMessage("Contact deleted successfully.", MessageType.Success);
                }
                else
                {
                    DisplayMessage("Failed to delete contact.", MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error deleting contact: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles viewing detailed contact information
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task ViewContactDetailsAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Contact Details ---");

            try
            {
                int id = GetNumericInput("Enter Contact ID");
                var contact = await repository.GetByIdAsync(id);

                if (contact == null)
                {
                    DisplayMessage($"Contact with ID {id} not found.", MessageType.Error);
                    return;
                }

                Console.WriteLine();
                contact.DisplayInfo();

                // Both dates were set from UtcNow and are printed as loaded, with no conversion to
                // local time, unlike the report time in the statistics view.
                Console.WriteLine($"  Date Created: {contact.DateCreated:yyyy-MM-dd HH:mm:ss}");
                Console.WriteLine($"  Last Modified: {contact.DateModified:yyyy-MM-dd HH:mm:ss}");
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error retrieving contact details: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles viewing favorite contacts
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task ViewFavoritesAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Favorite Contacts ---");

            try
            {
                var favorites = await repository.GetFavoritesAsync();

                if (!favorites.Any())
                {
                    DisplayMessage("No favorite contacts found.", MessageType.Info);
                    return;
                }

                DisplayContactsTable(favorites);
                DisplayMessage($"Found {favorites.Count} favorite contact(s)", MessageType.Info);
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error retrieving favorite contacts: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Handles viewing contacts by company
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task ViewContactsByCompanyAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Contacts by Company ---");
            // GetByCompanyAsync matches by substring, so 'Ac' finds contacts at 'Acme'. Contacts
            // with no company are never included.
            string company = GetUserInput("Enter company name");

            try
            {
                var contacts = await repository.GetByCompanyAsync(company);

                if (!contacts.Any())
                {
                    DisplayMessage($"No contacts found for company '{company}'.", MessageType.Info);
                    return;
                }

                DisplayContactsTable(contacts);
                DisplayMessage($"Found {contacts.Count} contact(s) at {company}", MessageType.Info);
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error retrieving contacts by company: {ex.Message}", MessageType.Error);
            }
        }

        /// <summary>
        /// Shows repository statistics and information
        /// </summary>
        /// <param name="repository">The contact repository</param>
        static async Task ShowRepositoryStatisticsAsync(ContactRepository repository)
        {
            Console.WriteLine("\n--- Database Statistics ---");

            try
            {
                // The count, the favorites and the full list come from three separate queries,
                // each with its own context, so the figures can disagree if the table changes
                // between them.
                int totalContacts = await repository.GetCountAsync();
                var favorites = await repository.GetFavoritesAsync();
                var allContacts = await repository.GetAllAsync();
                // Companies are counted in memory as distinct exact strings, so 'Acme' and 'acme'
                // count as two. With companies 'Acme', 'Acme', 'Beta' and one null, this gives 2
                // companies, 3 contacts with a company and 1 without.
                var companies = allContacts.Where(c => !string.IsNullOrEmpty(c.Company))
                                          .Select(c => c.Company)
                                          .Distinct()
                                          .Count();

                Console.WriteLine($"Total Contacts: {totalContacts}");
                Console.WriteLine($"Favorite Contacts: {favorites.Count}");
                Console.WriteLine($"Companies: {companies}");
                // An empty company string counts as missing here, matching the filter used for the
                // distinct company count above.
                Console.WriteLine($"Contacts with Assigned Company: {allContacts.Count(c => !string.IsNullOrEmpty(c.Company))}");
                Console.WriteLine($"Contacts without Assigned Company: {allContacts.Count(c => string.IsNullOrEmpty(c.Company))}");
                // Printed whenever the queries above succeed; a failure skips it through the
                // catch.
                Console.WriteLine($"Database Status: Connected");
                // Uses local time, while the contact dates are stored in UTC.
                Console.WriteLine($"Report Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            }
            catch (Exception ex)
            {
                DisplayMessage($"Error retrieving statistics: {ex.Message}", MessageType.Error);
            }
        }
    }
}
