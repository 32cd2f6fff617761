/*
 * Exposes the signed-in user's name, email and consent state from Settings. It also offers lazily
 * built commands that navigate to the browse, downloads, settings and favorites pages or open a
 * prefilled contact email. Each navigation command passes its string argument straight to
 * navigationService.
 */
using System;
using System.Windows.Input;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{
	public class AuthorizedViewModel : BaseViewModel
	{
		readonly IAnalytics analytics;
		readonly IAccountManager accountService;
		RelayCommand<string> browseContentCommand, viewDownloadsCommand, viewSettingsCommand, viewFavoritesCommand, contactCommand;

		public AuthorizedViewModel(IDevice device, IAnalytics analytics, IAccountManager accountService) : base(device)
		{
			this.analytics = analytics;
			this.accountService = accountService;
		}

		public bool UserNeedsToGiveConsent()
		{
			// Consent counts as pending whenever the stored form URL is anything but empty, so
			// clearing it in SetUserHasGivenConsent marks consent as given.
			return Settings.ConsentFormUrl != string.Empty;
		}

		public void SetUserHasGivenConsent()
		{
			Settings.ConsentFormUrl = "";
		}

		public String UserName
		{
			get
			{
				// Reads through to Settings on each get and raises no change notification when the
				// user changes.
				return Settings.User.username;
			}
		}

		public String Email
		{
			get
			{
				return Settings.User.email;
			}
		}

		public String ConsentFormTitle
		{
			get
			{
				return Device.GetString("CONSENT_FORM_TITLE");
			}
		}

		public ICommand NavigationCommand { get; set; }

		public string Parameter { get; set; }

		public RelayCommand<string> BrowseContentCommand
		{
			get
			{
				// Created on first access and cached, so later reads return the same instance.
				return browseContentCommand ?? (browseContentCommand = new RelayCommand<string>(
					param =>
					{
						navigationService.NavigateTo("BrowseSpecialty", param);
					}));
			}
		}

		public RelayCommand<string> ViewDownloadsCommand
		{
			get
			{
				return viewDownloadsCommand ?? (viewDownloadsCommand = new RelayCommand<string>(
					parameter =>
					{
						navigationService.NavigateTo("Downloads", parameter);
					}));
			}
		}


		public RelayCommand<string> ViewSettingsCommand
		{
			get
			{
				return viewSettingsCommand ?? (viewSettingsCommand = new RelayCommand<string>(
					parameter =>
					{
						navigationService.NavigateTo("Settings", parameter);
					}));
			}
		}

		public RelayCommand<string> ViewFavoritesCommand
		{
			get
			{
				return viewFavoritesCommand ?? (viewFavoritesCommand = new RelayCommand<string>(
					parameter =>
					{
						navigationService.NavigateTo("Favorites", parameter);
					}));
			}
		}

		public RelayCommand<string> ContactCommand
		{
			get
			{
				return contactCommand ?? (contactCommand = new RelayCommand<string>(
					parameter =>
					{
						// The command parameter is ignored; the recipient, subject and body come
						// from Utilities and the device's strings.
						string[] recipients = { Utilities.ContactEmailAddress };
						Device.Email(recipients, Device.GetString("CONTACT_SUBJECT"), Utilities.ContactUsBody(Device));
					}));
			}
		}
	}
}
