/*
 * Signs a user in through the account manager using the entered username and password. It checks
 * connectivity first and turns account-manager failures into AsyncResponse errors titled with the
 * localized login error. The call blocks on accountService.Login; a CancellationTokenSource exists
 * only while the call runs, and the finalizer cancels one that is still present. On success both
 * fields are cleared, and LoginSuccess can then set analytics and log the login.
 */
using System;
using System.Threading;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Models;
using SurgeonApp.Common.Constants;
using Plugin.Connectivity;
using SurgeonApp.Common.Interfaces;
using System.Windows;

using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{
	public class LoginViewModel : BaseViewModel
	{
		readonly IAccountManager accountService;
		CancellationTokenSource cancellationTokenSource;

		string username = string.Empty;
		public string Username
		{
			get
			{
				return username;
			}
			set
			{
				this.SetProperty(ref username, value, "Username");
			}
		}
		string password = string.Empty;
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				this.SetProperty(ref password, value, "Password");
			}
		}

		string message = string.Empty;
		/// <summary>
		/// This Message hides the base property: setting it raises a property change but does not
		/// feed MessageObservable.
		/// </summary>
		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				this.SetProperty(ref message, value, "Message");
			}
		}

		Account Account
		{
			get
			{
				// A new instance is built on each get from the current field values.
				return new Account
				{
					Username = this.username,
					Password = this.password,
				};
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoginViewModel"/> class.
		/// </summary>
		/// <param name="device">Device.</param>
		public LoginViewModel(IAccountManager accountService, IDevice device)
			: base(device)
		{
			this.accountService = accountService;
		}

		~LoginViewModel()
		{
			if (cancellationTokenSource != null)
			{
				cancellationTokenSource.Cancel();
				cancellationTokenSource.Dispose();
				cancellationTokenSource = null;
			}
		}

		public void Init()
		{
			Username = string.Empty;
			Password = string.Empty;
		}

		public void LoginSuccess()
        {
			// Each successful login turns analytics on or off from the stored tracking setting.
			ServiceLocator.Current.GetInstance<IAnalytics>()
			              .SetEnabled(Settings.AllowTraking);
			LogManagerShared?.SendEvent(Strings.AnalyticsCategoryLogin, Strings.AnalyticsActionLoggedIn);
		}

		public AsyncResponse<bool> SignIn()
		{

			if (!CrossConnectivity.Current.IsConnected)
			{
				// Returns before any busy state or token is created, so the try/finally below is
				// never entered.
				return new AsyncResponse<bool>(new ApiException(Device.GetString("LOGIN_ERROR"), Device.GetString("CONNECTION_REQUIRED_MESSAGE")));
			}

			Device.InvokeOnUiThread(() =>IsBusy = true);
			cancellationTokenSource = new CancellationTokenSource();
			var token = cancellationTokenSource.Token;
			try
			{
				var asyncResponse = accountService.Login(Username, Password, token);
				if (asyncResponse.Error != null)
				{
					// Only the password is cleared on failure, leaving the username for a retry.
					Device.InvokeOnUiThread(() => Password = string.Empty);
					return new AsyncResponse<bool>(new ApiException(Device.GetString("LOGIN_ERROR"), asyncResponse.Error.Message));
				}
				Device.InvokeOnUiThread(() =>
				{
					Username = string.Empty;
					Password = string.Empty;
				});
				return new AsyncResponse<bool>();
			}
			catch (OperationCanceledException)
			{
				// Cancellation yields null rather than an error response, so callers must handle
				// null.
				return null;
			}
			catch (ApiException e)
			{
				if (cancellationTokenSource != null)
				{
					cancellationTokenSource.Cancel();
				}
				Device.InvokeOnUiThread(() => Password = string.Empty);
				return new AsyncResponse<bool>(new ApiException(Device.GetString("LOGIN_ERROR"), e.Message));
			}
			finally
			{
				cancellationTokenSource.Dispose();
				cancellationTokenSource = null;
				Device.InvokeOnUiThread(() => IsBusy = false);
			}
		}
	}
}
