/*
 * Collects a username or email and asks the account service to send a password reset email,
 * reporting success or failure through NotificationManager messages. ResetCommand's can-execute
 * check is re-evaluated whenever UsernameOrEmail changes. The command also rechecks the input
 * itself before calling the service.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Models;
using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{
	public class ForgotPasswordViewModel : BaseViewModel
	{
		private readonly IAccountManager accountService;

		private string usernameOrEmail;
		public string UsernameOrEmail
		{
			get => usernameOrEmail;
			set
				{
					if (SetProperty(ref usernameOrEmail, value))
					{
						// Reading ResetCommand here builds it on first use.
						ResetCommand.RaiseCanExecuteChanged();
					}
				}
			}
		private RelayCommand resetCommand;

		public ForgotPasswordViewModel(IDevice device, IAccountManager accountService) : base(device)
		{
			this.accountService = accountService;
			// Going from null to empty counts as a change, so this assignment also builds
			// ResetCommand and raises CanExecuteChanged.
			this.UsernameOrEmail = string.Empty;
		}

		public void Init()
		{
			this.UsernameOrEmail = string.Empty;
		}

		public string Parameter { get; set; }

		public RelayCommand ResetCommand
		{
			get
			{
				return resetCommand ?? (resetCommand = new RelayCommand(
					async () =>
					{
						// Repeats the can-execute check because the command can still be executed
						// directly. Any non-empty text passes, with no format check.
						if (!HasValidInput())
						{
							NotificationManager.Shared.OnDisplayMessage(
								new MessageEventArgs 
								{
									IsError = true,
									Message = Device.GetString("PLEASE_FILL_OUT_USERNAME_OR_EMAIL")
								});
							return;
						}
						
						// Busy state is set through the UI thread on both sides of the await.
						Device.InvokeOnUiThread(() => IsBusy = true);
						
						var result = await accountService.SendForgotPasswordEmailAsync(UsernameOrEmail);
						if (result.Error != null)
						{
							NotificationManager.Shared.OnDisplayMessage(new MessageEventArgs
							{
								IsError = true, 
								Message = result.Error.Message
							});
						}
						else
						{
							// The success message carries a DisplayTime of 10; the error messages
							// use the default.
							NotificationManager.Shared.OnDisplayMessage(new MessageEventArgs
							{
								IsError = false,
								Message = Device.GetString("FORGOT_PASSWORD_SUCCESS"),
								DisplayTime = 10
							});
						}
						
						Device.InvokeOnUiThread(() => IsBusy = false);
					},
			                                             HasValidInput));
			}
		}

		public string ForgotPasswordText
		{
			get
			{
				// Appends the contact address and a trailing period to the localized text.
				return $"{Device.GetString("FORGOT_PASSWORD_TEXT")} {Device.GetString("ContactEmailAddress")}.";
			}
		}

		private bool ValidateInput(string userInput)
		{
			return Account.ValidateEmail(userInput) || Account.ValidateUserName(userInput);
		}

		private bool HasValidInput()
		{
			return !String.IsNullOrEmpty(UsernameOrEmail);
		}

		#region Analytics

		public void UserClickedWebmasterEmail()
		{
			// Logs the analytics event before opening the mail composer.
			LogManagerShared?.SendEvent(Strings.AnalyticsCategoryForgotPassword, Strings.AnalyticsActionContactWebmaster);
			string[] recipients = { Device.GetString("ContactEmailAddress") };
			Device.Email(recipients, Device.GetString("HELP_WITH_LORLATRO_SURGEON_APP"));
		}

		#endregion
	}
}
