/*
 * Exercises both soft-delete repositories, through their synchronous and asynchronous methods,
 * against PostgreSQL via AppDbContext. EnsureCreated runs once for the fixture. Each test then
 * draws a tag and appends it to last names, emails and often to companies, titles and categories,
 * so assertions on the shared tables match only that test's rows. TearDown deletes the tagged
 * contacts directly in the database rather than through the repository, so contacts soft-deleted
 * during a test are removed as well.
 */
using ContactManagementSystem.Data.Context;
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;
using Microsoft.EntityFrameworkCore;
using NUnit.Framework;

namespace ContactManagementSystem.Tests
{
    /// <summary>
    /// Both soft-delete repositories on the ContactManagementSystemDataRepos database of the local
    /// server. Each test tags its contacts and removes them, with their notes, afterwards.
    /// </summary>
    [TestFixture]
    public class RepositoryTests
    {
        private readonly ContactRepository _contacts = new ContactRepository();
        private readonly ContactNoteRepository _notes = new ContactNoteRepository();
        private string _tag = "";

        /// <summary>
        /// Creates the tables only if the database is missing; an existing database is left as it
        /// is.
        /// </summary>
        [OneTimeSetUp]
        public void CreateDatabase()
        {
            using var context = new AppDbContext();
            context.Database.EnsureCreated();
        }

        [SetUp]
        public void NewTag() => _tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        [TearDown]
        public async Task RemoveTagged()
        {
            using var context = new AppDbContext();
            // ExecuteDeleteAsync sends one DELETE filtered on the tag without loading any rows. It
            // therefore removes soft-deleted contacts that the repository queries no longer
            // return. The ! only silences the nullable warning.
            await context.Contacts.Where(c => c.LastName!.EndsWith(_tag)).ExecuteDeleteAsync();
        }

        private Task<Contact> AddContactAsync(string name, string? company = null, bool favorite = false) =>
            _contacts.AddAsync(new Contact { FirstName = "Test", LastName = name + _tag, Email = $"{name}{_tag}@example.com", Phone = "0911223344", Company = company, IsFavorite = favorite });

        /// <summary>
        /// Notes get the category "General" unless the caller passes another.
        /// </summary>
        private Task<ContactNote> AddNoteAsync(Contact contact, string title, string content, string category = "General") =>
            _notes.AddAsync(new ContactNote { ContactId = contact.Id, Title = title, Content = content, Category = category });

        private static IEnumerable<int> Ids(IEnumerable<Contact> contacts) => contacts.Select(c => c.Id);

        [Test]
        public async Task Contact_AddGetUpdateAndSoftDelete()
        {
            // Uses the synchronous Add with no phone and no company. The returned contact is
            // expected to be active already.
            var contact = _contacts.Add(new Contact { FirstName = "Test", LastName = "Crud" + _tag, Email = $"crud{_tag}@example.com" });
            Assert.IsTrue(contact.IsActive);
            // The count is taken after the add, so the soft delete below must lower it by exactly
            // one.
            int count = await _contacts.GetCountAsync();

            var stored = _contacts.GetById(contact.Id)!;
            stored.Company = "Changed";
            // Update and then UpdateAsync are both called on the same object, and each must report
            // success.
            Assert.IsTrue(_contacts.Update(stored));
            stored.Phone = "0911223344";
            Assert.IsTrue(await _contacts.UpdateAsync(stored));
            Assert.AreEqual("0911223344", (await _contacts.GetByIdAsync(contact.Id))!.Phone);
            Assert.AreEqual("Changed", _contacts.GetById(contact.Id)!.Company);

            Assert.IsTrue(await _contacts.DeleteAsync(contact.Id));
            Assert.IsNull(await _contacts.GetByIdAsync(contact.Id));
            // After the soft delete, GetById, GetAll and the count all leave the contact out.
            CollectionAssert.DoesNotContain(Ids(_contacts.GetAll()), contact.Id);
            CollectionAssert.DoesNotContain(Ids(await _contacts.GetAllAsync()), contact.Id);
            Assert.AreEqual(count - 1, _contacts.GetCount());
            // An Id that matches no contact makes Delete return false.
            Assert.IsFalse(_contacts.Delete(-1));
        }

        [Test]
        public async Task Search_IgnoresCase_AndLeavesOutDeleted()
        {
            var found = await AddContactAsync("Found", "Searchable" + _tag);
            var deleted = await AddContactAsync("Gone", "Searchable" + _tag);
            // Both contacts share the company, so only the deleted flag separates them in the
            // searches below.
            _contacts.Delete(deleted.Id);

            // The upper-case company here and the lower-case last name below check that matching
            // ignores case.
            CollectionAssert.AreEqual(new[] { found.Id }, Ids(_contacts.Search("SEARCHABLE" + _tag)));
            CollectionAssert.AreEqual(new[] { found.Id }, Ids(await _contacts.SearchAsync("found" + _tag)));
        }

        [Test]
        public async Task GetByCompany_MatchesWholeName()
        {
            var exact = await AddContactAsync("Exact", "Exact" + _tag);
            // This second company starts with the same text, so a partial match would return both
            // contacts. Expecting only one shows the whole name must match.
            await AddContactAsync("Longer", $"Exact{_tag} Ltd");

            CollectionAssert.AreEqual(new[] { exact.Id }, Ids(_contacts.GetByCompany("Exact" + _tag)));
            CollectionAssert.AreEqual(new[] { exact.Id }, Ids(await _contacts.GetByCompanyAsync("Exact" + _tag)));
        }

