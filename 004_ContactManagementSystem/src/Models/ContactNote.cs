/*
 * A note row tied to one contact through ContactId; Contact is the navigation property to that
 * contact.
 */
namespace ContactManagementSystem.Models
{
    /// <summary>
    /// A note kept for one contact
    /// </summary>
    public class ContactNote
    {
        public int Id { get; set; }

        public int ContactId { get; set; }

        public Contact? Contact { get; set; }

        public string Content { get; set; } = string.Empty;

        public string? Category { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
