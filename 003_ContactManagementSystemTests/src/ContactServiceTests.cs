/*
 * Exercises ContactService against Entity Framework Core's in-memory provider, with NUnit tests
 * for its read, create, update, delete, search, favorite, validation and count methods. Each test
 * builds options with its own database name. It seeds rows through one ContactDbContext, disposes
 * it, and then builds the service on a second context over the same named store. The service
 * therefore reads saved data rather than entities still tracked by the seeding context. Failure
 * cases check both the exception type and a fragment of its message, which ties these tests to the
 * exact wording the service produces.
 */
using ContactManagementSystem.Data;
using ContactManagementSystem.Models;
using ContactManagementSystem.Services;
using Microsoft.EntityFrameworkCore;
using Moq;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ContactManagementSystem.Tests
{
    /// <summary>
    /// The fixture keeps no fields, so tests can share state only through in-memory database names.
    /// Each test picks a name no other test uses, which keeps its rows apart from every other test.
    /// </summary>
    [TestFixture]
    public class ContactServiceTests
    {
        /// <summary>
        /// Left empty because every test creates its own options, contexts and service inline, so
        /// there is nothing common to prepare here.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            // Setup που τρέχει πριν από κάθε test
        }

        /// <summary>
        /// Also empty: each test's using blocks dispose its contexts, and the named in-memory
        /// stores are not removed. That is why every test needs a database name that no other test
        /// reuses.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            // Cleanup που τρέχει μετά από κάθε test
        }

        // ================== GetAllContactsAsync Tests ==================

        [Test]
        public async Task GetAllContactsAsync_ReturnsAllContacts()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetAllContactsDb")
                .Options;

            // Seeding happens in its own context, which is disposed before the act step, so the
            // service later sees only what SaveChangesAsync wrote to the store.
            using (var context = new ContactDbContext(options))
            {
                // Three rows with distinct emails; the act step expects exactly these three back,
                // so adding a seed row here means changing the expected count below.
                context.Contacts.AddRange(
                    new Contact { FirstName = "John", LastName = "Doe", Email = "john@test.com", PhoneNumber = "123456" },
                    new Contact { FirstName = "Jane", LastName = "Smith", Email = "jane@test.com", PhoneNumber = "789012" },
                    new Contact { FirstName = "Bob", LastName = "Johnson", Email = "bob@test.com", PhoneNumber = "345678" }
                );
                // Without this save, the added rows would exist only in this context's change
                // tracker, and the second context would find an empty store.
                await context.SaveChangesAsync();
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // A fresh context has nothing tracked yet, so GetAllContactsAsync has to fetch the
                // rows saved above from the store.
                var service = new ContactService(context);
                var result = await service.GetAllContactsAsync();

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(3));
            }
        }

        /// <summary>
        /// No seeding at all: the named store starts empty, so the service is expected to return an
        /// empty, non-null collection rather than null.
        /// </summary>
        [Test]
        public async Task GetAllContactsAsync_WhenNoContacts_ReturnsEmptyList()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetAllContactsEmptyDb")
                .Options;

            // Act
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var result = await service.GetAllContactsAsync();

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(0));
            }
        }

        // ================== GetContactByIdAsync Tests ==================

        [Test]
        public async Task GetContactByIdAsync_ValidId_ReturnsContact()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetContactByIdDb")
                .Options;

            // Holds the key the store assigned, carried from the seeding context into the act
            // context.
            int contactId;
            using (var context = new ContactDbContext(options))
            {
                var contact = new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "123456"
                };
                context.Contacts.Add(contact);
                await context.SaveChangesAsync();
                // Read only after SaveChangesAsync, once the provider has given the entity its
                // key, so the test does not depend on which value the provider generates.
                contactId = contact.Id;
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // Built on a second context, so the lookup must go to the store rather than return
                // the instance tracked by the seeding context.
                var service = new ContactService(context);
                var result = await service.GetContactByIdAsync(contactId);

                // Assert
                Assert.That(result, Is.Not.Null);
                // Id and both name fields are compared to show that the requested row came back
                // with its saved values, not merely some row.
                Assert.That(result.Id, Is.EqualTo(contactId));
                Assert.That(result.FirstName, Is.EqualTo("John"));
                Assert.That(result.LastName, Is.EqualTo("Doe"));
            }
        }

        /// <summary>
        /// Nothing is seeded, so 999 cannot match any row. A missing positive id is expected to
        /// give null rather than throw, unlike the zero and negative cases below.
        /// </summary>
        [Test]
        public async Task GetContactByIdAsync_InvalidId_ReturnsNull()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetContactByIdInvalidDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act
                var result = await service.GetContactByIdAsync(999);

                // Assert
                Assert.That(result, Is.Null);
            }
        }

        /// <summary>
        /// The method is void rather than async Task because Assert.ThrowsAsync waits for the
        /// delegate itself and returns the caught exception for the message check.
        /// </summary>
        [Test]
        public void GetContactByIdAsync_ZeroId_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetContactByIdZeroDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act & Assert
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.GetContactByIdAsync(0));

                // The message is matched by substring, so the exception may carry extra text such
                // as a parameter suffix, but this exact phrase must stay.
                Assert.That(ex.Message, Does.Contain("Contact ID must be greater than 0"));
            }
        }

        /// <summary>
        /// Together with the zero case, this pins the accepted range to ids of 1 and above: both 0
        /// and -1 must give ArgumentException with the same message.
        /// </summary>
        [Test]
        public void GetContactByIdAsync_NegativeId_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetContactByIdNegativeDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act & Assert
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.GetContactByIdAsync(-1));

                Assert.That(ex.Message, Does.Contain("Contact ID must be greater than 0"));
            }
        }

        // ================== CreateContactAsync Tests ==================

        [Test]
        public async Task CreateContactAsync_ValidContact_ReturnsCreatedContact()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactDb")
                .Options;

            // Built outside any context with all four required fields filled, so it passes every
            // required-field check exercised by the failure tests below.
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = "555-123-4567"
            };

            // Act
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                // The returned object is checked rather than re-read from the store, so these
                // asserts show what CreateContactAsync hands back to its caller.
                var result = await service.CreateContactAsync(contact);

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.FirstName, Is.EqualTo("John"));
                Assert.That(result.LastName, Is.EqualTo("Doe"));
                Assert.That(result.Email, Is.EqualTo("john@test.com"));
                // The contact above never sets DateCreated, so a non-default value shows the
                // service stamps it during creation.
                Assert.That(result.DateCreated, Is.Not.EqualTo(default(DateTime)));
            }
        }

        /// <summary>
        /// Assert.ThrowsAsync demands the exact exception type, so a plain ArgumentException would
        /// fail this test even though ArgumentNullException derives from it.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullContact_ThrowsArgumentNullException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactNullDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act & Assert
                Assert.ThrowsAsync<ArgumentNullException>(async () =>
                    await service.CreateContactAsync(null));
            }
        }

        /// <summary>
        /// Each required-field test leaves exactly one field blank and fills the rest, so the
        /// message fragment identifies which check fired.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyFirstName_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactEmptyFirstNameDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "",
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                // The empty string is rejected with the same message as null in the next test, so
                // the service must treat both as a missing first name.
                Assert.That(ex.Message, Does.Contain("First name is required."));
            }
        }

        /// <summary>
        /// Pairs with the empty first-name case. Null must give exactly ArgumentException with the
        /// same message, not a NullReferenceException or an ArgumentNullException.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullFirstName_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactNullFirstNameDb")
                .Options;

            var contact = new Contact
            {
                FirstName = null,
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("First name is required."));
            }
        }

        /// <summary>
        /// Last name follows the same null-or-empty rule as first name. The first name here is
        /// valid, so only the last-name check can fail.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyLastName_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactEmptyLastNameDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = "",
                Email = "john@test.com",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Last name is required."));
            }
        }

        /// <summary>
        /// A null last name expects the same message as the empty case, mirroring the first-name
        /// pair.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullLastName_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactNullLastNameDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = null,
                Email = "john@test.com",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Last name is required."));
            }
        }

        /// <summary>
        /// Email is left empty while the names and phone are valid. The phrase checked here is the
        /// required-field message, distinct from the duplicate-email message tested later.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyEmail_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactEmptyEmailDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Email is required."));
            }
        }

        /// <summary>
        /// A null email gives the same message as the empty one, so both count as a missing
        /// address.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullEmail_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactNullEmailDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = null,
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Email is required."));
            }
        }

        /// <summary>
        /// Phone number is the fourth required field, and an empty value is rejected with its own
        /// message.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyPhoneNumber_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactEmptyPhoneNumberDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = ""
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Phone number is required."));
            }
        }

        /// <summary>
        /// A null phone number gives the same message as an empty one. With the cases before it,
        /// each of the four fields is now covered for both null and empty.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullPhoneNumber_ThrowsArgumentException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactNullPhoneNumberDb")
                .Options;

            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = null
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                    await service.CreateContactAsync(contact));
                Assert.That(ex.Message, Does.Contain("Phone number is required."));
            }
        }

        /// <summary>
        /// Seeds one contact, then tries to create another with the same email.
        /// InvalidOperationException is expected, which keeps a data conflict apart from the
        /// ArgumentException used for bad input.
        /// </summary>
        [Test]
        public void CreateContactAsync_DuplicateEmail_ThrowsInvalidOperationException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "CreateContactDuplicateDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                // Seeded with synchronous SaveChanges because this test method is void; the rows
                // reach the store just as with the awaited form used elsewhere.
                context.Contacts.Add(new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "1234567890"
                });
                context.SaveChanges();
            }

            // Every field except Email differs from the seeded row, and that email is
            // character-for-character identical, so the repeated address is the only possible
            // reason to refuse it.
            var newContact = new Contact
            {
                FirstName = "Jane",
                LastName = "Smith",
                Email = "john@test.com", // duplicate email
                PhoneNumber = "9876543210"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var ex = Assert.ThrowsAsync<InvalidOperationException>(async () =>
                    await service.CreateContactAsync(newContact));
                Assert.That(ex.Message, Does.Contain("Email address already exists"));
            }
        }

        // ================== UpdateContactAsync Tests ==================

        [Test]
        public async Task UpdateContactAsync_ValidContact_ReturnsTrue()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "UpdateContactDb")
                .Options;

            int contactId;
            using (var context = new ContactDbContext(options))
            {
                var contact = new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "123456"
                };
                context.Contacts.Add(contact);
                await context.SaveChangesAsync();
                // Key of the seeded row, reused below as the Id of a separate, untracked object in
                // the act step.
                contactId = contact.Id;
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // A fresh context with nothing tracked, so the service must locate the stored row
                // for this Id itself.
                var service = new ContactService(context);
                // A new instance carrying the stored row's Id with a changed first name, email and
                // phone; only the last name matches the stored values.
                var updateContact = new Contact
                {
                    Id = contactId,
                    FirstName = "Jonathan",
                    LastName = "Doe",
                    Email = "jonathan@test.com",
                    PhoneNumber = "9999999999"
                };
                var result = await service.UpdateContactAsync(updateContact);

                // Assert
                Assert.That(result, Is.True);
                // FindAsync checks this context's tracked entities before the store, so the values
                // read here are the ones the service left in this context.
                var updated = await context.Contacts.FindAsync(contactId);
                Assert.That(updated.FirstName, Is.EqualTo("Jonathan"));
                Assert.That(updated.Email, Is.EqualTo("jonathan@test.com"));
                // The update input never sets DateModified, so a non-null value shows the service
                // stamps it on update.
                Assert.That(updated.DateModified, Is.Not.Null);
            }
        }

        /// <summary>
        /// Id 999 against an empty store. GetContactByIdAsync returns null for a missing row, but
        /// an update of a missing row is expected to throw.
        /// </summary>
        [Test]
        public void UpdateContactAsync_ContactNotFound_ThrowsInvalidOperationException()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "UpdateContactNotFoundDb")
                .Options;

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var contact = new Contact
                {
                    Id = 999,
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "123456"
                };

                var ex = Assert.ThrowsAsync<InvalidOperationException>(async () =>
                    await service.UpdateContactAsync(contact));
                // The message must embed the requested Id, so changing how the service words or
                // formats it breaks this assert.
                Assert.That(ex.Message, Does.Contain("Contact with ID 999 was not found"));
            }
        }

        // ================== DeleteContactAsync Tests ==================

        [Test]
        public async Task DeleteContactAsync_ExistingContact_ReturnsTrue()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "DeleteContactDb")
                .Options;

            int contactId;
            using (var context = new ContactDbContext(options))
            {
                var contact = new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "123456"
                };
                context.Contacts.Add(contact);
                await context.SaveChangesAsync();
                // Key read after saving, so the delete below targets the seeded row.
                contactId = contact.Id;
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // A fresh context, so the row to delete has to be found in the store rather than
                // among tracked entities.
                var service = new ContactService(context);
                var result = await service.DeleteContactAsync(contactId);

                // Assert
                Assert.That(result, Is.True);
                // Null here means the row is neither tracked by this context nor present in the
                // store, because FindAsync consults both.
                var deleted = await context.Contacts.FindAsync(contactId);
                Assert.That(deleted, Is.Null);
            }
        }

        /// <summary>
        /// A missing row for delete is expected to return false rather than throw, which differs
        /// from how UpdateContactAsync treats a missing Id.
        /// </summary>
        [Test]
        public async Task DeleteContactAsync_NonExistingContact_ReturnsFalse()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "DeleteContactNotFoundDb")
                .Options;

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var result = await service.DeleteContactAsync(999);
                Assert.That(result, Is.False);
            }
        }

        // ================== SearchContactsAsync Tests ==================

        [Test]
        public async Task SearchContactsAsync_ValidTerm_ReturnsMatchingContacts()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "SearchContactsDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                context.Contacts.AddRange(
                    new Contact { FirstName = "John", LastName = "Doe", Email = "john@test.com", PhoneNumber = "111" },
                    new Contact { FirstName = "Jane", LastName = "Smith", Email = "jane@test.com", PhoneNumber = "222" },
                    new Contact { FirstName = "Johnny", LastName = "Walker", Email = "johnny@test.com", PhoneNumber = "333" }
                );
                await context.SaveChangesAsync();
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                // The term is lowercase while the first names are capitalised, so any match on
                // names needs a case-insensitive comparison; the emails match either way.
                var result = await service.SearchContactsAsync("john");

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(2)); // John and Johnny
            }
        }

        /// <summary>
        /// The store is left empty, so these blank-term tests check that the service returns a
        /// non-null collection and does not throw.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_EmptyTerm_ReturnsEmptyList()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "SearchContactsEmptyDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act
                var result = await service.SearchContactsAsync("");

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(0));
            }
        }

        /// <summary>
        /// A null term is expected to be handled like the empty string, giving an empty collection
        /// instead of an exception.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_NullTerm_ReturnsEmptyList()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "SearchContactsNullDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act
                var result = await service.SearchContactsAsync(null);

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(0));
            }
        }


        /// <summary>
        /// Three spaces are expected to count as blank, so whitespace-only input is treated the
        /// same as empty and null.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_WhitespaceTerm_ReturnsEmptyList()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "SearchContactsWhitespaceDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);

                // Act
                var result = await service.SearchContactsAsync("   ");

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(0));
            }
        }


        // ================== GetFavoriteContactsAsync Tests ==================

        [Test]
        public async Task GetFavoriteContactsAsync_ReturnsFavorites()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetFavoritesDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                // Two of the three rows are flagged; Jane's row is the one that must be left out
                // of the result.
                context.Contacts.AddRange(
                    new Contact { FirstName = "John", LastName = "Doe", Email = "john@test.com", PhoneNumber = "111", IsFavorite = true },
                    new Contact { FirstName = "Jane", LastName = "Smith", Email = "jane@test.com", PhoneNumber = "222", IsFavorite = false },
                    new Contact { FirstName = "Bob", LastName = "Johnson", Email = "bob@test.com", PhoneNumber = "333", IsFavorite = true }
                );
                await context.SaveChangesAsync();
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var result = await service.GetFavoriteContactsAsync();

                // Assert
                Assert.That(result, Is.Not.Null);
                Assert.That(result.Count(), Is.EqualTo(2)); // John and Bob
                // A count alone could pass with the wrong two rows; this check confirms that every
                // returned contact carries the flag.
                Assert.That(result.All(c => c.IsFavorite), Is.True);
            }
        }

        // ================== ToggleFavoriteAsync Tests ==================

        [Test]
        public async Task ToggleFavoriteAsync_TogglesFromFalseToTrue()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "ToggleFavoriteTrueDb")
                .Options;

            int contactId;
            using (var context = new ContactDbContext(options))
            {
                // Starts unflagged, so a single toggle should leave the row flagged.
                var contact = new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "1234567890",
                    IsFavorite = false
                };
                context.Contacts.Add(contact);
                await context.SaveChangesAsync();
                contactId = contact.Id;
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // A fresh context, so the service has to load the stored flag before flipping it.
                var service = new ContactService(context);
                var result = await service.ToggleFavoriteAsync(contactId);

                // Assert
                Assert.That(result, Is.True);
                // FindAsync returns this context's tracked instance if the service loaded one, so
                // the flag read here is the one the service set.
                var contact = await context.Contacts.FindAsync(contactId);
                Assert.That(contact.IsFavorite, Is.True);
            }
        }

        [Test]
        public async Task ToggleFavoriteAsync_TogglesFromTrueToFalse()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "ToggleFavoriteFalseDb")
                .Options;

            int contactId;
            using (var context = new ContactDbContext(options))
            {
                // Starts flagged, mirroring the previous test, so a single toggle should clear the
                // flag.
                var contact = new Contact
                {
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "1234567890",
                    IsFavorite = true
                };
                context.Contacts.Add(contact);
                await context.SaveChangesAsync();
                contactId = contact.Id;
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                // The result is expected to be true here and in the previous test, whether the
                // flag ends true or false. The return value therefore reports that the toggle
                // succeeded, not the new flag value.
                var result = await service.ToggleFavoriteAsync(contactId);

                // Assert
                Assert.That(result, Is.True);
                var contact = await context.Contacts.FindAsync(contactId);
                // Paired with the previous test, one call flips the flag in each direction: false
                // to true there, true to false here.
                Assert.That(contact.IsFavorite, Is.False);
            }
        }

        // ================== ValidateContact Tests ==================

        [Test]
        public void ValidateContact_ValidContact_ReturnsTrue()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "ValidateContactValidDb")
                .Options;

            // The same valid field set used by the creation tests; ValidateContact is expected to
            // accept it.
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "john@test.com",
                PhoneNumber = "1234567890"
            };

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                // Called without await and returning a bool, so validation reports its outcome as
                // a value here rather than through an exception.
                var result = service.ValidateContact(contact);

                Assert.That(result, Is.True);
            }
        }

        /// <summary>
        /// Null returns false instead of throwing, whereas CreateContactAsync throws
        /// ArgumentNullException for the same input.
        /// </summary>
        [Test]
        public void ValidateContact_NullContact_ReturnsFalse()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "ValidateContactNullDb")
                .Options;

            // Act & Assert
            using (var context = new ContactDbContext(options))
            {
                var service = new ContactService(context);
                var result = service.ValidateContact(null);

                Assert.That(result, Is.False);
            }
        }

        // ================== GetContactCountAsync Tests ==================

        [Test]
        public async Task GetContactCountAsync_ReturnsCorrectCount()
        {
            // Arrange
            var options = new DbContextOptionsBuilder<ContactDbContext>()
                .UseInMemoryDatabase(databaseName: "GetContactCountDb")
                .Options;

            using (var context = new ContactDbContext(options))
            {
                // Three seeded rows, so the count read through a fresh context should be 3.
                context.Contacts.AddRange(
                    new Contact { FirstName = "John", LastName = "Doe", Email = "john@test.com", PhoneNumber = "123456" },
                    new Contact { FirstName = "Jane", LastName = "Smith", Email = "jane@test.com", PhoneNumber = "789012" },
                    new Contact { FirstName = "Bob", LastName = "Johnson", Email = "bob@test.com", PhoneNumber = "345678" }
                );
                await context.SaveChangesAsync();
            }

            // Act
            using (var context = new ContactDbContext(options))
            {
                // A fresh context, so the count has to come from the rows saved above rather than
                // from tracked entities.
                var service = new ContactService(context);
                var result = await service.GetContactCountAsync();

                // Assert
                Assert.That(result, Is.EqualTo(3));
            }
        }
    }
}
