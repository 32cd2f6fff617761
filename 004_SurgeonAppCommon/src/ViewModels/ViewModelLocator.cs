/*
 * Registers the app's view model types with MvvmLight's SimpleIoc default container and exposes
 * them to bindings through properties and methods. The constructor must run before any accessor is
 * read, because it points CommonServiceLocator at SimpleIoc.Default and adds the registrations.
 * Accessors come in two kinds. GetInstance returns one cached object per key, so every read yields
 * the same view model. GetInstanceWithoutCaching builds a new object on each read and keeps no
 * reference to it. The static Cleanup removes most registrations, after which the matching
 * accessors fail until the types are registered again.
 */
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace SurgeonApp.Common.ViewModels
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelLocator"/> class.
        /// </summary>
        public ViewModelLocator()
        {
            // Makes ServiceLocator.Current resolve through SimpleIoc.Default, so code written
            // against the CommonServiceLocator API sees the same registrations and cached
            // instances as the accessors below; Cleanup does not undo this.
            ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator(SimpleIoc.Default));
            
            //
            // View Model Registrations
            //
            SimpleIoc.Default.Register<AssetBaseViewModel>();
            // Register<T>() only records the type; an instance is built on first resolution. At
            // that point SimpleIoc fills constructor parameters from the container, such as the
            // IDevice that BrowseSpecialtyViewModel takes, so those services must be registered by
            // then.
            SimpleIoc.Default.Register<AssetDetailViewModel>();
            SimpleIoc.Default.Register<AuthorizedViewModel>();
            SimpleIoc.Default.Register<BrowseSpecialtyViewModel>();
            SimpleIoc.Default.Register<ChangePasswordViewModel>();
            SimpleIoc.Default.Register<CollectionDetailViewModel>();
            SimpleIoc.Default.Register<CollectionListViewModel>();
            SimpleIoc.Default.Register<ConsentViewModel>();
            SimpleIoc.Default.Register<ContentUpdateViewModel>();
            SimpleIoc.Default.Register<CreateAccountViewModel>();
            SimpleIoc.Default.Register<DiscoverViewModel>();
            SimpleIoc.Default.Register<DownloadsViewModel>();
            SimpleIoc.Default.Register<FavoritesViewModel>();
            SimpleIoc.Default.Register<FilterListViewModel>();
            SimpleIoc.Default.Register<ForgotPasswordViewModel>();
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<PrivacyViewModel>();
            SimpleIoc.Default.Register<SearchViewModel>();
            SimpleIoc.Default.Register<SearchResultsViewModel>();
            SimpleIoc.Default.Register<SearchSuggestionsViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<StartPageViewModel>();
            SimpleIoc.Default.Register<TaxaAssetListViewModel>();
            SimpleIoc.Default.Register<TaxaViewModel>();
            SimpleIoc.Default.Register<TaxonGroupViewModel>();
            SimpleIoc.Default.Register<UnAuthorizedViewModel>();
            SimpleIoc.Default.Register<VideoQualityViewModel>();
            SimpleIoc.Default.Register<ViewAllAssetListViewModel>();
            SimpleIoc.Default.Register<CollectionGroupViewModel>();
            SimpleIoc.Default.Register<ViewAllWhatsNewViewModel>();
            SimpleIoc.Default.Register<ViewAllAssetsByAssetTypeViewModel>();
            SimpleIoc.Default.Register<ViewAllAssetsByAssetTypesViewModel>();
            SimpleIoc.Default.Register<ViewAllAssetsByFileTypeViewModel>();
        }

        /// <summary>
        /// Instance keys passed to GetInstance below; each distinct key maps to its own cached
        /// instance of a type, so one type resolved under two keys gives two objects.
        /// </summary>
        public const string PageAssetBaseKey = "AssetBase";
        public const string PageAssetListKey = "AssetList";
        public const string PageAuthorizedKey = "Authorized";
        public const string PageBrowseSpecialtyKey = "BrowseSpecialty";
        public const string PageCollectionAssetsKey = "CollectionAssets";
        public const string PageCollectionDetailKey = "CollectionDetail";
        public const string PageCollectionListKey = "CollectionList";
        public const string PageContentUpdateKey = "ContentUpdate";
        public const string PageCreateAccountKey = "CreateAccount";
        public const string PageDiscoverKey = "Discover";
        public const string PageDownloadsKey = "Downloads";
        public const string PageFavoritesKey = "Favorites";
        public const string PageForgotPasswordKey = "ForgotPassword";
        public const string PageLatestVideosViewModelKey = "LatestVideosViewModel";
        public const string PageLogInKey = "LogIn";
        public const string PagePrivacyKey = "Privacy";
        public const string PageSearchKey = "Search";
        public const string PageSettingsKey = "Settings";
        public const string PageStartPageKey = "Startup";
        public const string PageTaxaKey = "Taxa";
        public const string PageTaxonGroupKey = "TaxonGroup";
        public const string PageUnAuthorizedKey = "UnAuthorized";
        public const string PageVideoQualityKey = "VideoQuality";
        public const string PageWhatsNewKey = "WhatsNew";
        public const string PageGroupedCollectionKey = "GroupedCollectionViewModel";
        public const string ConsentFormKey = "ConsentFormKeyViewModel";

        #region Filters

        /// <summary>
        /// Resolved under the key AssetListFilters; this constructor does not register that type,
        /// so it must already be registered in SimpleIoc.Default when this is read, or SimpleIoc
        /// throws.
        /// </summary>
        public AssetListFilters AssetFilters => SimpleIoc.Default.GetInstance<AssetListFilters>("AssetListFilters");

        #endregion

        #region View Models

        /// <summary>
        /// Both build a new instance on every read, so two bindings to AssetBase get separate view
        /// models that share no state.
        /// </summary>
        public AssetBaseViewModel AssetBase => SimpleIoc.Default.GetInstanceWithoutCaching<AssetBaseViewModel>();
        public AssetDetailViewModel AssetDetail => SimpleIoc.Default.GetInstanceWithoutCaching<AssetDetailViewModel>();
        /// <summary>
        /// Keyed and cached, so every read returns the same TaxaAssetListViewModel;
        /// TaxaAssetListViewModel() further down returns a new one per call instead.
        /// </summary>
        public TaxaAssetListViewModel AssetList => SimpleIoc.Default.GetInstance<TaxaAssetListViewModel>(PageAssetListKey);

        /// <summary>
        /// Written as methods because each call builds a new instance; callers that need the same
        /// object across calls must keep the returned reference.
        /// </summary>
        public ViewAllAssetsByAssetTypesViewModel ViewAllAssetsByAssetTypesViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<ViewAllAssetsByAssetTypesViewModel>();

        public ViewAllAssetsByAssetTypeViewModel ViewAllAssetsByAssetTypeViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<ViewAllAssetsByAssetTypeViewModel>();

        public ViewAllAssetsByFileTypeViewModel ViewAllAssetsByFileTypeViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<ViewAllAssetsByFileTypeViewModel>();

        public ViewAllWhatsNewViewModel ViewAllWhatsNewViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<ViewAllWhatsNewViewModel>();


        public TaxaAssetListViewModel TaxaAssetListViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<TaxaAssetListViewModel>();

        public ViewAllAssetListViewModel ViewAllAssetListViewModel() =>
            SimpleIoc.Default.GetInstanceWithoutCaching<ViewAllAssetListViewModel>();

        /// <summary>
        /// Keyed GetInstance creates the view model on first read and returns that object
        /// afterwards, so BrowseSpecialty keeps its Specialties list and its
        /// ContentBuildDateChanged subscription between reads.
        /// </summary>
        public AuthorizedViewModel Authorized => SimpleIoc.Default.GetInstance<AuthorizedViewModel>(PageAuthorizedKey);
        public BrowseSpecialtyViewModel BrowseSpecialty => SimpleIoc.Default.GetInstance<BrowseSpecialtyViewModel>(PageBrowseSpecialtyKey);
        /// <summary>
        /// Passing a key to GetInstanceWithoutCaching still yields a new instance on each read; the
        /// key is not used to store it.
        /// </summary>
        public CollectionDetailViewModel CollectionDetail => SimpleIoc.Default.GetInstanceWithoutCaching<CollectionDetailViewModel>(PageCollectionDetailKey);
        public CollectionListViewModel CollectionList => SimpleIoc.Default.GetInstanceWithoutCaching<CollectionListViewModel>(PageCollectionListKey);

        public CollectionGroupViewModel CollectionGroupViewModel =>
            SimpleIoc.Default.GetInstanceWithoutCaching<CollectionGroupViewModel>(PageGroupedCollectionKey);

        public ConsentViewModel ConsentViewModel => SimpleIoc.Default.GetInstance<ConsentViewModel>(ConsentFormKey);
        public ContentUpdateViewModel ContentUpdate => SimpleIoc.Default.GetInstance<ContentUpdateViewModel>(PageContentUpdateKey);
        public CreateAccountViewModel CreateAccount => SimpleIoc.Default.GetInstance<CreateAccountViewModel>(PageCreateAccountKey);
        public DiscoverViewModel Discover => SimpleIoc.Default.GetInstanceWithoutCaching<DiscoverViewModel>(PageDiscoverKey);
        public DownloadsViewModel Downloads => SimpleIoc.Default.GetInstance<DownloadsViewModel>(PageDownloadsKey);
        public FavoritesViewModel Favorites => SimpleIoc.Default.GetInstance<FavoritesViewModel>(PageFavoritesKey);
        /// <summary>
        /// With no key this resolves the default cached instance, so every reader shares one
        /// object.
        /// </summary>
        public FilterListViewModel FilterListViewModel => SimpleIoc.Default.GetInstance<FilterListViewModel>();
        public ForgotPasswordViewModel ForgotPassword => SimpleIoc.Default.GetInstance<ForgotPasswordViewModel>(PageForgotPasswordKey);
        /// <summary>
        /// A new LoginViewModel on each read, so state set on one instance is not seen through a
        /// later read of Login.
        /// </summary>
        public LoginViewModel Login => SimpleIoc.Default.GetInstanceWithoutCaching<LoginViewModel>(PageLogInKey);
        public PrivacyViewModel Privacy => SimpleIoc.Default.GetInstance<PrivacyViewModel>(PagePrivacyKey);
        public SearchViewModel Search => SimpleIoc.Default.GetInstance<SearchViewModel>(PageSearchKey);
        /// <summary>
        /// Despite the method syntax, these two return the default cached instance, so each call
        /// gives back the same object, unlike the method accessors above.
        /// </summary>
        public SearchResultsViewModel SearchResults() => SimpleIoc.Default.GetInstance<SearchResultsViewModel>();

        public SearchSuggestionsViewModel SearchSuggestions() => SimpleIoc.Default.GetInstance<SearchSuggestionsViewModel>();
        public SettingsViewModel Settings => SimpleIoc.Default.GetInstanceWithoutCaching<SettingsViewModel>(PageSettingsKey);
        public StartPageViewModel StartUp => SimpleIoc.Default.GetInstance<StartPageViewModel>(PageStartPageKey);
        public TaxaViewModel Taxa => SimpleIoc.Default.GetInstance<TaxaViewModel>(PageTaxaKey);
        public TaxonGroupViewModel TaxonGroup => SimpleIoc.Default.GetInstanceWithoutCaching<TaxonGroupViewModel>(PageTaxonGroupKey);
        public UnAuthorizedViewModel UnAuthorized => SimpleIoc.Default.GetInstance<UnAuthorizedViewModel>(PageUnAuthorizedKey);
        public VideoQualityViewModel VideoQuality => SimpleIoc.Default.GetInstanceWithoutCaching<VideoQualityViewModel>(PageVideoQualityKey);

        #endregion

        #region Shared Direct References

        /// <summary>
        /// Shared services resolved by interface from their default cached registration; this
        /// constructor registers none of them, so each must be in SimpleIoc.Default before its
        /// property is read.
        /// </summary>
        public ISQLite ISQLiteClient => SimpleIoc.Default.GetInstance<ISQLite>();
        public IDevice IDevice => SimpleIoc.Default.GetInstance<IDevice>();
        /// <summary>
        /// Cleanup unregisters this interface, so reads after Cleanup throw until an
        /// IAccountManager is registered again.
        /// </summary>
        public Interfaces.IAccountManager IAccountManager => SimpleIoc.Default.GetInstance<Interfaces.IAccountManager>();

        public IAnalytics IAnalytics => SimpleIoc.Default.GetInstance<IAnalytics>();

        #endregion


        #region Cleanup

        /// <summary>
        /// Static, so it can run without a locator instance. Unregister&lt;T&gt;() drops the type's
        /// registration and cached instances, so the matching accessors throw afterwards.
        /// ConsentViewModel, ForgotPasswordViewModel and SettingsViewModel are not named here and
        /// stay registered, so ConsentViewModel and ForgotPassword keep returning their cached
        /// objects.
        /// </summary>
        public static void Cleanup()
        {
            SimpleIoc.Default.Unregister<AssetDetailViewModel>();
            SimpleIoc.Default.Unregister<AuthorizedViewModel>();
            SimpleIoc.Default.Unregister<BrowseSpecialtyViewModel>();
            SimpleIoc.Default.Unregister<ChangePasswordViewModel>();
            SimpleIoc.Default.Unregister<CollectionDetailViewModel>();
            SimpleIoc.Default.Unregister<CollectionListViewModel>();
            SimpleIoc.Default.Unregister<ContentUpdateViewModel>();
            SimpleIoc.Default.Unregister<CreateAccountViewModel>();
            SimpleIoc.Default.Unregister<DiscoverViewModel>();
            SimpleIoc.Default.Unregister<DownloadsViewModel>();
            SimpleIoc.Default.Unregister<FavoritesViewModel>();
            SimpleIoc.Default.Unregister<FilterListViewModel>();
            SimpleIoc.Default.Unregister<LoginViewModel>();
            SimpleIoc.Default.Unregister<PrivacyViewModel>();
            SimpleIoc.Default.Unregister<SearchViewModel>();
            SimpleIoc.Default.Unregister<SearchResultsViewModel>();
            SimpleIoc.Default.Unregister<SearchSuggestionsViewModel>();
            SimpleIoc.Default.Unregister<StartPageViewModel>();

            SimpleIoc.Default.Unregister<TaxaViewModel>();
            SimpleIoc.Default.Unregister<TaxaAssetListViewModel>();
            SimpleIoc.Default.Unregister<TaxonGroupViewModel>();
            SimpleIoc.Default.Unregister<UnAuthorizedViewModel>();
            SimpleIoc.Default.Unregister<VideoQualityViewModel>();
            SimpleIoc.Default.Unregister<ViewAllAssetListViewModel>();
            SimpleIoc.Default.Unregister<Interfaces.IAccountManager>();
        }

        #endregion
    }
}
