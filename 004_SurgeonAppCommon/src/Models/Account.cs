using System.Text.RegularExpressions;

namespace SurgeonApp.Common.Models
{
    /// <summary>
    /// The credentials a user signs in with, and the checks of what a user types as an e-mail
    /// address or a user name.
    /// </summary>
    public class Account
    {
        static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        static readonly Regex UserNameRegex = new Regex(@"^[A-Za-z0-9._-]+$");

        public string Username { get; set; }

        public string Password { get; set; }

        public static bool ValidateEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && EmailRegex.IsMatch(email);
        }

        public static bool ValidateUserName(string userName)
        {
            return !string.IsNullOrEmpty(userName) && UserNameRegex.IsMatch(userName);
        }
    }
}
