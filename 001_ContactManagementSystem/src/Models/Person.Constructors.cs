namespace ContactManagementSystem.Models
{
    /// <summary>
    /// Constructors of Person; Contact calls both
    /// </summary>
    public partial class Person
    {
        /// <summary>
        /// Creates a person with empty names
        /// </summary>
        public Person()
        {
        }

        /// <summary>
        /// Creates a person with the given names
        /// </summary>
        /// <param name="firstName">First name of the person</param>
        /// <param name="lastName">Last name of the person</param>
        public Person(string firstName, string lastName)
        {
            FirstName = firstName;
            LastName = lastName;
        }
    }
}
