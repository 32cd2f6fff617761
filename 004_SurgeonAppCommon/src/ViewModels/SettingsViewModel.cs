/*
 * Backs the settings screen with the account email, the content build date, the current video
 * quality and the list of qualities. It also provides commands to edit account details on the
 * website, email support and sign out. Init subscribes to Settings change events and pushes true
 * into DataChangedObservable on each one. The view then re-reads its derived properties whenever
 * the build date, video quality or user changes.
 */
using SQLite;
using System;
using System.Linq;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Models;

using Strings = SurgeonApp.Common.Constants.Strings;

using System.Collections.ObjectModel;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace SurgeonApp.Common.ViewModels
{
	public class SettingsViewModel : BaseViewModel
	{
		#region Observables
		public IObservable<bool> DataChangedObservable()
		{
			return mDataChangedSubject.AsObservable();
		}
		/// <summary>
		/// Starts false, and after that only true is pushed, as a signal to re-read rather than as
		/// a state.
		/// </summary>
		protected BehaviorSubject<bool> mDataChangedSubject { get; private set; } = new BehaviorSubject<bool>(false);
		#endregion

		/// <summary>
		/// Built once from Lists.VideoQualities() when the view model is created.
		/// </summary>
		ObservableCollection<VideoQuality> videoQualities = new ObservableCollection<VideoQuality>(Lists.VideoQualities());
		readonly IAccountManager accountService;
		EventHandler contentBuildDateChangedEventHandler, videoQualityChangedEventHandler;
		RelayCommand editDetailsCommand, contactCommand, logoutCommand;

		public SettingsViewModel(IAccountManager accountService, IDevice device) : base(device)
		{
			this.accountService = accountService;
			Icon = Icons.SettingsIcon;
		}

		public void Init()
		{
			// Each call to Init adds three more lambdas, so later changes emit once for every Init
			// call made.
			Settings.ContentBuildDateChanged += (sender, e) =>
			{
				this.mDataChangedSubject.OnNext(true);
			};

			Settings.VideoQualityChanged += (sender, e) =>
			{
				this.mDataChangedSubject.OnNext(true);
			};

			Settings.UserChanged += (sender, e) =>
			{
				this.mDataChangedSubject.OnNext(true);
			};

			// Emits right away so current subscribers refresh immediately; the BehaviorSubject
			// also replays this value to later subscribers.
			this.mDataChangedSubject.OnNext(true);
		}

		~SettingsViewModel()
		{
			Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
			Settings.VideoQualityChanged -= videoQualityChangedEventHandler;
		}

		/// <summary>
		/// Detaches the base's connectivity handler; like the finalizer, it cannot detach the lambdas
		/// added in Init.
		/// </summary>
		public override void RemoveEventHandlers()
		{
			base.RemoveEventHandlers();
			Settings.ContentBuildDateChanged -= contentBuildDateChangedEventHandler;
			Settings.VideoQualityChanged -= videoQualityChangedEventHandler;
		}

		// View Title
		public override String NavigationTitle
		{
			get
			{
				// Only the getter is overridden: assigning still sets Title, but reads return the
				// localized SETTINGS string.
				return Device.GetString("SETTINGS");
			}
		}

		public RelayCommand EditDetailsCommand
		{
			get
			{
				return editDetailsCommand ?? (editDetailsCommand = new RelayCommand(
					() =>
					{
						string token = ServiceLocator.Current.GetInstance<IApiParameters>().Get().AuthenticationToken;
						string hostname = Device.GetString("WebSiteDomain");
						// WebSiteDomain is joined without a separator, so it needs a trailing
						// slash for the path to form.
						string url = $"{hostname}account/authenticate?token={token}&go=/account";
						Device.Browse(url);
					}));
			}
		}

		public RelayCommand ContactCommand
		{
			get
			{
				return contactCommand ?? (contactCommand = new RelayCommand(
					() =>
					{
						string[] recipients = { Utilities.ContactEmailAddress };
						Device.Email(recipients, Device.GetString("CONTACT_SUBJECT"), Utilities.ContactUsBody(Device));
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

		public ObservableCollection<VideoQuality> VideoQualities
		{
			get { return this.videoQualities; }
			set { SetProperty(ref videoQualities, value); }
		}

		public String AccountDetailsText => Settings.User.email;

		public String ContentBuildDateString
		{
			get
			{
				// When no build date is stored, DateTime.MinValue is formatted instead.
				DateTime date = Settings.ContentBuildDate ?? DateTime.MinValue;
				return $"{Device.GetString("CONTENT_UPDATE_FOOTER")}\n{Device.GetString("LAST_UPDATE")}: {date.ToString("MMM d, yyyy, h:mm tt")}.";
			}
		}

		public VideoQuality CurrentVideoQuality
		{
			get
			{
				// Returns null when the stored id matches none of the listed qualities.
				return Lists.VideoQualities().FirstOrDefault(v => v.Id == Settings.VideoQuality);
			}
		}

		public string ContactEmail => Utilities.ContactEmailAddress;
	}
}
