using ContactManagementSystem.Models;

namespace ContactManagementSystem
{
    /// <summary>
    /// Console input and output helpers used by the menu actions
    /// </summary>
    partial class Program
    {
        /// <summary>
        /// Kinds of message, each shown in its own colour
        /// </summary>
        enum MessageType
        {
            Success,
            Error,
            Info
        }

        /// <summary>
        /// Displays a message in the colour of its type
        /// </summary>
        /// <param name="message">The message to show</param>
        /// <param name="type">Success, error or information</param>
        static void DisplayMessage(string message, MessageType type)
        {
            Console.ForegroundColor = type switch
            {
                MessageType.Success => ConsoleColor.Green,
                MessageType.Error => ConsoleColor.Red,
                _ => ConsoleColor.Cyan
            };
            Console.WriteLine(message);
            Console.ResetColor();
        }

        /// <summary>
        /// Reads a line of input after a prompt
        /// </summary>
        /// <param name="prompt">The prompt to show</param>
        /// <param name="defaultValue">The value returned for an empty answer when empty answers are allowed</param>
        /// <param name="allowEmpty">Whether an empty answer is accepted</param>
        /// <returns>The trimmed answer, or the default value for an allowed empty answer</returns>
        static string GetUserInput(string prompt, string? defaultValue = null, bool allowEmpty = false)
        {
            // A required prompt asks again until something other than spaces is typed.
            while (true)
            {
                Console.Write($"{prompt}: ");
                string input = Console.ReadLine() ?? "";

                if (!string.IsNullOrWhiteSpace(input))
                    return input.Trim();

                if (allowEmpty)
                    return defaultValue ?? string.Empty;

                DisplayMessage("This field is required. Please enter a value.", MessageType.Error);
            }
        }

        /// <summary>
        /// Reads a whole number after a prompt, asking again until one is typed
        /// </summary>
        /// <param name="prompt">The prompt to show</param>
        /// <returns>The number typed</returns>
        static int GetNumericInput(string prompt)
        {
            while (true)
            {
                if (int.TryParse(GetUserInput(prompt), out int value))
                    return value;

                DisplayMessage("Please enter a valid whole number.", MessageType.Error);
            }
        }

        /// <summary>
        /// Displays contacts as a table of ID, name, email, phone, company and favourite
        /// </summary>
        /// <param name="contacts">The contacts to show</param>
        static void DisplayContactsTable(List<Contact> contacts)
        {
            // Longer values push later columns out of line instead of being cut.
            Console.WriteLine(new string('-', 100));
            Console.WriteLine("{0,-5} {1,-20} {2,-27} {3,-15} {4,-20} {5,-8}",
                "ID", "Name", "Email", "Phone", "Company", "Favorite");
            Console.WriteLine(new string('-', 100));

            foreach (var contact in contacts)
            {
                Console.WriteLine("{0,-5} {1,-20} {2,-27} {3,-15} {4,-20} {5,-8}",
                    contact.Id,
                    contact.GetFullName(),
                    contact.Email,
                    contact.PhoneNumber,
                    contact.Company ?? "",
                    contact.IsFavorite ? "Yes" : "No");
            }

            Console.WriteLine(new string('-', 100));
        }
    }
}
