/*
 * Combines one end-to-end test of the program's report with unit tests of the note repository, the
 * contact repository and ContactService. The report test writes tagged contacts and notes to the
 * PostgreSQL database and captures Console output while running the assembly's entry point. It
 * deletes its contacts in a finally block and only then checks the printed text. Every other test
 * builds an ApplicationDbContext on the in-memory provider, named after the test so each one gets
 * its own store. These tests seed data either through the context or through the class under test.
 */
using ContactManagementSystem.Data;
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;
using ContactManagementSystem.Services;
using Microsoft.EntityFrameworkCore;
using NUnit.Framework;

namespace ContactManagementSystem.Tests
{
    /// <summary>
    /// The report runs on the PostgreSQL server named in ApplicationDbContext; the repository tests
    /// run on the in-memory provider, one database name a test.
    /// </summary>
    [TestFixture]
    public class ReportAndRepositoryTests
    {
        /// <summary>
        /// Within one process, the same name opens the same in-memory store, so passing the test's
        /// name keeps the tests apart.
        /// </summary>
        private static ApplicationDbContext InMemory(string name) =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseInMemoryDatabase(name).Options);

        /// <summary>
        /// The defaults make a favourite contact at Tech Corp, which is the kind of contact the
        /// report lists.
        /// </summary>
        private static Contact NewContact(string lastName, string company = "Tech Corp", bool favorite = true) =>
            new Contact { FirstName = "Report", LastName = lastName, Email = $"{lastName}@test.com", PhoneNumber = "555-555-0001", Company = company, IsFavorite = favorite };

        [Test]
        public async Task Report_ListsFavoriteTechCorpContactsWithTwoRelevantNotes()
        {
            using (var context = new ApplicationDbContext()) context.Database.EnsureCreated();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            using var service = new ContactService(new ContactRepository());
            using var notes = new ContactNoteRepository();
            var listed = await service.CreateContactAsync(NewContact("Listed" + tag));
            var singleNote = await service.CreateContactAsync(NewContact("Single" + tag));
            var notFavorite = await service.CreateContactAsync(NewContact("NotFav" + tag, favorite: false));
            // Listed gets a Project note and a Business note. Single gets only a Project note.
            // NotFav gets both notes but is not a favourite. So only Listed should be printed.
            foreach (var (contact, category) in new[] { (listed, "Project"), (listed, "Business"), (singleNote, "Project"), (notFavorite, "Project"), (notFavorite, "Business") })
                await notes.AddAsync(new ContactNote { ContactId = contact.Id, Category = category, Content = $"{category} {contact.LastName}" });

            var output = new StringWriter();
            var console = Console.Out;
            // Redirects Console writes into the StringWriter. The finally block restores the
            // original writer even if the entry point throws.
            Console.SetOut(output);
            try
            {
                // Calls the program's entry point through reflection, passing an empty argument
                // array.
                typeof(ContactService).Assembly.EntryPoint!.Invoke(null, new object[] { Array.Empty<string>() });
            }
            finally
            {
                Console.SetOut(console);
                // Deletes the test contacts whether or not the report ran. The assertions then
                // check only the captured text.
                foreach (var contact in new[] { listed, singleNote, notFavorite })
                    await service.DeleteContactAsync(contact.Id);
            }

            var text = output.ToString();
            StringAssert.Contains($"Contact: Report Listed{tag}", text);
            // The expected text puts "..." right after each note's content.
            StringAssert.Contains($"Project Listed{tag}...", text);
            StringAssert.Contains($"Business Listed{tag}...", text);
            StringAssert.DoesNotContain("Single" + tag, text);
            StringAssert.DoesNotContain("NotFav" + tag, text);
        }

        [Test]
        public void NoteAdd_MissingContact_Throws()
        {
            // This fresh store has no contacts, so a note for Id 42 must be refused.
            using var repository = new ContactNoteRepository(InMemory(nameof(NoteAdd_MissingContact_Throws)));
            Assert.ThrowsAsync<InvalidOperationException>(async () =>
                await repository.AddAsync(new ContactNote { ContactId = 42, Content = "Orphan" }));
        }

        [Test]
        public async Task NoteGetUpdateDelete()
        {
            var context = InMemory(nameof(NoteGetUpdateDelete));
            var contact = NewContact("Owner");
            context.Contacts.Add(contact);
            // Saving first gives the contact its generated Id, which the note needs.
            await context.SaveChangesAsync();
            using var repository = new ContactNoteRepository(context);
            var note = await repository.AddAsync(new ContactNote { ContactId = contact.Id, Content = "First", Category = "Project" });

            var found = await repository.GetByIdAsync(note.Id);
            // The note returned by Id is expected to come with its Contact filled in.
            Assert.AreEqual("Owner", found.Contact!.LastName);
            // Builds a new object with the existing Id and passes the original creation date along
            // with the changed content.
            Assert.IsTrue(await repository.UpdateAsync(new ContactNote { Id = note.Id, ContactId = contact.Id, Content = "Changed", DateCreated = note.DateCreated }));
            Assert.AreEqual("Changed", (await repository.GetByIdAsync(note.Id)).Content);
            // Id 999 matches no note, so the update must return false.
            Assert.IsFalse(await repository.UpdateAsync(new ContactNote { Id = 999, ContactId = contact.Id, Content = "None" }));
            Assert.IsTrue(await repository.DeleteAsync(note.Id));
            Assert.IsNull(await repository.GetByIdAsync(note.Id));
            Assert.IsFalse(await repository.DeleteAsync(note.Id));
        }

