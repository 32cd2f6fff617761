/*
 * Loads one collection by id, then its assets, and offers sharing the assets' website links by
 * email. Init fetches the collection and assigns Collection, which sets Title and pushes the
 * collection to observers. Init then calls RefreshData, which needs Collection to be set because
 * it reads Collection.Id. Init and RefreshData each reuse a task that is still in flight, so
 * overlapping calls share one load.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class CollectionDetailViewModel : BaseListViewModel<AssetItem>
	{
		/// <summary>
		/// Starts with null, so a subscriber sees null until a collection has been assigned.
		/// </summary>
		protected BehaviorSubject<Collection> mCollectionSubject { get; private set; } = new BehaviorSubject<Collection>(null);

		public override string NavigationTitle
		{
			get
			{
				return "";
			}
		}

		Collection collection;
		public Collection Collection
		{
			get
			{
				return collection;
			}
			// Requires a non-null value, since Title is read from it. Every assignment is pushed
			// to observers, even when it is the same instance.
			set
			{
				collection = value;

				Title = collection.Title;

				mCollectionSubject.OnNext(collection);
			}
		}

		Task initTask;

		public Task Init(string id)
		{
			// Starts a new load only when none has run or the last one has finished; otherwise the
			// caller gets the running task.
			if (initTask?.IsCompleted ?? true)
				initTask = init(id);

			return initTask;
		}

		async Task init(string id)
		{
			var response = await AssetManager.Shared.GetCollectionByIdAsync(id).ConfigureAwait(false);

			// On an error the collection and the list stay unchanged, and no asset load starts.
			if (!response.HasError)
			{
				Collection = response.ResponseObject;

				await RefreshData().ConfigureAwait(false);
			}
		}

		public IObservable<Collection> CollectionObservable()
		{
			return mCollectionSubject.AsObservable();
		}

		public CollectionDetailViewModel(IDevice device) : base(device)
		{
		}

		RelayCommand shareCommand;
		public RelayCommand ShareCommand
		{
			get
			{
				// Created once on first access; whether it can run depends on CanConnectToAPI.
				return shareCommand ?? (shareCommand = new RelayCommand(ExecuteShareCommand, CanConnectToAPI));
			}
		}

		void ExecuteShareCommand()
		{
			// The analytics event is sent before the email body is built.
			LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType.CollectionDetail), Strings.AnalyticsActionShare, Strings.LabelForCollection(collection, string.Empty));

			// The body is the title line and a blank line, then each non-blank website URL
			// followed by its own blank line. Items without a URL are left out.
			var description = new System.Text.StringBuilder();
			description.AppendLine(String.Format("{0} - {1}", collection.Title, Device.GetString("COLLECTION")));
			description.Append(System.Environment.NewLine);

			foreach (var item in Items)
			{
				if (!string.IsNullOrWhiteSpace(item.WebsiteUrl))
				{
					description.AppendLine(item.WebsiteUrl);
					description.Append(System.Environment.NewLine);
				}
			}

			var subject = Device.GetString("SHARE_RESOURCES_SUBJECT_TITLE");
			Device.ShareViaEmail(subject, description.ToString());
		}

		Task refreshTask;

		public override Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
				refreshTask = refreshData();

			return refreshTask;
		}

		async Task refreshData()
		{
			mIsBusySubject.OnNext(true);

			// Throws if Collection has not been assigned yet, so Init must run first.
			var response = await AssetManager.Shared.GetCollectionAssetsAsync(Collection.Id).ConfigureAwait(false);

			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var r = response.ResponseObject;

				mIsListEmptySubject.OnNext(r.Count == 0);
				Items = r;
				mIsBusySubject.OnNext(false);
			}
		}
	}
}
