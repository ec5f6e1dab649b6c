/*
 * Runs the menu's operations against ContactRepository on a live database: adding with email
 * validation, listing order, search, update, delete, lookup, favourites, the company filter and
 * the count. SetUp draws a fresh tag for each test. AddAsync appends that tag to the last name and
 * the email, and callers can add it to the company, so queries pick out only that test's rows
 * among whatever the table already holds. AddAsync also records each new Id, so TearDown can
 * delete it. The repository and the Id list live on the fixture and are shared by its tests, so
 * TearDown must empty the list after deleting.
 */
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;
using NUnit.Framework;

namespace ContactManagementSystem.Tests
{
    /// <summary>
    /// The menu's jobs through ContactRepository on the ContactManagementSystem database of the
    /// local server. Each test tags its rows and removes them afterwards.
    /// </summary>
    [TestFixture]
    public class ContactRepositoryTests
    {
        /// <summary>
        /// A single repository serves every test in the fixture.
        /// </summary>
        private readonly ContactRepository _repository = new ContactRepository();
        /// <summary>
        /// Holds Ids added through AddAsync in the current test. A contact added straight through
        /// the repository is not recorded here and would stay in the table.
        /// </summary>
        private readonly List<int> _added = new List<int>();
        private string _tag = "";

        /// <summary>
        /// If the database can't be reached, every test fails here before any of them writes.
        /// </summary>
        [OneTimeSetUp]
        public void CreateDatabase() => Assert.IsTrue(_repository.TestConnection());

        /// <summary>
        /// Takes the first 8 of the 32 hex digits of a hyphen-free GUID, which gives 16^8, about
        /// 4.3 billion, possible tags.
        /// </summary>
        [SetUp]
        public void NewTag() => _tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        [TearDown]
        public async Task RemoveAdded()
        {
            // TearDown runs even after a failed assertion, so those rows are still removed. A
            // false result for an Id the test already deleted, as in the delete test, is ignored.
            foreach (var id in _added)
                await _repository.DeleteAsync(id);
            _added.Clear();
        }

        private async Task<Contact> AddAsync(string lastName, string? company = null, bool favorite = false)
        {
            var contact = new Contact("Test", lastName + _tag, $"{lastName}{_tag}@example.com", "0911223344") { Company = company, IsFavorite = favorite };
            await _repository.AddAsync(contact);
            // Relies on the repository having filled contact.Id on this same object. The Id is
            // recorded before any assertion can fail.
            _added.Add(contact.Id);
            return contact;
        }

        [Test]
        public async Task Add_SavesContact_AndRefusesInvalidEmail()
        {
            var contact = await AddAsync("Added");
            // Reads the row back from the database instead of trusting the object in memory.
            Assert.AreEqual($"Added{_tag}@example.com", (await _repository.GetByIdAsync(contact.Id))!.Email);

            // The address has a dot but no @, so the repository is expected to throw with this
            // exact message.
            var ex = Assert.ThrowsAsync<ArgumentException>(() => _repository.AddAsync(new Contact("Test", "Bad" + _tag, "no-at-sign.com", "0911223344")));
            Assert.AreEqual("Invalid email format", ex!.Message);
            // Confirms the refused contact was not written. It never enters _added, so TearDown
            // would not remove it.
            Assert.IsEmpty(await _repository.SearchAsync("Bad" + _tag));
        }

        [Test]
        public async Task GetAll_ListsContactsByLastName()
        {
            var second = await AddAsync("Beta");
            // Beta is added before Alpha, so the expected order can only come from sorting by last
            // name. Both names carry the same tag.
            var first = await AddAsync("Alpha");
            var ids = (await _repository.GetAllAsync()).Select(c => c.Id).ToList();
            Assert.Less(ids.IndexOf(first.Id), ids.IndexOf(second.Id));
            // IndexOf returns -1 for a missing Id, so without this check a missing first contact
            // would still pass the Less assertion above.
            Assert.GreaterOrEqual(ids.IndexOf(first.Id), 0);
        }

        [Test]
        public async Task Search_MatchesNamesAndCompany()
        {
            var contact = await AddAsync("Found", "Searchable" + _tag);
            // The second contact shares the tag, so each search must match more than the tag
            // alone.
            await AddAsync("Other");
            CollectionAssert.AreEqual(new[] { contact.Id }, (await _repository.SearchAsync("Found" + _tag)).Select(c => c.Id));
            // This value appears only in the company, so this search matches through the company
            // field.
            CollectionAssert.AreEqual(new[] { contact.Id }, (await _repository.SearchAsync("Searchable" + _tag)).Select(c => c.Id));
        }

        [Test]
        public async Task Update_StoresNewValues()
        {
            var contact = await AddAsync("Before");
            contact.Company = "Changed" + _tag;
            contact.IsFavorite = true;
            Assert.IsTrue(await _repository.UpdateAsync(contact));

            var stored = (await _repository.GetByIdAsync(contact.Id))!;
            Assert.AreEqual("Changed" + _tag, stored.Company);
            Assert.IsTrue(stored.IsFavorite);
        }

        [Test]
        public async Task Delete_RemovesContact_AndMissingIdGivesFalse()
        {
            var contact = await AddAsync("Deleted");
            Assert.IsTrue(await _repository.DeleteAsync(contact.Id));
            Assert.IsNull(await _repository.GetByIdAsync(contact.Id));
            // A second delete of the same Id must return false.
            Assert.IsFalse(await _repository.DeleteAsync(contact.Id));
        }

        [Test]
        public async Task GetById_ReturnsDetails_AndUnknownIdGivesNull()
        {
            var contact = await AddAsync("Details", "Details Ltd");
            var stored = (await _repository.GetByIdAsync(contact.Id))!;
            Assert.AreEqual(contact.GetFullName(), stored.GetFullName());
            Assert.AreEqual("Details Ltd", stored.Company);
            // No contact has Id -1, so the lookup must return null.
            Assert.IsNull(await _repository.GetByIdAsync(-1));
        }

        [Test]
        public async Task GetFavorites_ReturnsOnlyFavorites()
        {
            var favorite = await AddAsync("Favorite", favorite: true);
            var plain = await AddAsync("Plain");
            var ids = (await _repository.GetFavoritesAsync()).Select(c => c.Id).ToList();
            CollectionAssert.Contains(ids, favorite.Id);
            CollectionAssert.DoesNotContain(ids, plain.Id);
        }

        [Test]
        public async Task GetByCompany_MatchesPartOfTheName()
        {
            var inside = await AddAsync("Inside", $"Acme{_tag} Labs");
            await AddAsync("Outside", "Elsewhere" + _tag);
            // The search text is only the start of "Acme<tag> Labs", so this passes only if part
            // of the company name is matched.
            CollectionAssert.AreEqual(new[] { inside.Id }, (await _repository.GetByCompanyAsync("Acme" + _tag)).Select(c => c.Id));
        }

        [Test]
        public async Task GetCount_CountsAddedContact()
        {
            int before = await _repository.GetCountAsync();
            await AddAsync("Counted");
            // Counts the whole table, so another writer adding or removing rows at the same time
            // would break the +1.
            Assert.AreEqual(before + 1, await _repository.GetCountAsync());
        }
    }
}