        [Test]
        public async Task NoteQueriesAndCounts()
        {
            var context = InMemory(nameof(NoteQueriesAndCounts));
            Contact first = NewContact("First"), second = NewContact("Second");
            context.Contacts.AddRange(first, second);
            await context.SaveChangesAsync();
            using var repository = new ContactNoteRepository(context);
            var project = await repository.AddAsync(new ContactNote { ContactId = first.Id, Content = "Kick-off meeting", Category = "Project" });
            var old = await repository.AddAsync(new ContactNote { ContactId = first.Id, Content = "Lunch", Category = "Personal" });
            await repository.AddAsync(new ContactNote { ContactId = second.Id, Content = "Contract", Category = "Business" });
            old.DateCreated = DateTime.Now.AddDays(-10);
            // The context still tracks the old note, so changing its date and saving backdates it
            // by ten days without going through the repository.
            await context.SaveChangesAsync();

            // The store holds three notes: two for the first contact and one for the second.
            Assert.AreEqual(2, (await repository.GetByContactIdAsync(first.Id)).Count);
            Assert.AreEqual(project.Id, (await repository.GetByCategoryAsync("PROJECT")).Single().Id);
            // A category of only a space returns nothing rather than matching every note.
            Assert.IsEmpty(await repository.GetByCategoryAsync(" "));
            Assert.AreEqual(project.Id, (await repository.SearchAsync("MEETING")).Single().Id);
            // The search finds "business" in the category of the Contract note, so search covers
            // categories as well as content.
            Assert.AreEqual("Contract", (await repository.SearchAsync("business")).Single().Content);
            Assert.IsEmpty(await repository.SearchAsync(""));
            // Only the two notes created now fall within 7 days, but all three fall after the
            // 11-day cutoff.
            Assert.AreEqual(2, (await repository.GetRecentAsync(7)).Count);
            Assert.AreEqual(3, (await repository.GetNotesAfterDateAsync(DateTime.Now.AddDays(-11))).Count);
            Assert.AreEqual(2, await repository.GetCountByContactAsync(first.Id));
            Assert.AreEqual(3, await repository.GetCountAsync());
        }

        [Test]
        public async Task ContactsByCompany_IgnoresCase_AndRefusesBlankName()
        {
            var context = InMemory(nameof(ContactsByCompany_IgnoresCase_AndRefusesBlankName));
            context.Contacts.AddRange(NewContact("Inside"), NewContact("Outside", "Other Corp"));
            await context.SaveChangesAsync();
            using var service = new ContactService(context);

            // "tech CORP" matches "Tech Corp" but not "Other Corp". A blank company name must
            // throw ArgumentException.
            Assert.AreEqual("Inside", (await service.GetContactsByCompanyAsync("tech CORP")).Single().LastName);
            Assert.ThrowsAsync<ArgumentException>(async () => await service.GetContactsByCompanyAsync(" "));
        }

        [Test]
        public async Task GetPaged_ValuesBelowOne_GiveFirstPageOfTen()
        {
            var context = InMemory(nameof(GetPaged_ValuesBelowOne_GiveFirstPageOfTen));
            // Range(10, 12) yields 10 to 21, giving twelve contacts from Paged10 to Paged21.
            context.Contacts.AddRange(Enumerable.Range(10, 12).Select(i => NewContact("Paged" + i)));
            await context.SaveChangesAsync();
            using var repository = new ContactRepository(context);

            // A page and a size below one must give 10 contacts, with Paged10, the first added and
            // the lowest by name, at the start.
            var page = repository.GetPaged(0, 0);
            Assert.AreEqual(10, page.Count);
            Assert.AreEqual("Paged10", page[0].LastName);
        }

        [Test]
        public async Task Update_FromFreshObject_KeepsStoredCreationDate()
        {
            using var repository = new ContactRepository(InMemory(nameof(Update_FromFreshObject_KeepsStoredCreationDate)));
            var stored = await repository.AddAsync(NewContact("Created"));
            var created = stored.DateCreated;
            // Each call builds a new object with the stored Id, new field values and a default
            // DateCreated.
            Contact Edited() => new Contact { Id = stored.Id, FirstName = "Edited", LastName = "Created", Email = "Created@test.com", PhoneNumber = "555-555-0001" };

            Assert.IsTrue(await repository.UpdateAsync(Edited()));
            Assert.IsTrue(repository.Update(Edited()));
            Assert.AreEqual("Edited", stored.FirstName);
            // After both updates, the object AddAsync returned shows the new first name but keeps
            // its creation date. So an update copies the new values onto the stored entity without
            // taking DateCreated from the incoming object.
            Assert.AreEqual(created, stored.DateCreated);
        }
    }
}
