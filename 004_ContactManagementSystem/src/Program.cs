/*
 * Runs a console demo against the contact database: Main first makes sure the schema exists, then
 * prints a banner, then runs one filtered LINQ query over contacts and their notes. Each query
 * helper opens its own ApplicationDbContext in a using scope, so helpers share no tracked entities
 * or connections. The other helpers show other ways to read the data: loading contacts with their
 * notes, walking ContactRepository through read, add, update and lookup steps, and checking the
 * connection before listing contacts. Apart from schema creation in Main, only the repository
 * walkthrough changes data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ContactManagementSystem.Data;
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;

namespace ContactManagementSystem
{
    class Program
    {
        /// <summary>
        /// Schema creation is awaited and its context disposed before any query runs, so the later
        /// helpers can assume the tables exist; each step is awaited in turn, so the banner always
        /// prints before the query output.
        /// </summary>
        static async Task Main(string[] args)
        {
            // Creates the database and its two tables when they are missing
            using (var context = new ApplicationDbContext()) await context.Database.EnsureCreatedAsync();
            //Header
            await MyHeader();
            // Only the advanced query runs from Main; calling another helper here changes which
            // demo is printed.
            await AdvancedComplexQuery();
        }

        // Retrieves all contacts alongside their related notes and prints
        // each note's category and content.
        private static async Task GetAllContactsWithNotes()
        {
            Console.WriteLine("Get All Contacts with Notes\n");
            // A fresh context starts with an empty change tracker, so Include(c => c.Notes) fills
            // each contact's Notes from the database as part of the same query.
            using var context = new ApplicationDbContext();
            //Will always query newly the DB 
            var contacts = await context.Contacts
                .Include(c => c.Notes)
                .ToListAsync();
            Console.WriteLine($"Found {contacts.Count} contacts\n");
            foreach (var c in contacts)
            {
                Console.WriteLine($"{c.FirstName} {c.LastName}");
                // The null-conditional fallback prints 0 if Notes was left null instead of
                // throwing; the Any check below guards the inner loop the same way.
                Console.WriteLine($"  Notes: {c.Notes?.Count ?? 0}");

                if (c.Notes != null && c.Notes.Any())
                {
                    foreach (var note in c.Notes)
                    {
                        Console.WriteLine($"    - [{note.Category}] {note.Content}");
                    }
                }
                Console.WriteLine();
            }
        }

        // complex query that combines multiple operators or
        // includes multiple where statements
        private static async Task AdvancedComplexQuery()
        {
            Console.WriteLine("ADVANCED QUERY: Multi-filter with LINQ operations\n");
            using var context = new ApplicationDbContext();

            // The query is only composed here; nothing runs until ToListAsync. The filtered
            // Include limits loaded notes to Project and Business, but the Count and Max in Where
            // and OrderByDescending become subqueries over all of a contact's notes. So a favorite
            // Tech Corp contact with one Project note and one Personal note still passes the >= 2
            // test.
            var complexQuery = context.Contacts
                .Include(c => c.Notes.Where(n => n.Category == "Project" || n.Category == "Business"))
                .Where(c => c.IsFavorite == true)           // if Contacts is prefiltered - business rule
                .Where(c => c.Company == "Tech Corp")
                .Where(c => c.Notes.Count >= 2)             // im looking for at least 2 notes on favorite business contacts
                .OrderByDescending(c => c.Notes.Max(n => n.DateCreated));

            //anonymous object projection
            var results = await complexQuery
                .Select(c => new 
                { 
                    ContactName = c.FirstName + " " + c.LastName, 
                    c.Company, 
                    c.Email,
                    TotalNotes = c.Notes.Count,
                    RelevantNotes = c.Notes.Where(n => n.Category == "Project" || n.Category == "Business")
                                .OrderByDescending(n => n.DateCreated)
                                .ToList(),
                    MostRecentNoteDate = c.Notes.Max(n => n.DateCreated)
                })
                .ToListAsync();

            Console.WriteLine($"Found {results.Count} matching contact(s)\n");

            foreach (var result in results)
            {
                Console.WriteLine($"Contact: {result.ContactName}");
                Console.WriteLine($"Company: {result.Company}");
                Console.WriteLine($"Email: {result.Email}");
                // TotalNotes counts every note, while RelevantNotes reapplies the category filter.
                // A contact with Project, Business and Personal notes therefore prints Total
                // Notes: 3 and Relevant Notes (2).
                Console.WriteLine($"Total Notes: {result.TotalNotes}");
                // The Where clause keeps only contacts with at least two notes, so Max always has
                // dates to work over here.
                Console.WriteLine($"Most Recent Note: {result.MostRecentNoteDate:yyyy-MM-dd}");
                Console.WriteLine($"Relevant Notes ({result.RelevantNotes.Count}):");
                
                foreach (var note in result.RelevantNotes)
                {
                    Console.WriteLine($"  [{note.Category}] {note.DateCreated:yyyy-MM-dd}");
                    // Math.Min caps the length so Substring never reads past the end. A
                    // 25-character note prints whole, and a 200-character note prints its first 60
                    // characters; the ellipsis is appended either way.
                    Console.WriteLine($"  {note.Content.Substring(0, Math.Min(60, note.Content.Length))}...");
                }
                Console.WriteLine();
            }
        }

        //Parent - child data access 
        private static async Task DemoRepository()
        {
            // The using declaration disposes the repository when the method exits, after the
            // try/catch finishes, so every step below shares one repository instance.
            using var repository = new ContactRepository();

            // The steps depend on their order: the update and the lookup both use the Id that
            // AddAsync gives the added contact. Any exception skips the remaining steps and
            // reaches the catch below, which prints only its message.
            try
            {
                // Test 1: Get all
                Console.WriteLine("1. Getting all contacts...");
                var contacts = await repository.GetAllAsync();
                Console.WriteLine($"   Found {contacts.Count} contacts\n");

                // Test 2: Get favorites
                Console.WriteLine("2. Getting favorite contacts...");
                var favorites = await repository.GetFavoritesAsync();
                Console.WriteLine($"   Found {favorites.Count} favorites:");
                foreach (var fav in favorites)
                {
                    Console.WriteLine($"   - {fav.FirstName} {fav.LastName}");
                }
                Console.WriteLine();

                // Test 3: Search
                Console.WriteLine("3. Searching for 'Tech'...");
                var searchResults = await repository.SearchAsync("Tech");
                Console.WriteLine($"   Found {searchResults.Count} matches:");
                foreach (var result in searchResults)
                {
                    Console.WriteLine($"   - {result.FirstName} {result.LastName} - {result.Company}");
                }
                Console.WriteLine();

                // Test 4: Add new contact
                Console.WriteLine("4. Adding new contact...");
                var newContact = new Contact
                {
                    FirstName = "Test",
                    LastName = "User",
                    Email = "test2.user@example.com",
                    PhoneNumber = "5155559999",
                    Company = "Test Corp",
                    IsFavorite = false
                };
                var added = await repository.AddAsync(newContact);
                Console.WriteLine($"   Added: {added.FirstName} {added.LastName} (ID: {added.Id})\n");

                // Test 5: Update
                Console.WriteLine("5. Updating contact...");
                // The object returned by AddAsync is changed and passed back, so the update
                // targets the row just inserted.
                added.IsFavorite = true;
                added.Company = "Updated Corp";
                bool updated = await repository.UpdateAsync(added);
                Console.WriteLine($"   Updated: {updated}\n");

                // Test 6: Get by ID
                Console.WriteLine("6. Getting contact by ID...");
                var retrieved = await repository.GetByIdAsync(added.Id);
                // If the update in step 5 was stored, this lookup prints Updated Corp and True.
                Console.WriteLine($"   Retrieved: {retrieved.FirstName} {retrieved.LastName}");
                Console.WriteLine($"   Company: {retrieved.Company}");
                Console.WriteLine($"   Favorite: {retrieved.IsFavorite}\n");

                Console.WriteLine("✓ All repository tests completed!");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"\n✗ Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns an already completed task.
        /// </summary>
        private static async Task MyHeader()
        {
            try
            {
                Console.WriteLine("===========================================");
                Console.WriteLine("  Contact Management System - Day 3 Test");
                Console.WriteLine("===========================================\n");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        // Test database connection and query contacts
        private static async Task TestDatabaseConnection()
        {
            //using statement. This automatically calls context.Dispose() to free up
            //resources when finished.
            try
            {
                using (var context = new ApplicationDbContext())
                {
                    Console.WriteLine("Testing database connection...");

                    // Test if we can connect to the database
                    bool canConnect = await context.Database.CanConnectAsync();

                    // A failed connection check returns right away; leaving the using block still
                    // disposes the context.
                    if (canConnect)
                    {
                        Console.WriteLine("✓ Database connection successful!\n");
                    }
                    else
                    {
                        Console.WriteLine("✗ Cannot connect to database\n");
                        return;
                    }

                    // Query all contacts  
                    Console.WriteLine("Running queries...\n");

                    // The count and the full list are two separate database round trips, so the
                    // two printed numbers can differ if rows change in between.
                    int totalContacts = await context.Contacts.CountAsync();
                    Console.WriteLine($"✓ Total contacts in database: {totalContacts}");

                    var contacts = await context.Contacts.ToListAsync();
                    Console.WriteLine($"✓ Retrieved {contacts.Count} contact(s)\n");

                    // Display contacts
                    if (contacts.Any())
                    {
                        Console.WriteLine("Contact List:");
                        Console.WriteLine(new string('-', 80));
                        // Negative alignment widths left-align the columns in 5, 15, 15, 30 and 10
                        // characters. Longer values are not cut and push the later columns to the
                        // right.
                        Console.WriteLine("{0,-5} {1,-15} {2,-15} {3,-30} {4,-10}",
                            "ID", "First Name", "Last Name", "Email", "Favorite");
                        Console.WriteLine(new string('-', 80));

                        foreach (var contact in contacts)
                        {
                            Console.WriteLine("{0,-5} {1,-15} {2,-15} {3,-30} {4,-10}",
                                contact.Id,
                                contact.FirstName,
                                contact.LastName,
                                contact.Email,
                                contact.IsFavorite ? "Yes" : "No");
                        }

                        Console.WriteLine(new string('-', 80));
                    }
                    else
                    {
                        Console.WriteLine("No contacts found in database.");
                    }

                    // Query favorite contacts
                    Console.WriteLine();
                    // The IsFavorite filter is translated to SQL, so only favorite rows are loaded
                    // rather than filtering the list already in memory.
                    var favoriteContacts = await context.Contacts
                        .Where(c => c.IsFavorite)
                        .ToListAsync();

                    Console.WriteLine($"✓ Favorite contacts: {favoriteContacts.Count}");
                    if (favoriteContacts.Any())
                    {
                        foreach (var contact in favoriteContacts)
                        {
                            Console.WriteLine($"  - {contact.FirstName} {contact.LastName} ({contact.Company})");
                        }
                    }
                }
            }
            catch(ArgumentException ae)
            {
                // ArgumentException has to be caught before the general Exception handler. This
                // branch prints only the message, without the error prefix.
                Console.WriteLine(ae.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"\n✗ Error occurred:");
                Console.WriteLine($"  Message: {ex.Message}");
            }
        }

    }
}
