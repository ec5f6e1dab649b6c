/*
 * Runs top-level statements in order. It creates the schema through a short-lived context, then
 * opens two repositories that last for the rest of the run. The note needs the contact's generated
 * Id, so the contact is added first.
 */
using ContactManagementSystem.Data.Context;
using ContactManagementSystem.Data.Repositories;
using ContactManagementSystem.Models;

// A short example of the data library: it creates the schema, adds a contact and a note, and
// prints what the repositories return before and after a soft delete.
using (var context = new AppDbContext())
    context.Database.EnsureCreated();

// The using declarations dispose both repositories when the program ends.
using var contacts = new ContactRepository();
using var notes = new ContactNoteRepository();

// The returned contact carries the generated Id that every later call uses.
var contact = await contacts.AddAsync(new Contact
{
    FirstName = "Ada",
    LastName = "Lovelace",
    Email = "ada@example.com",
    Phone = "0911223344",
    Company = "Analytical Engines",
    IsFavorite = true
});
var note = await notes.AddAsync(new ContactNote
{
    ContactId = contact.Id,
    Title = "First meeting",
    Content = "Talked about the engine's programs.",
    Category = "Business"
});
Console.WriteLine($"Added contact {contact.Id} and note {note.Id}");

void PrintContacts(string heading, List<Contact> list)
{
    Console.WriteLine($"\n{heading} ({list.Count}):");
    foreach (var c in list)
        Console.WriteLine($"  {c.Id}: {c.FirstName} {c.LastName} <{c.Email}> {c.Company}{(c.IsFavorite ? " *" : "")}");
}

void PrintNotes(string heading, List<ContactNote> list)
{
    Console.WriteLine($"\n{heading} ({list.Count}):");
    foreach (var n in list)
        Console.WriteLine($"  {n.Id}: [{n.Category}] {n.Title}: {n.Content}");
}

PrintContacts("Active contacts", await contacts.GetAllAsync());
PrintContacts("Search 'lovelace'", await contacts.SearchAsync("lovelace"));
PrintNotes($"Notes of contact {contact.Id}", await notes.GetByContactIdAsync(contact.Id));

// The note is deleted before its contact. Both deletes only mark the rows inactive.
await notes.DeleteAsync(note.Id);
await contacts.DeleteAsync(contact.Id);
Console.WriteLine($"\nSoft-deleted note {note.Id} and contact {contact.Id}");

// The second listing is expected to leave out both soft-deleted rows, even though they are still
// in the tables.
PrintContacts("Active contacts", await contacts.GetAllAsync());
PrintNotes($"Notes of contact {contact.Id}", await notes.GetByContactIdAsync(contact.Id));
Console.WriteLine($"\nActive contacts: {await contacts.GetCountAsync()}, active notes: {await notes.GetCountAsync()}");
