namespace ContactManagementSystem.Models
{
    /// <summary>
    /// A note kept for one contact; deleting one only clears IsActive
    /// </summary>
    public class ContactNote
    {
        public int Id { get; set; }

        public int ContactId { get; set; }

        public Contact? Contact { get; set; }

        public string? Title { get; set; }

        public string? Content { get; set; }

        public string Category { get; set; } = string.Empty;

        public bool IsActive { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }
    }
}