        [Test]
        public async Task GetFavorites_ReturnsOnlyFavorites()
        {
            var favorite = await AddContactAsync("Favorite", favorite: true);
            var plain = await AddContactAsync("Plain");

            // Runs the same two checks on the synchronous and the asynchronous results.
            foreach (var ids in new[] { Ids(_contacts.GetFavorites()).ToList(), Ids(await _contacts.GetFavoritesAsync()).ToList() })
            {
                CollectionAssert.Contains(ids, favorite.Id);
                CollectionAssert.DoesNotContain(ids, plain.Id);
            }
        }

        [Test]
        public async Task GetPaged_ListsNewestFirst()
        {
            var oldest = await AddContactAsync("Oldest");
            var middle = await AddContactAsync("Middle");
            var newest = await AddContactAsync("Newest");

            // Page 1 of size 2 must hold the newest and the middle contact, and page 2 must start
            // with the oldest. This holds only while nobody else adds contacts during the test.
            CollectionAssert.AreEqual(new[] { newest.Id, middle.Id }, Ids(_contacts.GetPaged(1, 2)));
            Assert.AreEqual(oldest.Id, (await _contacts.GetPagedAsync(2, 2))[0].Id);
        }

        [Test]
        public async Task EmailExists_IgnoresDeletedContacts()
        {
            var contact = await AddContactAsync("Mail");
            Assert.IsTrue(_contacts.EmailExists(contact.Email!));

            // After the soft delete, the same email must no longer count as existing.
            await _contacts.DeleteAsync(contact.Id);
            Assert.IsFalse(await _contacts.EmailExistsAsync(contact.Email!));
        }

        [Test]
        public async Task NoteAddAndUpdate_RefuseMissingOrDeletedContact()
        {
            // No contact has Id -1, so adding this note must throw.
            Assert.ThrowsAsync<InvalidOperationException>(() => _notes.AddAsync(new ContactNote { ContactId = -1, Content = "Orphan" }));

            var contact = await AddContactAsync("Owner");
            var note = await AddNoteAsync(contact, "Title", "Content");
            await _contacts.DeleteAsync(contact.Id);

            // Once the owner is soft-deleted, both adding a new note and updating an existing note
            // must throw.
            Assert.ThrowsAsync<InvalidOperationException>(() => AddNoteAsync(contact, "Late", "Content"));
            Assert.ThrowsAsync<InvalidOperationException>(() => _notes.UpdateAsync(note));
        }

        [Test]
        public async Task Note_UpdateSoftDeleteAndCounts()
        {
            var contact = await AddContactAsync("Owner");
            var kept = await AddNoteAsync(contact, "Kept", "Stays");
            var removed = await AddNoteAsync(contact, "Removed", "Goes");
            // The total is taken after both notes exist, so the delete below must lower it by one.
            int total = await _notes.GetCountAsync();
            Assert.AreEqual(2, await _notes.GetCountByContactAsync(contact.Id));

            kept.Content = "Changed";
            Assert.IsTrue(await _notes.UpdateAsync(kept));
            Assert.AreEqual("Changed", (await _notes.GetByIdAsync(kept.Id))!.Content);

            Assert.IsTrue(await _notes.DeleteAsync(removed.Id));
            Assert.IsNull(await _notes.GetByIdAsync(removed.Id));
            CollectionAssert.AreEqual(new[] { kept.Id }, (await _notes.GetByContactIdAsync(contact.Id)).Select(n => n.Id));
            CollectionAssert.DoesNotContain((await _notes.GetAllAsync()).Select(n => n.Id), removed.Id);
            Assert.AreEqual(1, await _notes.GetCountByContactAsync(contact.Id));
            Assert.AreEqual(total - 1, await _notes.GetCountAsync());
            Assert.IsFalse(await _notes.DeleteAsync(-1));
        }

        [Test]
        public async Task Note_CategorySearchAndDates()
        {
            var contact = await AddContactAsync("Owner");
            var planned = await AddNoteAsync(contact, "Plan" + _tag, "Kick-off", "Project" + _tag);
            var old = await AddNoteAsync(contact, "Lunch", "Menu" + _tag);
            // Backdates the note by 10 days through UpdateAsync, so the test relies on the update
            // writing CreatedAt as given. Ten days falls outside GetRecentAsync(7) but after the
            // 11-day cutoff used below.
            old.CreatedAt = DateTime.Now.AddDays(-10);
            await _notes.UpdateAsync(old);

            CollectionAssert.AreEqual(new[] { planned.Id }, (await _notes.GetByCategoryAsync("Project" + _tag)).Select(n => n.Id));
            // The title is searched in upper case and the content below in lower case, so search
            // must ignore case for both fields.
            Assert.AreEqual(planned.Id, (await _notes.SearchAsync("PLAN" + _tag)).Single().Id);
            Assert.AreEqual(old.Id, (await _notes.SearchAsync("menu" + _tag)).Single().Id);

            var recent = (await _notes.GetRecentAsync(7)).Select(n => n.Id).ToList();
            CollectionAssert.Contains(recent, planned.Id);
            CollectionAssert.DoesNotContain(recent, old.Id);
            var after = (await _notes.GetNotesAfterDateAsync(DateTime.Now.AddDays(-11))).Select(n => n.Id).ToList();
            CollectionAssert.Contains(after, old.Id);
            CollectionAssert.Contains(after, planned.Id);
        }
    }
}
