/*
 * When UpdateContentCommand runs, syncs the databases through SyncManager with IsBusy set for the
 * duration, then reports the outcome through ContentBuildCompleted. A failed sync while content is
 * invalid signs the user out before the event fires.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SQLite;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System.Threading.Tasks;

using Strings = SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Common.ViewModels
{

	public class ContentUpdateViewModel : BaseViewModel
	{
		readonly IAccountManager accountManager;
		RelayCommand updateContentCommand;
		/// <summary>
		/// Passed to SyncDatabasesAsync on each run; it is public so callers can set it before
		/// executing the command.
		/// </summary>
		public bool CreateDatabase = true;

		public event EventHandler<DidSucceedEventArgs> ContentBuildCompleted;
		void OnContentBuildCompleted(DidSucceedEventArgs e)
		{
			ContentBuildCompleted?.Invoke(null, e);
		}

		public ContentUpdateViewModel(IAccountManager accountManager, IDevice device)
        : base (device)
		{
			this.accountManager = accountManager;
		}

		public bool IsContentValid { get { return Settings.IsContentValid(); } }

		public RelayCommand UpdateContentCommand
		{
			get
			{
				return updateContentCommand ?? (updateContentCommand = new RelayCommand(
					async () =>
					{
						IsBusy = true;

						// ConfigureAwait(false) means the rest of the lambda, including the event
						// and the IsBusy change, may run off the UI thread.
						var result = await SyncManager.Shared.SyncDatabasesAsync(CreateDatabase).ConfigureAwait(false);

						// if user signed in with old creds, sign out and show login screen
						if (result.Error != null && !IsContentValid)
						{
							accountManager.SignOut();
						}

						// The args carry the sync error, or null on success.
						OnContentBuildCompleted(new DidSucceedEventArgs(result.Error != null ? result.Error : null));

						IsBusy = false;

					}));
			}
		}

		async Task CleanupDatabaseForLogoutAsync()
		{
			await AccountManager.Shared.SignOut().ConfigureAwait(false);
			OnContentBuildCompleted(new DidSucceedEventArgs());
		}
	}
}
