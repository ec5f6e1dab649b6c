namespace ContactManagementSystem.Models
{
    /// <summary>
    /// Base class representing a person
    /// </summary>
    public partial class Person
    {
        /// <summary>
        /// First name of the person
        /// </summary>
        public string FirstName { get; set; } = string.Empty;


        /// <summary>
        /// Last name of the person
        /// </summary>
        public string LastName { get; set; } = string.Empty;


        /// <summary>
        /// Gets the full name of the person
        /// </summary>
        /// <returns>Full name as "FirstName LastName"</returns>
        public virtual string GetFullName()
        {
            // Names are joined with one space, so an empty last name leaves a trailing space.
            return $"{FirstName} {LastName}";
        }


        /// <summary>
        /// Displays basic person information
        /// </summary>
        public virtual void DisplayInfo()
        {
            // Subclasses override this to show more fields.
            Console.WriteLine($"Name: {GetFullName()}");
        }


        /// <summary>
        /// Returns string representation of person
        /// </summary>
        /// <returns>String with person information</returns>
        public override string ToString()
        {
            return $"{GetFullName()}";
        }
    }
}
