/*
 * Maps a contact row to the Contacts table and adds contact rules on top of the name fields
 * inherited from Person. Data annotations set column names, types and lengths for the database,
 * while Validate enforces a smaller set of checks in code and refreshes DateModified; the
 * repository calls Validate before every insert and update. The other methods format the contact
 * for the console, listing only the optional fields that hold text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ContactManagementSystem.Models
{
    [Table("Contacts")]
    public class Contact : Person
    {
        /// <summary>
        /// The database assigns this value on insert, so a new Contact keeps 0 until the repository
        /// saves it, and the generated Id is then set on the same object.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required(ErrorMessage = "Email is required")]
        [EmailAddress(ErrorMessage = "Invalid email format")]
        [MaxLength(255)]
        [Column("Email", TypeName = "varchar(255)")]
        public string Email { get; set; } = string.Empty;

        [Required(ErrorMessage = "Phone number is required")]
        [Phone(ErrorMessage = "Invalid phone number format")]
        [MaxLength(20)]
        [Column("PhoneNumber", TypeName = "varchar(20)")]
        public string PhoneNumber { get; set; } = string.Empty;

        [MaxLength(500)]
        [Column("Address", TypeName = "varchar(500)")]
        public string? Address { get; set; }

        [MaxLength(200)]
        [Column("Company", TypeName = "varchar(200)")]
        public string? Company { get; set; }

        [MaxLength(100)]
        [Column("JobTitle", TypeName = "varchar(100)")]
        public string? JobTitle { get; set; }

        [MaxLength(1000)]
        [Column("Notes", TypeName = "text")]
        public string? Notes { get; set; }

        [Required]
        [Column("IsFavorite")]
        public bool IsFavorite { get; set; } = false;

        [Required]
        [Column("DateCreated")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Column("DateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Default constructor for Contact
        /// </summary>
        public Contact() : base()
        {
            // Both timestamps use UTC but come from two separate clock reads, so they can differ
            // by a few ticks.
            DateCreated = DateTime.UtcNow;
            DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Constructor for Contact with essential information
        /// </summary>
        /// <param name="firstName">The first name of the contact</param>
        /// <param name="lastName">The last name of the contact</param>
        /// <param name="email">The email address of the contact</param>
        /// <param name="phoneNumber">The phone number of the contact</param>
        public Contact(string firstName, string lastName, string email, string phoneNumber) : base(firstName, lastName)
        {
            Email = email;
            PhoneNumber = phoneNumber;
            DateCreated = DateTime.UtcNow;
            DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Validates the contact information
        /// </summary>
        public void Validate()
        {
            // Checks run in this order, and the first failure throws ArgumentException, so a
            // contact with several problems reports only the first one. DateModified is touched
            // only when every check passes.
            if (string.IsNullOrWhiteSpace(FirstName))
                throw new ArgumentException("First name cannot be empty");

            if (string.IsNullOrWhiteSpace(LastName))
                throw new ArgumentException("Last name cannot be empty");

            // Whitespace-only values count as empty here. Beyond that, the email rule below only
            // needs an '@' and a '.' somewhere, in either order, so 'a.b@c' passes and 'a@b'
            // fails.
            if (string.IsNullOrWhiteSpace(Email))
                throw new ArgumentException("Email cannot be empty");

            // The length rule below counts characters, not digits, so separators count toward the
            // minimum of 10: '555-123-45' has 10 characters and passes.
            if (string.IsNullOrWhiteSpace(PhoneNumber))
                throw new ArgumentException("Phone number cannot be empty");

            // Basic email validation
            if (!Email.Contains("@") || !Email.Contains("."))
                throw new ArgumentException("Invalid email format");

            // Basic phone validation
            if (PhoneNumber.Length < 10)
                throw new ArgumentException("Phone number must have at least 10 digits");

            // Update modified date
            DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets formatted contact information
        /// </summary>
        /// <returns>Formatted contact details</returns>
        public string GetContactInfo()
        {
            // The phone line always has the fixed (+251) prefix in front of the stored number.
            // Each later line is appended only when its field is neither null nor empty, so
            // whitespace-only values still print.
            var info = $"Email: {Email}\nPhone: (+251) {PhoneNumber}";
            if (!string.IsNullOrEmpty(Address))
                info += $"\nAddress: {Address}";
            if (!string.IsNullOrEmpty(Company))
                info += $"\nCompany: {Company}";
            if (!string.IsNullOrEmpty(JobTitle))
                info += $"\nJob Title: {JobTitle}";
            if (!string.IsNullOrEmpty(Notes))
                info += $"\nNotes: {Notes}";

            return info;
        }

        /// <summary>
        /// Updates the modified timestamp
        /// </summary>
        public void UpdateModifiedDate()
        {
            // Only sets the timestamp and does not save, so the new value reaches the database
            // only through a later update.
            DateModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Checks if the contact matches search criteria
        /// </summary>
        /// <param name="searchTerm">Term to search for</param>
        /// <returns>True if contact matches search term</returns>
        public bool MatchesSearchTerm(string searchTerm)
        {
            // Names, email and company are compared in lower case, so 'SMI' matches 'Smith', while
            // the phone number is compared exactly as typed. Address is not searched here, and a
            // null searchTerm throws.
            var lowerSearchTerm = searchTerm.ToLower();
            return FirstName.ToLower().Contains(lowerSearchTerm) ||
                   LastName.ToLower().Contains(lowerSearchTerm) ||
                   Email.ToLower().Contains(lowerSearchTerm) ||
                   PhoneNumber.Contains(searchTerm) ||
                   (Company?.ToLower().Contains(lowerSearchTerm) ?? false);
        }

        public override string GetFullName()
        {
            return $"{FirstName} {LastName}";
        }

        /// <summary>
        /// Prints the Id and full name, then each optional field only when it has text, and the
        /// favorite line only when IsFavorite is true. Dates are not printed here.
        /// </summary>
        public override void DisplayInfo()
        {
            Console.WriteLine($"Contact ID {Id}: {GetFullName()}");
            Console.WriteLine($"  Email: {Email}");
            Console.WriteLine($"  Phone: (+251) {PhoneNumber}");

            // Only show optional fields if they have values
            if (!string.IsNullOrEmpty(Address))
                Console.WriteLine($"  Address: {Address}");

            if (!string.IsNullOrEmpty(Company))
                Console.WriteLine($"  Company: {Company}");

            if (!string.IsNullOrEmpty(JobTitle))
                Console.WriteLine($"  Job Title: {JobTitle}");

            if (!string.IsNullOrEmpty(Notes))
                Console.WriteLine($"  Notes: {Notes}");

            // Favorite status (only show if true)
            if (IsFavorite)
                Console.WriteLine($"  ⭐ Favorite Contact");
        }

        /// <summary>
        /// Returns string representation of contact
        /// </summary>
        /// <returns>String with contact information</returns>
        public override string ToString()
        {
            // Unlike Person.ToString, this includes email and phone, and the phone appears without
            // the prefix used by the display methods.
            return $"{GetFullName()} - {Email} - {PhoneNumber}";
        }
    }
}
