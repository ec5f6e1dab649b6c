/*
 * Unit tests for ContactService, with its repository replaced by a Moq mock so each test decides
 * exactly what the data layer returns. SetUp builds a fresh mock, service and three-contact list
 * before every test, and TearDown disposes the service afterwards, so no stubs or edits leak
 * between tests. Each region covers one service method: it stubs the repository calls that method
 * should reach, then asserts on the return value, the thrown exception type and message, or how
 * often a repository method ran. Several tests pin the order of steps inside the service, such as
 * validating input before the repository is touched.
 */
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;
using ContactManagementSystem.Services;
using Moq;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ContactManagementSystem.Tests
{
    /// <summary>
    /// NUnit runs SetUp and TearDown around every test, so each test works with its own mock and
    /// its own copies of the sample contacts.
    /// </summary>
    [TestFixture]
    public class ContactServiceTests
    {
        /// <summary>
        /// Recreated per test; its Setup calls define repository answers, and Verify calls check
        /// which methods the service actually invoked.
        /// </summary>
        private Mock<IContactRepository> _mockRepository;
        /// <summary>
        /// Built over _mockRepository.Object, so every data access the service makes goes to the
        /// mocked repository.
        /// </summary>
        private ContactService _service;
        /// <summary>
        /// Sample data shared by several tests; tests may edit these objects because SetUp rebuilds
        /// the list each time.
        /// </summary>
        private List<Contact> _testContacts;

        [SetUp]
        public void SetUp()
        {
            // The mock is created with default loose behaviour, so repository calls without a
            // Setup do not throw.
            _mockRepository = new Mock<IContactRepository>();
            _service = new ContactService(_mockRepository.Object);

            // Contacts 1 and 3 are favorites and contact 2 is not, which
            // GetFavoriteContactsAsync_ReturnsFavorites relies on. All three share one phone
            // number; only email uniqueness is exercised here.
            _testContacts = new List<Contact>
            {
                new Contact
                {
                    // Ids 1 to 3 match the ids the tests pass to GetByIdAsync and DeleteAsync
                    // setups.
                    Id = 1,
                    FirstName = "John",
                    LastName = "Doe",
                    Email = "john@test.com",
                    PhoneNumber = "555-555-0001",
                    IsFavorite = true
                },
                new Contact
                {
                    Id = 2,
                    FirstName = "Jane",
                    LastName = "Smith",
                    Email = "jane@test.com",
                    PhoneNumber = "555-555-0001",
                    IsFavorite = false
                },
                new Contact
                {
                    Id = 3,
                    FirstName = "Bob",
                    LastName = "Johnson",
                    Email = "bob@test.com",
                    PhoneNumber = "555-555-0001",
                    Company = "Tech Corp",
                    IsFavorite = true
                }
            };
        }

        /// <summary>
        /// Disposal happens here rather than in each test, so a test that throws still releases the
        /// service.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            // The null-conditional call keeps TearDown from throwing if SetUp failed before the
            // service was assigned.
            _service?.Dispose();
            _mockRepository = null;
            _testContacts = null;
        }

        #region GetAllContactsAsync Tests

        [Test]
        public async Task GetAllContactsAsync_ReturnsAllContacts()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetAllAsync())
                .ReturnsAsync(_testContacts);

            // Act
            var result = await _service.GetAllContactsAsync();

            // Assert
            Assert.IsNotNull(result);
            // Three items means the service returned the repository's list without filtering it.
            Assert.AreEqual(3, result.Count);
            // Times.Once requires a single repository read per call, with no retry or second
            // fetch.
            _mockRepository.Verify(r => r.GetAllAsync(), Times.Once);
        }

        [Test]
        public async Task GetAllContactsAsync_WhenNoContacts_ReturnsEmptyList()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetAllAsync())
                .ReturnsAsync(new List<Contact>());

            // Act
            var result = await _service.GetAllContactsAsync();

            // Assert
            Assert.IsNotNull(result);
            // An empty repository result must come back as an empty, non-null list.
            Assert.AreEqual(0, result.Count);
        }

        #endregion

        #region GetContactByIdAsync Tests

        [Test]
        public async Task GetContactByIdAsync_ValidId_ReturnsContact()
        {
            // Arrange
            var expectedContact = _testContacts[0];
            // The stub only matches id 1, so the service must forward the id it was given
            // unchanged.
            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(expectedContact);

            // Act
            var result = await _service.GetContactByIdAsync(1);

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual("John", result.FirstName);
            Assert.AreEqual("Doe", result.LastName);
        }

        /// <summary>
        /// An unknown id is not an error: a null from the repository must pass through as null
        /// instead of becoming an exception.
        /// </summary>
        [Test]
        public async Task GetContactByIdAsync_InvalidId_ReturnsNull()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetByIdAsync(999))
                .ReturnsAsync((Contact)null);

            // Act
            var result = await _service.GetContactByIdAsync(999);

            // Assert
            Assert.IsNull(result);
        }

        /// <summary>
        /// No GetByIdAsync setup exists for 0, so if the service reached the repository it would
        /// return null instead of throwing; the test therefore needs the id check to run first.
        /// </summary>
        [Test]
        public void GetContactByIdAsync_ZeroId_ThrowsArgumentException()
        {
            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.GetContactByIdAsync(0));
            // The exception must name the parameter "id", not just carry a message.
            Assert.That(ex.ParamName, Is.EqualTo("id"));
        }

        /// <summary>
        /// Same rule as the zero case: any id of 0 or below is rejected before the lookup.
        /// </summary>
        [Test]
        public void GetContactByIdAsync_NegativeId_ThrowsArgumentException()
        {
            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.GetContactByIdAsync(-1));
            Assert.That(ex.ParamName, Is.EqualTo("id"));
        }

        #endregion

        #region CreateContactAsync Tests

        /// <summary>
        /// A valid new contact must pass the email-uniqueness check and then be handed to AddAsync.
        /// </summary>
        [Test]
        public async Task CreateContactAsync_ValidContact_ReturnsCreatedContact()
        {
            // Arrange
            var newContact = new Contact
            {
                FirstName = "Alice",
                LastName = "Williams",
                Email = "alice@test.com",
                PhoneNumber = "555-555-0001"
            };

            // The stub matches only the exact email of newContact, so the service must check that
            // same string.
            _mockRepository.Setup(r => r.EmailExistsAsync(newContact.Email))
                .ReturnsAsync(false);
            // The callback stands in for the database: it assigns the next id to whatever instance
            // the service passes in and returns it.
            _mockRepository.Setup(r => r.AddAsync(It.IsAny<Contact>()))
                .ReturnsAsync((Contact c) =>
                {
                    // Id 4 follows the three sample ids; seeing it on the result proves the object
                    // went through AddAsync.
                    c.Id = 4;
                    return c;
                });

            // Act
            var result = await _service.CreateContactAsync(newContact);

            // Assert
            Assert.IsNotNull(result);
            // Worked case: the input has Id 0, AddAsync sets it to 4, and the returned contact
            // shows 4 with FirstName still "Alice".
            Assert.AreEqual(4, result.Id);
            Assert.AreEqual("Alice", result.FirstName);
            // A successful create writes exactly once.
            _mockRepository.Verify(r => r.AddAsync(It.IsAny<Contact>()), Times.Once);
        }

        /// <summary>
        /// A null contact must fail with ArgumentNullException; no repository setup is needed
        /// because nothing should reach it.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullContact_ThrowsArgumentNullException()
        {
            // Act & Assert
            Assert.ThrowsAsync<ArgumentNullException>(async () =>
                await _service.CreateContactAsync(null));
        }

        /// <summary>
        /// The empty-string and null tests that follow require each of FirstName, LastName, Email
        /// and PhoneNumber to be rejected in both forms.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyFirstName_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "",
                LastName = "Doe",
                Email = "email@test.com",
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            // The message must contain the field name so the caller can see which field failed;
            // the other three fields have valid values here.
            Assert.That(ex.Message, Does.Contain("FirstName"));
        }

        /// <summary>
        /// Null must be treated the same as empty for FirstName.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullFirstName_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = null,
                LastName = "Doe",
                Email = "email@test.com",
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("FirstName"));
        }

        /// <summary>
        /// With FirstName valid, the empty LastName alone must trigger the exception.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyLastName_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "",
                Email = "email@test.com",
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("LastName"));
        }

        /// <summary>
        /// Null LastName is rejected like an empty one.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullLastName_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = null,
                Email = "email@test.com",
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("LastName"));
        }

        /// <summary>
        /// No EmailExistsAsync setup is present, so the format check on Email must fail before any
        /// uniqueness lookup decides the outcome.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyEmail_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "",
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("Email"));
        }

        /// <summary>
        /// Null Email must fail as an argument error, not reach the repository's duplicate check.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullEmail_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = null,
                PhoneNumber = "555-555-0001"
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("Email"));
        }

        /// <summary>
        /// PhoneNumber is required on create just as the name and email fields are.
        /// </summary>
        [Test]
        public void CreateContactAsync_EmptyPhoneNumber_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "email@test.com",
                PhoneNumber = ""
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("PhoneNumber"));
        }

        /// <summary>
        /// Null PhoneNumber is rejected like an empty one.
        /// </summary>
        [Test]
        public void CreateContactAsync_NullPhoneNumber_ThrowsArgumentException()
        {
            // Arrange
            var contact = new Contact
            {
                FirstName = "John",
                LastName = "Doe",
                Email = "email@test.com",
                PhoneNumber = null
            };

            // Act & Assert
            var ex = Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.CreateContactAsync(contact));
            Assert.That(ex.Message, Does.Contain("PhoneNumber"));
        }

        [Test]
        public void CreateContactAsync_DuplicateEmail_ThrowsInvalidOperationException()
        {
            // Arrange
            var newContact = new Contact
            {
                FirstName = "Test",
                LastName = "User",
                Email = "john@test.com",
                PhoneNumber = "555-555-0001"
            };

            // Only EmailExistsAsync is stubbed; the test passes only if the duplicate check runs
            // before the contact would be added.
            _mockRepository.Setup(r => r.EmailExistsAsync("john@test.com"))
                .ReturnsAsync(true);

            // Act & Assert
            var ex = Assert.ThrowsAsync<InvalidOperationException>(async () =>
                await _service.CreateContactAsync(newContact));
            // Message text is part of the tested contract: it must contain "already exists".
            Assert.That(ex.Message, Does.Contain("already exists"));
        }

        #endregion

        #region UpdateContactAsync Tests

        /// <summary>
        /// An update must confirm the contact exists and then pass the result of UpdateAsync back
        /// to the caller.
        /// </summary>
        [Test]
        public async Task UpdateContactAsync_ValidContact_ReturnsTrue()
        {
            // Arrange
            var contactToUpdate = _testContacts[0];
            // Editing the shared sample is safe because SetUp rebuilds _testContacts for the next
            // test.
            contactToUpdate.FirstName = "Updated";

            // The lookup returns the same instance being updated, so the existence check finds id
            // 1.
            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(_testContacts[0]);
            _mockRepository.Setup(r => r.UpdateAsync(It.IsAny<Contact>()))
                .ReturnsAsync(true);

            // Act
            var result = await _service.UpdateContactAsync(contactToUpdate);

            // Assert
            Assert.IsTrue(result);
            // A valid update writes exactly once.
            _mockRepository.Verify(r => r.UpdateAsync(It.IsAny<Contact>()), Times.Once);
        }

        /// <summary>
        /// This contact lacks Email and PhoneNumber, yet the test expects
        /// InvalidOperationException, not ArgumentException. The existence check must therefore
        /// come before any validation that would reject those missing fields.
        /// </summary>
        [Test]
        public void UpdateContactAsync_ContactNotFound_ThrowsInvalidOperationException()
        {
            // Arrange
            var contact = new Contact 
            { 
                Id = 999, 
                FirstName = "Test", 
                LastName = "User" 
            };
            // A null lookup result is how the repository signals a missing contact.
            _mockRepository.Setup(r => r.GetByIdAsync(999))
                .ReturnsAsync((Contact)null);

            // Act & Assert
            var ex = Assert.ThrowsAsync<InvalidOperationException>(async () =>
                await _service.UpdateContactAsync(contact));
            // The exception message must contain "not found".
            Assert.That(ex.Message, Does.Contain("not found"));
        }

        /// <summary>
        /// A LastName of a single space counts as blank on update, not only an empty or null one.
        /// </summary>
        [Test]
        public void UpdateContactAsync_BlankLastName_ThrowsArgumentException()
        {
            // Every other field is valid, so only the whitespace LastName can cause the failure.
            var contact = new Contact { Id = 1, FirstName = "John", LastName = " ", Email = "john@test.com", PhoneNumber = "555-555-0001" };
            // The contact exists, so any failure here must come from validation, not from the
            // not-found path.
            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(_testContacts[0]);

            // Whitespace-only values must be rejected as argument errors.
            Assert.ThrowsAsync<ArgumentException>(async () =>
                await _service.UpdateContactAsync(contact));
            // Times.Never shows that validation runs before the write, so invalid data never
            // reaches UpdateAsync.
            _mockRepository.Verify(r => r.UpdateAsync(It.IsAny<Contact>()), Times.Never);
        }

        #endregion

        #region DeleteContactAsync Tests

        /// <summary>
        /// Delete looks the contact up first and then removes it by id.
        /// </summary>
        [Test]
        public async Task DeleteContactAsync_ExistingContact_ReturnsTrue()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(_testContacts[0]);
            // The stub answers only for id 1, so the service must delete by the id it was given.
            _mockRepository.Setup(r => r.DeleteAsync(1))
                .ReturnsAsync(true);

            // Act
            var result = await _service.DeleteContactAsync(1);

            // Assert
            Assert.IsTrue(result);
            // An existing contact is deleted exactly once.
            _mockRepository.Verify(r => r.DeleteAsync(1), Times.Once);
        }

        /// <summary>
        /// A missing contact must produce false rather than an exception.
        /// </summary>
        [Test]
        public async Task DeleteContactAsync_NonExistingContact_ReturnsFalse()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetByIdAsync(999))
                .ReturnsAsync((Contact)null);

            // Act
            var result = await _service.DeleteContactAsync(999);

            // Assert
            Assert.IsFalse(result);
        }

        #endregion

        #region SearchContactsAsync Tests

        /// <summary>
        /// The search term must reach SearchAsync unchanged, and its results come back as they are.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_ValidTerm_ReturnsMatchingContacts()
        {
            // Arrange
            var searchResults = new List<Contact> { _testContacts[0] };
            // The stub matches only "John", so any trimming or case change in the service would
            // make this setup miss.
            _mockRepository.Setup(r => r.SearchAsync("John"))
                .ReturnsAsync(searchResults);

            // Act
            var result = await _service.SearchContactsAsync("John");

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual(1, result.Count);
            // The single result is sample contact 1, the one named John.
            Assert.AreEqual("John", result[0].FirstName);
        }

        /// <summary>
        /// No SearchAsync setup exists; empty input must give an empty, non-null list.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_EmptyTerm_ReturnsEmptyList()
        {
            // Act
            var result = await _service.SearchContactsAsync("");

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual(0, result.Count);
        }

        /// <summary>
        /// A null term is handled like an empty one and must not throw.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_NullTerm_ReturnsEmptyList()
        {
            // Act
            var result = await _service.SearchContactsAsync(null);

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual(0, result.Count);
        }

        /// <summary>
        /// A whitespace-only term counts as empty, matching the blank-field rule used on update.
        /// </summary>
        [Test]
        public async Task SearchContactsAsync_WhitespaceTerm_ReturnsEmptyList()
        {
            // Act
            var result = await _service.SearchContactsAsync("   ");

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual(0, result.Count);
        }

        #endregion

        #region GetFavoriteContactsAsync Tests

        /// <summary>
        /// The service returns the repository's favorites as they are; both entries were built with
        /// IsFavorite true.
        /// </summary>
        [Test]
        public async Task GetFavoriteContactsAsync_ReturnsFavorites()
        {
            // Arrange
            var favorites = new List<Contact> { _testContacts[0], _testContacts[2] };
            // Sample contacts 1 and 3, at indexes 0 and 2, are the two favorites.
            _mockRepository.Setup(r => r.GetFavoritesAsync())
                .ReturnsAsync(favorites);

            // Act
            var result = await _service.GetFavoriteContactsAsync();

            // Assert
            Assert.IsNotNull(result);
            Assert.AreEqual(2, result.Count);
            Assert.IsTrue(result[0].IsFavorite);
            Assert.IsTrue(result[1].IsFavorite);
        }

        #endregion

        #region ToggleFavoriteAsync Tests

        /// <summary>
        /// The contact starts as not favorite; the call must find it by id and report the result of
        /// UpdateAsync.
        /// </summary>
        [Test]
        public async Task ToggleFavoriteAsync_TogglesFromFalseToTrue()
        {
            // Arrange
            var contact = new Contact
            {
                Id = 1,
                FirstName = "Test",
                LastName = "User",
                IsFavorite = false
            };

            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(contact);
            // UpdateAsync returns true for any contact, so the returned flag shows the service
            // reached and relayed the write.
            _mockRepository.Setup(r => r.UpdateAsync(It.IsAny<Contact>()))
                .ReturnsAsync(true);

            // Act
            var result = await _service.ToggleFavoriteAsync(1);

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Mirror of the previous test, starting from a favorite; the asserted outcome is the same
        /// returned flag.
        /// </summary>
        [Test]
        public async Task ToggleFavoriteAsync_TogglesFromTrueToFalse()
        {
            // Arrange
            var contact = new Contact
            {
                Id = 1,
                FirstName = "Test",
                LastName = "User",
                IsFavorite = true
            };

            _mockRepository.Setup(r => r.GetByIdAsync(1))
                .ReturnsAsync(contact);
            _mockRepository.Setup(r => r.UpdateAsync(It.IsAny<Contact>()))
                .ReturnsAsync(true);

            // Act
            var result = await _service.ToggleFavoriteAsync(1);

            // Assert
            Assert.IsTrue(result);
        }

        #endregion

        #region ValidateContact Tests

        /// <summary>
        /// ValidateContact is synchronous and returns a bool instead of throwing; sample contact 1
        /// has all required fields filled.
        /// </summary>
        [Test]
        public void ValidateContact_ValidContact_ReturnsTrue()
        {
            // Arrange
            var contact = _testContacts[0];

            // Act
            var result = _service.ValidateContact(contact);

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// A null contact yields false instead of an exception, unlike CreateContactAsync.
        /// </summary>
        [Test]
        public void ValidateContact_NullContact_ReturnsFalse()
        {
            // Act
            var result = _service.ValidateContact(null);

            // Assert
            Assert.IsFalse(result);
        }

        #endregion

        #region GetContactCountAsync Tests

        /// <summary>
        /// The count comes straight from GetCountAsync; the stubbed 3 must come back unchanged.
        /// </summary>
        [Test]
        public async Task GetContactCountAsync_ReturnsCorrectCount()
        {
            // Arrange
            _mockRepository.Setup(r => r.GetCountAsync())
                .ReturnsAsync(3);

            // Act
            var result = await _service.GetContactCountAsync();

            // Assert
            Assert.AreEqual(3, result);
        }

        #endregion
    }
}
