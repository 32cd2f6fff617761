/*
 * Two view models give an asset screen its favorite, share, download and delete commands.
 * BaseAssetViewModel loads one asset by id through AssetManager, stores it in Asset and publishes
 * it through a BehaviorSubject. It can also fetch an asset by base64 id without storing it.
 * AssetBaseViewModel keeps the same commands over a plain settable Asset, with no loading and no
 * observable. In both classes the commands are built on first access and read Asset only when they
 * run. Share and download are enabled only while CanConnectToAPI holds, and connectivity changes
 * make bound controls query every command again.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Plugin.Connectivity.Abstractions;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace SurgeonApp.Common.ViewModels
{
    public abstract class BaseAssetViewModel : BaseViewModel
    {
        /// <summary>
        /// Becomes the analytics category for share events and is passed to DownloadManager for
        /// downloads and deletes.
        /// </summary>
        public ViewType ViewType;
        protected readonly IResourceLoader resourceLoader;

        AssetItem asset;
        public AssetItem Asset
        {
            get
            {
                return asset;
            }
            // A null value throws at asset.Title, so this setter needs a loaded asset. The title
            // is updated before subscribers are notified.
            protected set
            {
                asset = value;

                Title = asset.Title;

                mAssetSubject.OnNext(asset);
            }
        }

        /// <summary>
        /// New subscribers at once receive the current asset, which is null until the first load.
        /// AsObservable hides OnNext from callers.
        /// </summary>
        public IObservable<AssetItem> AssetObservable()
        {
            return mAssetSubject.AsObservable();
        }

        protected BehaviorSubject<AssetItem> mAssetSubject { get; private set; } = new BehaviorSubject<AssetItem>(null);

        public BaseAssetViewModel(IDevice device) : base(device)
        {
        }

        /// <summary>
        /// Cleared at the start of each load and set only from an error response, so callers read
        /// it after awaiting Init or GetAssetItem.
        /// </summary>
        protected ApiException Error;

        RelayCommand addToFavoritesCommand;
        /// <summary>
        /// The lambda reads Asset when the command runs, not when it is built. The returned Task is
        /// discarded.
        /// </summary>
        public RelayCommand AddToFavoritesCommand => addToFavoritesCommand ?? (addToFavoritesCommand = new RelayCommand(() => ExecuteAddToFavoritesCommand(Asset)));

        RelayCommand shareCommand;
        public RelayCommand ShareCommand => shareCommand ?? (shareCommand = new RelayCommand(() => ExecuteShareCommand(Asset), () => CanConnectToAPI()));

        RelayCommand<IProgress<DownloadProgress>> downloadCommand;
        public RelayCommand<IProgress<DownloadProgress>> DownloadCommand => downloadCommand ?? (downloadCommand = new RelayCommand<IProgress<DownloadProgress>>((progress) => ExecuteDownloadCommand(Asset, progress), (progress) => CanConnectToAPI()));

        RelayCommand deleteCommand;
        /// <summary>
        /// The setter lets a subclass or view swap in another command. Setting null makes the
        /// getter build the default command again.
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get => deleteCommand ?? (deleteCommand = new RelayCommand(() => ExecuteDeleteCommand(Asset)));
            set => deleteCommand = value;
        }

        /// <summary>
        /// Holds the load in progress so that overlapping Init calls share it.
        /// </summary>
        Task initTask;

        /// <summary>
        /// A new load starts only when none has run yet or the last one has finished. For example,
        /// Init("a") followed by Init("b") before "a" completes returns the task for "a", and "b"
        /// is not loaded. A position of -1 is used when none is given.
        /// </summary>
        public Task Init(string assetId, int postion = -1)
        {
            if (initTask?.IsCompleted ?? true)
            {
                initTask = InitAsync(assetId, postion);
            }

            return initTask;
        }

        public async Task InitAsync(string assetId, int postion)
        {
            try
            {
                Error = null;

                // ConfigureAwait(false) means the Asset setter and subject notifications below can
                // run off the UI thread.
                AsyncResponse<AssetItem> result = await AssetManager.Shared.GetAssetByIdAsync(assetId).ConfigureAwait(false);

                if (result.HasError)
                {
                    Error = result.Error;
                }
                else if (result.ResponseObject != null)
                {
                    // Subscribers are notified inside the setter, before Position is assigned on
                    // the next line.
                    Asset = result.ResponseObject;

                    Asset.Position = postion;
                }
            }
            catch (Exception ex)
            {
                // The exception is tagged and swallowed, so the returned task completes normally
                // and Asset keeps its previous value.
                ex.Data["method"] = "ExcuteLoadItemsCommandAsync";
            }
        }

        /// <summary>
        /// Returns the fetched asset without assigning Asset. Each call cancels the token of the
        /// previous call, and a cancelled call does not record its error.
        /// </summary>
        public async Task<AssetItem> GetAssetItem(string base64Id)
        {
            refreshDataTokenSource?.Cancel();

            refreshDataTokenSource = new CancellationTokenSource();

            CancellationToken token = refreshDataTokenSource.Token;

            token.ThrowIfCancellationRequested();

            try
            {
                Error = null;

                AsyncResponse<AssetItem> result = await AssetManager.Shared.GetAssetByBase64IdAsync(base64Id).ConfigureAwait(false);

                if (result.HasError && !token.IsCancellationRequested)
                {
                    Error = result.Error;
                }
                else if (result.ResponseObject != null)
                {
                    return result.ResponseObject;
                }
            }
            catch (Exception ex)
            {
                ex.Data["method"] = "ExcuteLoadItemsCommandAsync";
            }

            // Reached on an error response, on a null response object, or after a caught
            // exception.
            return null;
        }

        protected virtual Task ExecuteAddToFavoritesCommand(AssetItem asset)
        {
            throw new NotImplementedException();
        }

        protected virtual void ExecuteShareCommand(AssetItem asset)
        {
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), Strings.AnalyticsActionShare, Strings.LabelForAssetDetails(asset));


            // The device is resolved from the service locator at call time rather than taken from
            // the constructor argument.
            IDevice device = ServiceLocator.Current.GetInstance<IDevice>();

            device.Share(asset.WebsiteUrl);
        }

        /// <summary>
        /// Being async void, the command returns before the download finishes, and the caller
        /// cannot await it.
        /// </summary>
        protected virtual async void ExecuteDownloadCommand(AssetItem asset, IProgress<DownloadProgress> progress)
        {
            await DownloadManager.Shared.DownloadAssetAsync(Asset, ViewType, progress).ConfigureAwait(false);
        }

        protected virtual async void ExecuteDeleteCommand(AssetItem asset)
        {
            await DownloadManager.Shared.DeleteAssetAsync(asset, ViewType).ConfigureAwait(false);
        }

        /// <summary>
        /// Raising the event on all four commands makes bound controls call CanExecute again, so
        /// share and download follow the new connection state.
        /// </summary>
        protected override void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            AddToFavoritesCommand.RaiseCanExecuteChanged();
            ShareCommand.RaiseCanExecuteChanged();
            DownloadCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Same command set, but Asset is a plain property: setting it neither updates Title nor
    /// notifies anyone.
    /// </summary>
    public class AssetBaseViewModel : BaseViewModel
    {
        public ViewType ViewType;
        protected readonly IResourceLoader resourceLoader;

        public AssetItem Asset { get; set; }

        public AssetBaseViewModel(IDevice device) : base(device)
        {
        }

        RelayCommand addToFavoritesCommand;
        public RelayCommand AddToFavoritesCommand => addToFavoritesCommand ?? (addToFavoritesCommand = new RelayCommand(() => ExecuteAddToFavoritesCommand(Asset)));

        RelayCommand shareCommand;
        public RelayCommand ShareCommand => shareCommand ?? (shareCommand = new RelayCommand(() => ExecuteShareCommand(Asset), () => CanConnectToAPI()));

        RelayCommand<IProgress<DownloadProgress>> downloadCommand;
        public RelayCommand<IProgress<DownloadProgress>> DownloadCommand => downloadCommand ?? (downloadCommand = new RelayCommand<IProgress<DownloadProgress>>((progress) => ExecuteDownloadCommand(Asset, progress), (progress) => CanConnectToAPI()));

        RelayCommand deleteCommand;
        public RelayCommand DeleteCommand
        {
            get => deleteCommand ?? (deleteCommand = new RelayCommand(() => ExecuteDeleteCommand(Asset)));
            set => deleteCommand = value;
        }

        protected virtual Task ExecuteAddToFavoritesCommand(AssetItem asset)
        {
            throw new NotImplementedException();
        }

        protected virtual void ExecuteShareCommand(AssetItem asset)
        {
            LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), Strings.AnalyticsActionShare, Strings.LabelForAssetDetails(asset));


            IDevice device = ServiceLocator.Current.GetInstance<IDevice>();

            device.Share(asset.WebsiteUrl);
        }

        protected virtual async void ExecuteDownloadCommand(AssetItem asset, IProgress<DownloadProgress> progress)
        {
            await DownloadManager.Shared.DownloadAssetAsync(Asset, ViewType, progress).ConfigureAwait(false);
        }

        protected virtual async void ExecuteDeleteCommand(AssetItem asset)
        {
            await DownloadManager.Shared.DeleteAssetAsync(asset, ViewType).ConfigureAwait(false);
        }

        protected override void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            AddToFavoritesCommand.RaiseCanExecuteChanged();
            ShareCommand.RaiseCanExecuteChanged();
            DownloadCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
        }
    }
}
