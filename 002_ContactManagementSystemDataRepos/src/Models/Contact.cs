/*
 * A contact row for the soft-delete repositories. Only Id, the flags and the timestamps cannot be
 * null.
 */
namespace ContactManagementSystem.Models
{
    /// <summary>
    /// A contact; deleting one only clears IsActive
    /// </summary>
    public class Contact
    {
        public int Id { get; set; }

        public string? FirstName { get; set; }

        public string? LastName { get; set; }

        public string? Email { get; set; }

        public string? Phone { get; set; }

        public string? Company { get; set; }

        public bool IsFavorite { get; set; }

        /// <summary>
        /// The tests expect the repositories to list and count only active contacts.
        /// </summary>
        public bool IsActive { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }
    }
}
