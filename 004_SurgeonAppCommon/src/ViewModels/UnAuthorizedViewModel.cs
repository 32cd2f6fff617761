/*
 * Serves the signed-out start screen with a terms acceptance flag, welcome text, and commands that
 * navigate to account creation or login, or sign out. The title is set from the localized DISCOVER
 * string at construction.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{
	public class UnAuthorizedViewModel : BaseViewModel
	{
		readonly IAccountManager accountService;
		readonly IAnalytics analytics;
		RelayCommand<string> createAccountCommand, loginCommand;
		RelayCommand logoutCommand;
		/// <summary>
		/// Public backing field; writing it directly skips the change notification that WelcomeText
		/// raises.
		/// </summary>
		public string welcomeText = "";

		public UnAuthorizedViewModel(IAccountManager accountService, IAnalytics analytics, IDevice device) : base(device)
		{
			// Device is already set by the base constructor, so it can be used here.
			NavigationTitle = Device.GetString("DISCOVER");
			this.accountService = accountService;
			this.analytics = analytics;
		}

		public bool HasUserAcceptedTerms()
		{
			// The flag lives in Settings and is shared by every instance.
			return Settings.AcceptedTerms;
		}

		public void SetUserHasAcceptedTerms()
		{
			Settings.AcceptedTerms = true;
		}

		public bool IsContentValid { get { return Settings.IsContentValid(); } }

		public String WelcomeText
        {
			get
            {
				return welcomeText;
            }
			set
            {
				this.SetProperty(ref welcomeText, value);
            }
        }

		public RelayCommand<string> CreateAccountCommand
		{
			get
			{
				return createAccountCommand ?? (createAccountCommand = new RelayCommand<string>(
					parameter =>
					{
						// The parameter goes to the navigation service unchanged.
						navigationService.NavigateTo("CreateAccount", parameter);

					}));
			}
		}

		public RelayCommand<string> LoginCommand
		{
			get
			{
				return loginCommand ?? (loginCommand = new RelayCommand<string>(
					parameter =>
					{
						navigationService.NavigateTo("LogIn", parameter);
					}));
			}
		}

		public RelayCommand LogoutCommand
		{
			get
			{
				return logoutCommand ?? (logoutCommand = new RelayCommand(
					() =>
					{
						accountService.SignOut();
					}));
			}
		}

	}

}
