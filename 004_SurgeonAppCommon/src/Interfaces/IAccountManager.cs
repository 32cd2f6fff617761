using Lorlatro.Common.Models;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    /// <summary>
    /// Manages SurgeonApp user accounts
    /// </summary>
    public interface IAccountManager
    {
        /// <summary>
        /// Determines if there is an active user session
        /// </summary>
        /// <returns>a <see cref="System.Boolean"/> indicating if the user is currently logged in</returns>
        bool IsLoggedIn();

        /// <summary>
        /// Initiates a login request with the provided username and password
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="System.Boolean"/></returns>
        Task<AsyncResponse<bool>> LoginAsync(string username, string password, System.Threading.CancellationToken ct);

        /// <summary>
        /// Initiates a login request with the provided username and password
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="System.Boolean"/></returns>
        AsyncResponse<bool> Login( string username, string password, System.Threading.CancellationToken ct );

        /// <summary>
        /// Sets the login status to <see cref="System.Boolean.FalseString"/>
        /// </summary>
        Task<bool> SignOut();

        /// <summary>
        /// Validates if the provided username is not already in use
        /// </summary>
        /// <param name="username">the username</param>
        /// <returns>
        ///     null: is valid username
        ///     message: not a valid username with error message
        /// </returns>
        Task<AsyncResponse<string>> ValidateNewUserNameAsync(string username);

        /// <summary>
        /// Initiates a request to create a user account
        /// </summary>
        /// <param name="user">the logged in user</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="User"/></returns>
        Task<AsyncResponse<User>> CreateUserAsync(User user);

        /// <summary>
        /// Initiates a request to update an existing user account
        /// </summary>
        /// <param name="user">the logged in user</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="User"/></returns>
        Task<AsyncResponse<User>> UpdateUserAsync(User user);

        /// <summary>
        /// Initiates a request to retrieve information regarding the logged in user
        /// </summary>
        /// <param name="id">the logged in user's id</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="User" /></returns>
        Task<AsyncResponse<User>> GetUserAsync(string id, System.Threading.CancellationToken ct);


        /// <summary>
        /// Initiates a request to update the logged in user's password
        /// </summary>
        /// <param name="user">the logged in user</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="bool" /></returns>
        Task<AsyncResponse<bool>> UpdateUserPasswordAsync(User user, string password);

        /// <summary>
        /// Initiates a request to send the provided user an email containing
        /// a link for changing their password
        /// </summary>
        /// <param name="usernameOrEmail">the logged in user's username</param>
        /// <returns>a <see cref="AsyncResponse{T}" /> of type <see cref="bool" /></returns>
        Task<AsyncResponse<bool>> SendForgotPasswordEmailAsync(string usernameOrEmail);
    }
}
