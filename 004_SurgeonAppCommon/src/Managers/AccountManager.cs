/*
 * Manages the signed-in account against a remote API. It logs in with a password grant and keeps
 * the returned token and user in Settings, with a 30-day expiry computed on the device. It also
 * fetches, validates, creates and updates users, and sends password-reset and password-update
 * requests. Most public methods catch failures and return an AsyncResponse carrying an
 * ApiException with localized text from device; LoginAsync and GetUserAsync let cancellation
 * through. Login state lives only in Settings, so IsLoggedIn reflects what LoginAsync wrote until
 * the expiry passes or SignOut clears it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Services;
using CommonServiceLocator;
using Newtonsoft.Json;
using PCLStorage;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Models;

namespace SurgeonApp.Common.Managers
{
  /// <summary>
  /// Public async methods wrap private HTTP helpers. The public methods translate exceptions into
  /// AsyncResponse errors, while the private helpers throw ApiException or let other exceptions
  /// escape.
  /// </summary>
  public class AccountManager : ManagerBase<AccountManager>, IAccountManager
  {
    #region Member Variables
    #endregion

    #region Public Members

    #region Properties
    public string AuthenticationToken
    {
      get
      {
        // The token counts only while the stored expiry is set and later than now. For example,
        // after a login at noon on day 1 the expiry is noon on day 31, and from then on this
        // returns an empty string.
        if (Settings.TokenExpiration != null && DateTime.Compare((DateTime)
                                                 Settings.TokenExpiration, DateTime.Now) > 0)
        {
          return Settings.AuthenticationToken;
        }
        return string.Empty;
      }
    }

    public Account Account
    {
      get;
      set;
    }

    public User User
    {
      get;
      set;
    }
    #endregion

    public bool IsLoggedIn()
    {
      // Depends only on the stored token and its expiry, so no network call is made and a token
      // the server has revoked still reads as logged in.
      return !string.IsNullOrEmpty(AuthenticationToken);
    }
    #region Constructor

    public AccountManager()
    {
    }
    public AsyncResponse<bool> Login(string username,
                                     string password,
                                     CancellationToken ct)
    {
      // Runs LoginAsync on the thread pool and blocks the caller until it finishes. Reading Result
      // wraps any exception that LoginAsync throws, including its rethrown cancellation, in an
      // AggregateException.
      return Task.Run(async () => await LoginAsync(
        username,
        password,
        ct).ConfigureAwait(
        false))
                 .Result;
    }
    #endregion

    #region GetLogin

    public async Task<AsyncResponse<bool>> LoginAsync(string username,
                                                      string password,
                                                      CancellationToken ct)
    {
      // Rejects empty or whitespace-only credentials before any request is made.
      if (string.IsNullOrWhiteSpace(username) ||
          string.IsNullOrWhiteSpace(password))
      {
        return new AsyncResponse<bool>(
          new ApiException(
            device.GetString("LOGIN_ERROR"),
            device.GetString("PROVIDE_USERNAME_PASSWORD")));
      }

      try
      {
        var response = await AuthorizeUserAsync(
          username,
          password,
          ct).ConfigureAwait(
          false);
        // A user with no usergroups is refused even when authentication succeeded, because the
        // groups feed the analytics user type below.
        if (response.User != null &&
            response.User.usergroups != null &&
            response.User.usergroups.Count > 0)
        {
          // A user with groups but no token is still a failure. Nothing has been written to
          // Settings yet, so a previous session's values stay as they were.
          if (String.IsNullOrEmpty(response.AuthenticationToken))
          {
            return new AsyncResponse<bool>(new ApiException("INVALID_TOKEN"));
          }
          Settings.AuthenticationToken = response.AuthenticationToken;

          Settings.User = response.User;

          // The expiry is set locally to 30 days from now and is not taken from the server
          // response. AuthenticationToken compares against it.
          Settings.TokenExpiration = DateTime.Now.AddDays(30);
          Settings.ConsentFormUrl = response.User.logingate;

          // Records the user's groups as a comma-separated list on the analytics service. SignOut
          // resets this to an empty string.
          ServiceLocator.Current.GetInstance<IAnalytics>().UserType = response.User.usergroups.ToCommaSeparatedList();
          return new AsyncResponse<bool> {
                                           ResponseObject = true
                                         };
        }
        else
        {
          return new AsyncResponse<bool>(
            new ApiException(
              device.GetString("LOGIN_ERROR"),
              device.GetString("INVALID_USER_GROUPS")));
        }
      }
      catch (OperationCanceledException)
      {
        throw;
      }
      catch (ApiException apiEx)
      {
        return new AsyncResponse<bool>(apiEx);
      }
      catch (AggregateException ae)
      {
        // An AggregateException wrapping a WebException is reported as a connection problem. Any
        // other inner exception is reported as an unknown login error.
        if(ae.InnerException is WebException)
          return new AsyncResponse<bool>(
            new ApiException(
            device.GetString("LOGIN_ERROR"),
            device.GetString("CONNECTION_REQUIRED_MESSAGE")));
        else
          return new AsyncResponse<bool>(
            new ApiException(
            device.GetString("LOGIN_ERROR"),
            device.GetString("UNKNOWN_LOGIN_ERROR")));
      }
      catch (Exception)
      {
        return new AsyncResponse<bool>(
          new ApiException(
            device.GetString("LOGIN_ERROR"),
            device.GetString("UNKNOWN_LOGIN_ERROR")));
      }
    }
    #endregion
    #region Forgot Password
    public async Task<AsyncResponse<bool>> SendForgotPasswordEmailAsync(string usernameOrEmail) {
      try {
        // ResetPassword calls EnsureSuccessStatusCode, so a non-success status throws. That
        // exception falls through to the bare catch and becomes GENERIC_ERROR.
        var response = await ResetPassword(usernameOrEmail).ConfigureAwait(false);
        // On success the result carries neither an error nor a response object.
        if(response != null)
          return new AsyncResponse<bool>();
        return new AsyncResponse<bool>(new ApiException(device.GetString("ERROR"), device.GetString("GENERIC_ERROR")));
      }
      catch(ApiException e) {
        return new AsyncResponse<bool>(e);
      }
      catch {
        return new AsyncResponse<bool>(new ApiException(device.GetString("ERROR"), device.GetString("GENERIC_ERROR")));
      }
    }
    #endregion
    #region Logout

    public async Task<bool> SignOut()
    {
      // The steps run in order, and their AsyncResponse results are not inspected, so SignOut
      // returns true even when a step reported an error.
      await DeleteDatabasesOnLogoutAsync().ConfigureAwait(false);
      await ClearRecentSearchesOnLogoutAsync().ConfigureAwait(false);
      ServiceLocator.Current.GetInstance<IAnalytics>().UserType = "";
      // Runs even when DeleteDatabasesOnLogoutAsync failed before reaching its own
      // ClearUserSettings call.
      Settings.ClearUserSettings();
      return true;
    }
    #endregion

    #region Get User

    public async Task<AsyncResponse<User>> GetUserAsync(string id,
                                                        CancellationToken ct)
    {
      try
      {
        // ClientGetUser returns null for a Forbidden status, so a successful response here can
        // hold a null user.
        var user = await ClientGetUser(
          id,
          ct).ConfigureAwait(
          false);
        return new AsyncResponse<User> {
                                         ResponseObject = user
                                       };
      }
      catch (OperationCanceledException)
      {
        throw;
      }
      catch (Exception ex)
      {
        // An ApiException keeps its own message. Other exceptions are mapped to a connection
        // message when an AggregateException wraps a WebException, and to GENERIC_ERROR otherwise.
        if (ex is ApiException)
        {
          return new AsyncResponse<User>(ex as ApiException);
        }
        if (ex is HttpRequestException)
        {
          return new AsyncResponse<User>(
            new ApiException(
              device.GetString("ERROR"),
              device.GetString("GENERIC_ERROR")));
        }
        if (ex is AggregateException)
        {
          if (ex.InnerException is WebException)
            return new AsyncResponse<User>(
              new ApiException(
                device.GetString("ERROR"),
                device.GetString("CONNECTION_REQUIRED_MESSAGE")));
          else
            return new AsyncResponse<User>(
              new ApiException(
                device.GetString("ERROR"),
                device.GetString("GENERIC_ERROR")));
        }
        return new AsyncResponse<User>(
          new ApiException(
            device.GetString("ERROR"),
            device.GetString("GENERIC_ERROR")));
      }
    }
    #endregion

    #region Update

    public async Task<AsyncResponse<bool>> UpdateUserPasswordAsync(
      User user,
      string password)
    {
      try
      {
        // A null user throws when id is read inside the try, and the general catch reports it as
        // GENERIC_ERROR.
        await UpdatePasswordAsync(
          user.id,
          password).ConfigureAwait(
          false);
        return new AsyncResponse<bool> {
                                         ResponseObject = true
                                       };
      }
      catch (ApiException ex)
      {
        return new AsyncResponse<bool>(ex);
      }
      catch (Exception)
      {
        return new AsyncResponse<bool>(
          new ApiException(
            device.GetString("ERROR"),
            device.GetString("GENERIC_ERROR")));
      }
    }
    #endregion

    #endregion
    #region Private members
    #region AuthorizeUserLogin

    private async Task<AuthorizeUserResponse> AuthorizeUserAsync(
      string username,
      string password,
      CancellationToken ct)
    {
      // The credentials travel as URL parameters together with a password grant type and a
      // "_method" override of GET.
      var parameters = new UrlParameters {
                                           {
                                             "_method",
                                             "GET"
                                           },
                                           {
                                             "grant_type",
                                             "password"
                                           },
                                           {
                                             "password",
                                             password
                                           },
                                           {
                                             "username",
                                             username
                                           }
                                         };
      try
      {
        var apiParameters = ServiceLocator.Current.GetInstance<IApiParameters>().Get();
        // This token source is separate from ct. The caller's token is only checked after the
        // request has returned.
        var tokenSource = new CancellationTokenSource();
        var url = apiParameters.AuthenticationPath;
        var responseContent = await new ApiService(
          apiParameters,
          tokenSource).GetAsync<string>(
          url,
          parameters,
          false).ConfigureAwait(
          false);

        ct.ThrowIfCancellationRequested();

        // Copies oauth2token and user from the authentication response. LoginAsync validates both.
        var response =
          JsonConvert.DeserializeObject<AuthenticateResponse>(responseContent);
        return new AuthorizeUserResponse(
          "",
          null,
          null) {
                  AuthenticationToken = response.oauth2token,
                  User = response.user
                };
      }
      catch (OperationCanceledException)
      {
        throw;
      }
      catch (ApiException)
      {
        throw;
      }
      catch (Exception)
      {
        throw;
      }
    }
    #endregion

    #region Get User
    private async Task<User> ClientGetUser(string userId,
                                            CancellationToken ct)
    {
      // As in AuthorizeUserAsync, the service gets a new token source, while ct is passed to
      // GetAsync and checked again after the body is read.
      var tokenSource = new CancellationTokenSource();
      var url = $"users/{userId}";
      using (var response = await new ApiService(ServiceLocator.Current.GetInstance<IApiParameters>().Get(), tokenSource).GetAsync(url,
          ct,
          true).ConfigureAwait(false))
      {
        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        ct.ThrowIfCancellationRequested();

        // Handling by status: 404 and 502 become FILE_INACTIVE_OR_NOT_FOUND, 403 yields null
        // without an error, and any other failure is parsed as an API error body.
        if (!response.IsSuccessStatusCode)
        {
          switch (response.StatusCode)
          {
            case HttpStatusCode.NotFound:
            case HttpStatusCode.BadGateway:
              throw new ApiException(
                device.GetString("ERROR"),
                device.GetString("FILE_INACTIVE_OR_NOT_FOUND"));
            case HttpStatusCode.Forbidden:
              return null;
            default:
              try
              {
                // could be JSON error
                var error =
                  JsonConvert.DeserializeObject<ApiError>(responseContent);
                // This ApiException is rethrown by the next catch, so it is not replaced by the
                // generic fallback, which applies only when the body cannot be deserialized.
                throw new ApiException(device, error,"");
              }
              catch (ApiException)
              {
                throw;
              }
              catch
              {
                // The fallback uses the ERROR string for both the title and the message.
                throw new ApiException(
                  device.GetString("ERROR"),
                  device.GetString("ERROR"));
              }
          }
        }
        else
        {
          var user = JsonConvert.DeserializeObject<User>(responseContent);
          return user;
        }
      }
    }
    #endregion
    #region Reset Password
    private async Task<HttpResponseMessage> ResetPassword(
      string usernameOrEmail)
    {
      var apiParameters = ServiceLocator.Current.GetInstance<IApiParameters>().Get();
      using (var client = new HttpClient().BasicConection(
        apiParameters))
      {
        // The request is posted with no body. The username travels in the query string built by
        // ResetPasswordUrl.
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
        HttpResponseMessage requestResponse;
        using (requestResponse =
          await client.PostAsync(
            ResetPasswordUrl(usernameOrEmail),
            null))
        {
          // EnsureSuccessStatusCode throws HttpRequestException on a non-success status and
          // returns the same message on success.
          var response = requestResponse.EnsureSuccessStatusCode();
          return response;
        }
      }
    }
    string ResetPasswordUrl(string usernameOrEmail)
    {
      // The locale comes from Settings, and the username is escaped, with null sent as empty. For
      // example, "a b@x" becomes "a%20b%40x".
      return $"/forgot-password?currentLanguage={Settings.Locale}&username={Uri.EscapeDataString(usernameOrEmail ?? string.Empty)}";
    }
    #endregion

    #region Validate, Create and Update User
    public async Task<AsyncResponse<string>> ValidateNewUserNameAsync(string username)
    {
      try
      {
        // The service answers a free name with an empty body, and a taken or invalid one with an
        // API error.
        var responseContent = await SendUserRequestAsync(HttpMethod.Get,
          $"users/validate?username={Uri.EscapeDataString(username ?? string.Empty)}", null).ConfigureAwait(false);
        return new AsyncResponse<string> { ResponseObject = responseContent };
      }
      catch (ApiException ex)
      {
        return new AsyncResponse<string>(ex);
      }
      catch (Exception)
      {
        return new AsyncResponse<string>(new ApiException(device.GetString("ERROR"), device.GetString("GENERIC_ERROR")));
      }
    }

    /// <summary>
    /// Creating a user POSTs the serialized user to "users" and returns the user parsed from the
    /// response.
    /// </summary>
    public Task<AsyncResponse<User>> CreateUserAsync(User user) => SendUserAsync(HttpMethod.Post, "users", user);

    /// <summary>
    /// Updating a user PUTs to the user's own path built from its id, and the body has the same
    /// shape as in CreateUserAsync.
    /// </summary>
    public Task<AsyncResponse<User>> UpdateUserAsync(User user) => SendUserAsync(HttpMethod.Put, $"users/{user.id}", user);

    private async Task<AsyncResponse<User>> SendUserAsync(HttpMethod method, string url, User user)
    {
      try
      {
        // Serializes the user with Newtonsoft defaults. The response body is parsed back into a
        // new User rather than updating the one passed in.
        var responseContent = await SendUserRequestAsync(method, url, JsonConvert.SerializeObject(user)).ConfigureAwait(false);
        return new AsyncResponse<User> { ResponseObject = JsonConvert.DeserializeObject<User>(responseContent) };
      }
      catch (ApiException ex)
      {
        return new AsyncResponse<User>(ex);
      }
      catch (Exception)
      {
        return new AsyncResponse<User>(new ApiException(device.GetString("ERROR"), device.GetString("GENERIC_ERROR")));
      }
    }

    /// <summary>
    /// Sends a user request with the client credentials, as the password update does, and returns
    /// the body of a successful answer; a failed one throws the API error it carries.
    /// </summary>
    private async Task<string> SendUserRequestAsync(HttpMethod method, string url, string json)
    {
      var apiParameters = ServiceLocator.Current.GetInstance<IApiParameters>().Get();
      using (var client = new HttpClient().BasicConection(apiParameters))
      using (var request = new HttpRequestMessage(method, url))
      {
        // A null json sends no body, which is how the GET in ValidateNewUserNameAsync is made.
        if (json != null)
          request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        using (var response = await client.SendAsync(request).ConfigureAwait(false))
        {
          var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
          if (response.IsSuccessStatusCode)
            return responseContent;
          // Newtonsoft returns null for an empty body, which leads to the generic error. A
          // non-JSON body throws here instead, and callers report that as GENERIC_ERROR.
          var error = JsonConvert.DeserializeObject<ApiError>(responseContent);
          if (error == null)
            throw new ApiException(device.GetString("ERROR"), device.GetString("GENERIC_ERROR"));
          throw new ApiException(device, error, "");
        }
      }
    }
    #endregion

    #region UpdatePassword
    private async Task<string> UpdatePasswordAsync(string userId,
                                                   string newPassword)
    {
      var url = $"users/{userId}/updatepassword";
      var apiParameters = ServiceLocator.Current.GetInstance<IApiParameters>().Get();
      // The new password is sent twice as first and second, for example
      // {"password":{"first":"x","second":"x"}}.
      var passwordSet = new {password = new{ first = newPassword, second = newPassword } };
      var postContentAsString = JsonConvert.SerializeObject(passwordSet);
      using (var client = new HttpClient().BasicConection(
        apiParameters))
      {
        var postContent = new StringContent(
          postContentAsString,
          Encoding.UTF8,
          "application/json");
        HttpResponseMessage requestResponse;
        requestResponse = await client.PutAsync(
          url,
          postContent).ConfigureAwait(
          false);
        // A success returns an empty string. Only the status code is checked, and the response
        // body is not read.
        if (requestResponse.IsSuccessStatusCode)
          return string.Empty;
        try
        {
          var responseContent = await requestResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
          // could be JSON error
          var error =
            JsonConvert.DeserializeObject<ApiError>(responseContent);
          // The parsed API error is rethrown unchanged by the catch below. A body that cannot be
          // parsed instead yields a generic error with the LOGIN_ERROR title.
          throw new ApiException(device, error, "");
        }
        catch (ApiException)
        {
          throw;
        }
        catch
        {
          throw new ApiException(
            device.GetString("LOGIN_ERROR"),
            device.GetString("GENERIC_ERROR"));
        }
      }
    }
    #endregion

    #region Delete Database
    private async Task<AsyncResponse<bool>> DeleteDatabasesOnLogoutAsync()
    {
      CancellationTokenSource syncTokenSource = new CancellationTokenSource();
      CancellationToken ct = syncTokenSource.Token;

      try
      {
        // Deletes the sync database first. The settings file removal and the resets below run only
        // if this succeeds.
        var db = new SyncRepository(syncTokenSource);
        await db.DeleteDatabaseAsync(ct).ConfigureAwait(false);
        // The settings plist is found under the device's xml location and deleted only when it
        // exists.
        var file = (await FileSystem.Current.GetFileFromPathAsync(
          device.LocationForType("xml") + Strings.SETTINGS_PLIST_FILENAME).ConfigureAwait(false));
        if (file != null)
          await file.DeleteAsync().ConfigureAwait(false);
        // Resets the content build markers along with the user settings, so content data is not
        // treated as still present after the database is removed.
        Settings.ContentBuildDate = null;
        Settings.ContentBuildVersion = "";
        Settings.ClearUserSettings();
        return new AsyncResponse<bool>();
      }
      catch (ApiException e)
      {
        return new AsyncResponse<bool>(e);
      }
      catch
      {
        // Any failure other than an ApiException is reported as DATABASE_CREATE_ERROR, and the
        // token source is disposed in finally on every path.
        return new AsyncResponse<bool>(
          new ApiException(
            device.GetString("ERROR"),
            device.GetString("DATABASE_CREATE_ERROR")));
      }
      finally
      {
        syncTokenSource.Dispose();
        syncTokenSource = null;
      }
    }
    #endregion

    #region Clear Recent Searches
    private async Task<AsyncResponse<bool>> ClearRecentSearchesOnLogoutAsync()
    {
      CancellationTokenSource syncTokenSource = new CancellationTokenSource();
      var ct = syncTokenSource.Token;
      try
      {
        // Clears recent searches through the shared SearchManager instance. Failures become an
        // AsyncResponse error, which SignOut does not read.
        await ManagerBase<SearchManager>.Shared.ClearRecentSearch().ConfigureAwait(false);
        return new AsyncResponse<bool>();
       }
      catch (ApiException e)
      {
        return new AsyncResponse<bool>(e);
      }
      catch 
      {
        return new AsyncResponse<bool>(
          new ApiException(
            device.GetString("ERROR"),
            device.GetString("GENERIC_ERROR")));
      }
      finally
      {
        syncTokenSource.Dispose();
        syncTokenSource = null;
      }
    }
    #endregion
    #endregion
  }
}
