namespace ContactManagementSystem.Models
{
    /// <summary>
    /// A contact with its notes. FirstName and LastName come from Person.
    /// </summary>
    public class Contact : Person
    {
        public int Id { get; set; }

        public string Email { get; set; } = string.Empty;

        public string PhoneNumber { get; set; } = string.Empty;

        public string? Company { get; set; }

        public bool IsFavorite { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        /// <summary>
        /// Notes kept for this contact in the ContactNotes table
        /// </summary>
        public ICollection<ContactNote> Notes { get; set; } = new List<ContactNote>();

        /// <summary>
        /// Validates the contact information with the same rules as the menu program's contact
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
                throw new ArgumentException("First name cannot be empty");

            if (string.IsNullOrWhiteSpace(LastName))
                throw new ArgumentException("Last name cannot be empty");

            if (string.IsNullOrWhiteSpace(Email))
                throw new ArgumentException("Email cannot be empty");

            if (string.IsNullOrWhiteSpace(PhoneNumber))
                throw new ArgumentException("Phone number cannot be empty");

            // Basic email validation
            if (!Email.Contains("@") || !Email.Contains("."))
                throw new ArgumentException("Invalid email format");

            // Basic phone validation
            if (PhoneNumber.Length < 10)
                throw new ArgumentException("Phone number must have at least 10 digits");
        }
    }
}
