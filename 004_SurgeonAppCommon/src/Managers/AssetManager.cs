/*
 * Wraps a lazily built asset repository and gives the UI a layer for reading assets, taxonomy,
 * features, collections and list filters. Most public async methods call the repository once and
 * wrap the outcome in an AsyncResponse; any exception becomes an ApiException response instead of
 * being thrown. The blocking variants run the async method on the thread pool and wait for its
 * Result. Discover-style lists (latest videos, technique guides, animations, features, curated
 * collections, sales sections) go through Akavache's LocalMachine blob cache with
 * GetAndFetchLatest, unless forceRefresh is set. Filter updates keep a static, per-ViewType "All"
 * filter in step with the specific filters. A Settings.UserChanged event drops the repository so
 * that the next access builds a new one.
 */
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using System;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SurgeonApp.Common.Interfaces;
using Lorlatro.Common.Extensions;
using Plugin.Connectivity;
using Akavache;

namespace SurgeonApp.Common.Managers
{
    /// <summary>
    /// The locker and the three "All" filter dictionaries further down are static, so every
    /// instance of this manager shares them. The repository reference and the parameters are per
    /// instance.
    /// </summary>
    public class AssetManager : ManagerBase<AssetManager>, IAssetManager, IAssetManagerCache
    {
        #region Cache Keys

        /// <summary>
        /// Features() builds its cache keys from this prefix as
        /// "WhatsNewAsync-{featureType}-{viewType}", with both enum values written as integers.
        /// ClearWhatsNewFeatureCache and ClearWhatsNewCache rebuild the same format, so the three
        /// must stay in step.
        /// </summary>
        public const string Whats_New_cacheKey = "WhatsNewAsync";

        public const string Technique_Guides_cacheKey = "TechniqueGuides";

        public const string Latest_Videos_cacheKey = "LatestVideos";

        public const string Latest_Patient_Education_Animation_cacheKey = "LatestPatientEducationAnimation";

        public const string Curated_Collections_cacheKey = "CuratedCollections";

        public const string Asset_List_Filters_cacheKey = "Asset_List_Filters";

        public const string Sales_Resource_Sections_cacheKey = "SalesResourceSectionItems";

        public const string Prioritized_Subset_Of_Video_cacheKey = "GetPrioritizedSubsetOfVideoTypes";

        /// <summary>
        /// This has the same string value as Whats_New_cacheKey, so both constants address the same
        /// cache entries.
        /// </summary>
        public const string Discover_Whats_New_cacheKey = "WhatsNewAsync";

        #endregion
        /// <summary>
        /// Backing field for the assetRepository property. It stays null until first use, and the
        /// UserChanged handler sets it back to null.
        /// </summary>
        private IReadOnlyAssetRepository _assetRepository;

        /// <summary>
        /// Supplies the locale that ClearFilters passes to the repository. No other member reads
        /// it.
        /// </summary>
        private readonly IApiParameters parameters;

        /// <summary>
        /// The handler is kept in a field because removing it from the event in the finalizer needs
        /// the same delegate instance that was added.
        /// </summary>
        private readonly EventHandler userChangedEventHandler;

        /// <summary>
        /// Every repository call in this class reads this property. It creates a Repository when
        /// the field is null, whether that is the first access or the first access after a user
        /// change. The creation check runs under the static locker.
        /// </summary>
        private IReadOnlyAssetRepository assetRepository
        {
            get
            {
                lock (locker)
                {
                    if (_assetRepository == null)
                    {
                        _assetRepository = new Repository();
                    }
                }
                return _assetRepository;
            }
        }

        /// <summary>
        /// Parameterless path for callers that are not the IoC container: it resolves
        /// IApiParameters from the global ServiceLocator and then runs the main constructor.
        /// </summary>
        public AssetManager() : this(ServiceLocator.Current.GetInstance<IApiParameters>()) { }

        /// <summary>
        /// All cache reads, writes and invalidations below go to Akavache's shared LocalMachine
        /// cache. InvalidateAll therefore also affects entries that other code has stored there.
        /// </summary>
        private Akavache.IBlobCache cache = Akavache.BlobCache.LocalMachine;

        /// <summary>
        /// PreferredConstructor tells MvvmLight's SimpleIoc to build the manager through this
        /// constructor when more than one exists.
        /// </summary>
        [PreferredConstructor]
        public AssetManager(IApiParameters parameters)
        {
            this.parameters = parameters;
            // The handler does not rebuild the repository itself. It only clears the field, so the
            // assetRepository getter creates a new Repository on the next call.
            userChangedEventHandler = (sender, e) => { _assetRepository = null; };
            Settings.UserChanged += userChangedEventHandler;
        }

        /// <summary>
        /// Unsubscribes the handler added in the constructor, using the stored delegate instance.
        /// </summary>
        ~AssetManager()
        {
            Settings.UserChanged -= userChangedEventHandler;
        }

        internal AssetItem GetDetail(string assetId)
        {
            return new AssetItem();
        }

        /// <summary>
        /// Asks the repository for up to count downloaded assets, passing null as the second
        /// argument. On any exception the caller receives an "ERROR" ApiException instead of a
        /// list.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetAllDownloadsAsync(int count = 100)
        {
            try
            {
                var results = await assetRepository.GetDownloadedAssetsAsync(count, null).ConfigureAwait(false);
                return new AsyncResponse<IList<AssetItem>> { ResponseObject = results };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Titles are converted with AsMarkdown before a synthetic entry is placed at index 0. That
        /// entry has Id "lorlatro", group "team", sort order 0, and its title is the VIEW_ALL text.
        /// A repository result of null, or a null title, throws inside the try and ends up as a
        /// GENERIC_ERROR response.
        /// </summary>
        public async Task<AsyncResponse<IList<Taxa>>> GetSpecialtiesAsync()
        {
            try
            {
                var results = await assetRepository.GetSpecialtiesAsync().ConfigureAwait(false);
                results.ForEach(a => a.Title = a.Title.AsMarkdown() );
                results.Insert(0, new Taxa { Id = "lorlatro", Title = device.GetString("VIEW_ALL"), TaxonGroupId = "team", SortOrder = 0 });
                return new AsyncResponse<IList<Taxa>> { ResponseObject = results };
            }
            catch
            {
                return new AsyncResponse<IList<Taxa>>(new ApiException("GENERIC_ERROR"));
            }
        }

        /// <summary>
        /// Builds at most two sets: Procedure first, then Product. The order of groups inside each
        /// set follows the fixed lists below, not the order the repository returns. For example, if
        /// the repository returns group ids {"product_family", "procedure", "other"}, the result is
        /// Procedure[viewAll, procedure] and Product[viewAll, product_family]. "other" appears
        /// nowhere.
        /// </summary>
        public async Task<AsyncResponse<IList<TaxonGroupSet>>> GetTaxonGroupSetsAsync(Taxa taxa)
        {
            try
            {
                var TaxonGroupSets = new List<TaxonGroupSet>();
                var taxonGroupIds = new List<string>();
                (await assetRepository.GetTaxonGroupsAsync(taxa).ConfigureAwait(false))
                    .ForEach(a => { a.Label = a.Label.AsMarkdown();  taxonGroupIds.Add(a.Id); });
                var productSearchGroup = new List<TaxonGroup>
                {
                    new TaxonGroup
                    {
                        Id = "product_group",
                        Label = device.GetString("PRODUCT_GROUP")
                    },
                    new TaxonGroup
                    {
                        Id = "product_category",
                        Label = device.GetString("PRODUCT_CATEGORY")
                    },
                    new TaxonGroup
                    {
                        Id = "product_family",
                        Label = device.GetString("PRODUCT_FAMILY")
                    }
                };
                var procedureSearchGroup = new List<TaxonGroup>();
                procedureSearchGroup.Add(new TaxonGroup
                {
                    Id = "diagnosis",
                    Label = device.GetString("DIAGNOSIS")
                });
                procedureSearchGroup.Add(new TaxonGroup
                {
                    Id = "procedure",
                    Label = device.GetString("PROCEDURE")
                });
                procedureSearchGroup.Add(new TaxonGroup
                {
                    Id = "surgical_technique",
                    Label = device.GetString("SURGICAL_TECHNIQUE")
                });
                // Keeps only the known groups whose id the repository reported for this taxa. The
                // filter walks the fixed list, which is why the fixed list sets the output order.
                var productGroups = productSearchGroup.Where(t => taxonGroupIds.Contains(t.Id)).ToList();
                var procedureGroups = procedureSearchGroup.Where(t => taxonGroupIds.Contains(t.Id)).ToList();

                // The same viewAll instance is inserted into both sets when both exist. Its Id is
                // the taxa's own id, so choosing it means "everything under this taxa". Its label
                // is VIEW_ALL followed by the taxa title.
                var viewAll = new TaxonGroup
                {
                    Id = taxa.Id,
                    Label = string.Format("{0} {1}", device.GetString("VIEW_ALL"), taxa.Title)
                };
                // A set is added only if at least one known group matched. If no ids match, the
                // response holds an empty list, not an error.
                if (procedureGroups.Count() > 0)
                {
                    procedureGroups.Insert(0, viewAll);
                    TaxonGroupSets.Add(new TaxonGroupSet
                    {
                        Title = device.GetString("PROCEDURE"),
                        TaxonGroups = procedureGroups
                    });
                }
                if (productGroups.Count() > 0)
                {
                    productGroups.Insert(0, viewAll);
                    TaxonGroupSets.Add(new TaxonGroupSet
                    {
                        Title = device.GetString("PRODUCT"),
                        TaxonGroups = productGroups
                    });
                }
                return new AsyncResponse<IList<TaxonGroupSet>> { ResponseObject = TaxonGroupSets };
            }
            catch
            {
                return new AsyncResponse<IList<TaxonGroupSet>>(new ApiException("GENERIC_ERROR"));
            }
        }

        /// <summary>
        /// Returns the taxa under the given taxa and group, with each title converted via
        /// AsMarkdown. A null title or a null result turns into a GENERIC_ERROR response through
        /// the catch.
        /// </summary>
        public async Task<AsyncResponse<IList<Taxa>>> GetTaxasAsync(Taxa taxa, TaxonGroup taxonGroup)
        {
            try
            {
                var results = await assetRepository.GetTaxasAsync(taxa, taxonGroup).ConfigureAwait(false);
                results.ForEach(a => a.Title = a.Title.AsMarkdown());
                return new AsyncResponse<IList<Taxa>> { ResponseObject = results };
            }
            catch
            {
                return new AsyncResponse<IList<Taxa>>(new ApiException("GENERIC_ERROR"));
            }
        }

        /// <summary>
        /// Blocks the calling thread until the async version completes. Running it through Task.Run
        /// keeps its awaits off the caller's synchronization context, so blocking on Result does
        /// not wait on a continuation that needs that same context.
        /// </summary>
        public AsyncResponse<IList<AssetGroup>> GetAssetGroups(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup = 10)
        {
            return Task.Run(async () =>  await GetAssetGroupsAsync(taxa, assetType, viewType, countPerGroup).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// With a non-null assetType the repository gets the whole taxa object plus the type.
        /// Otherwise it gets only taxa.Id, so a null taxa on that path throws and is returned as
        /// GENERIC_ERROR.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetGroup>>> GetAssetGroupsAsync(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup = 10)
        {
            try
            {
                if (assetType != null)
                {
                    return new AsyncResponse<IList<AssetGroup>>
                    {
                        ResponseObject = await assetRepository.AssetsForTaxaAsync(taxa, assetType, viewType, countPerGroup).ConfigureAwait(false)
                    };
                }
                return new AsyncResponse<IList<AssetGroup>>
                {
                    ResponseObject = await assetRepository.GetAssetsForTaxaAsync(taxa.Id, viewType, countPerGroup).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetGroup>>(new ApiException("GENERIC_ERROR"));
            }
        }

        /// <summary>
        /// Blocking wrapper. Its defaults (100 items, AllAssets) match the async version's.
        /// </summary>
        public AsyncResponse<IList<Feature>> GetWhatsNew(int count = 100, ViewType viewType = ViewType.AllAssets)
        {
            return  Task.Run(async () => await GetWhatsNewAsync(count, viewType)).Result;
        }

        /// <summary>
        /// Passes count and viewType straight to the repository. Any failure becomes an "ERROR"
        /// response.
        /// </summary>
        public async Task<AsyncResponse<IList<Feature>>> GetWhatsNewAsync(int count = 100, ViewType viewType = ViewType.AllAssets)
        {
            try
            {
                return new AsyncResponse<IList<Feature>>
                {
                    ResponseObject = await assetRepository.GetWhatsNewAsync(count, viewType).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<Feature>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Forwards to the repository's GetReleatedAssetsAsync (name as declared there), with a
        /// default of 10 items from the Library view.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetRelatedAssetsAsync(string assetId, string deviceLocale, int count = 10, ViewType viewType = ViewType.Library)
        {
            try
            {
                return new AsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = await assetRepository.GetReleatedAssetsAsync(assetId, deviceLocale, count, viewType).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// The blocking wrapper does not pass an asset type, so the async call runs with its
        /// default assettype of null.
        /// </summary>
        public AsyncResponse<IList<FeatureGroup>> GetAllWhatsNew(int count = 100, ViewType viewType = ViewType.AllAssets, bool filtered = true)
        {
            return Task.Run(async () => await GetAllWhatsNewAsync(count, viewType, filtered).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// The repository takes the arguments in a different order (assettype, viewType, count,
        /// filtered). Unlike most methods here, the error message and code are the localized
        /// "ERROR" text, not the raw key.
        /// </summary>
        public async Task<AsyncResponse<IList<FeatureGroup>>> GetAllWhatsNewAsync(int count = 100, ViewType viewType = ViewType.AllAssets, bool filtered = true, AssetType assettype = null)
        {
            try
            {
                return new AsyncResponse<IList<FeatureGroup>>
                {
                    ResponseObject = await assetRepository.GetAllWhatsNewAsync(assettype, viewType, count, filtered).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<FeatureGroup>>(new ApiException(device.GetString("ERROR"), device.GetString("ERROR")));
            }
        }

        /// <summary>
        /// Its default count is 100, and it always passes that count on, so the async method's
        /// default of 7 applies only to direct async callers.
        /// </summary>
        public AsyncResponse<IList<Feature>> GetFeatures(ViewType viewType, DateTime date, int featureType, int count = 100)
        {
            return Task.Run(async () => await GetFeaturesAsync(viewType, date, featureType, count).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// The repository call takes viewType, featureType and count. This non-cached path is
        /// separate from Features(), which reads and writes the blob cache.
        /// </summary>
        public async Task<AsyncResponse<IList<Feature>>> GetFeaturesAsync(ViewType viewType, DateTime date, int featureType, int count = 7)
        {
            try
            {
                return new AsyncResponse<IList<Feature>>
                {
                    ResponseObject = await assetRepository.GetFeaturesAsync(viewType, featureType, count).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<Feature>>(new ApiException(device.GetString("ERROR"), device.GetString("ERROR")));
            }
        }

        public AsyncResponse<IList<FeatureGroup>> GetAllFeatures(ViewType viewType, DateTime date, int featureType, int count = 100)
        {
            return Task.Run(async () => await GetAllFeaturesAsync(viewType, date, featureType, count).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Whatever viewType the caller passes, the repository is queried with ViewType.AllAssets
        /// and a null first argument, along with date, featureType and count.
        /// </summary>
        public async Task<AsyncResponse<IList<FeatureGroup>>> GetAllFeaturesAsync(ViewType viewType, DateTime date, int featureType, int count = 100)
        {
            try
            {
                return new AsyncResponse<IList<FeatureGroup>>
                {
                    ResponseObject = await assetRepository.GetViewAllFeaturesAsync(null, ViewType.AllAssets, date, featureType, count).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<FeatureGroup>>(new ApiException(device.GetString("ERROR"), device.GetString("ERROR")));
            }
        }

        /// <summary>
        /// Uncached fetch of latest videos for the given asset type ids and locale. LatestVideos()
        /// below is the cached path and picks the type ids itself.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetLatestVideosAsync(int count, string deviceLocale, string[] assetTypeIds)
        {
            try
            {
                return new AsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = await assetRepository.GetLatestVideosAsync(count, deviceLocale, assetTypeIds).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Uncached counterpart of TechniqueGuides(). It asks for exactly count items, with no
        /// extra item added.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetLatestTechniqueGuidesAsync(int count, string deviceLocale)
        {
            try
            {
                return new AsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = await assetRepository.GetLatestTechniqueGuidesAsync(count, deviceLocale).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Uncached counterpart of LatestPatientEducationAnimationAsync(). It requests exactly
        /// count items.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetLatestPatientEducationAnimationAsync(int count, string deviceLocale)
        {
            try
            {
                return new AsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = await assetRepository.GetLatestPatientEducationAnimationAsync(count, deviceLocale).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Blocking wrapper over the AssetType overload. Defaults: 10 items per group, filtered.
        /// </summary>
        public AsyncResponse<IList<AssetGroup>> GetViewAllAssetGroups(AssetType assetType, ViewType viewType, int countPerGroup = 10, bool filtered = true)
        {
            return Task.Run(async () => await GetViewAllAssetGroupsAsync(assetType, viewType, countPerGroup, filtered).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Overload that selects by an AssetType object. The string[] overload below selects by
        /// type ids instead.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetGroup>>> GetViewAllAssetGroupsAsync(AssetType assetType, ViewType viewType, int countPerGroup = 10, bool filtered = true)
        {
            try
            {
                return new AsyncResponse<IList<AssetGroup>>
                {
                    ResponseObject = await assetRepository.GetViewAllAssetGroupsAsync(assetType, viewType, countPerGroup, filtered).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetGroup>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Overload that takes raw asset type ids. GetSalesResourceSectionItems uses it, with one
        /// item per group and filtered set to false, to test whether a section has any content.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetGroup>>> GetViewAllAssetGroupsAsync(string[] assetTypeIds, ViewType viewType, int countPerGroup = 10, bool filtered = true)
        {
            try
            {
                return new AsyncResponse<IList<AssetGroup>>
                {
                    ResponseObject = await assetRepository.GetViewAllAssetGroupsAsync(assetTypeIds, viewType, countPerGroup, filtered).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetGroup>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Groups assets by the given file type string, with up to countPerGroup items in each
        /// group.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetGroup>>> GetViewAllAssetsForFileTypeAsync(string fileType, ViewType viewType, int countPerGroup = 10)
        {
            try
            {
                return new AsyncResponse<IList<AssetGroup>>
                {
                    ResponseObject = await assetRepository.GetAllAssetByFileTypeAsync(fileType, viewType, countPerGroup).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetGroup>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// The locale is read from Settings.Locale at call time, so a search made after a locale
        /// change uses the new value.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetGroup>>> GetKeywordSearchAssetGroupsAsync(string keywords, AssetType assetType, ViewType viewType, int countPerGroup = 10)
        {
            try
            {
                return new AsyncResponse<IList<AssetGroup>>
                {
                    ResponseObject = await assetRepository.GetKeywordSearchAssetGroupsAsync(keywords, assetType, viewType, countPerGroup, Lorlatro.Common.Helpers.Settings.Locale).ConfigureAwait(false)
                };
            }
            catch (Exception)
            {
                return new AsyncResponse<IList<AssetGroup>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Blocking wrapper. The keyword search itself runs on the thread pool.
        /// </summary>
        public AsyncResponse<IList<AssetGroup>> GetKeywordSearchAssetGroups(string keywords, AssetType assetType, ViewType viewType, int countPerGroup = 10)
        {
            return Task.Run(async () => await GetKeywordSearchAssetGroupsAsync(keywords, assetType, viewType, countPerGroup).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Blocking wrapper over GetCollectionAssetsAsync.
        /// </summary>
        public AsyncResponse<IList<AssetItem>> GetCollectionAssets(string collectionId)
        {
            return  Task.Run(async () => await GetCollectionAssetsAsync(collectionId).ConfigureAwait(false)).Result;
        }

        /// <summary>
        /// Failures return GENERIC_ERROR here, while the single-item lookups below use ERROR.
        /// </summary>
        public async Task<AsyncResponse<IList<AssetItem>>> GetCollectionAssetsAsync(string collectionId)
        {
            try
            {
                return new AsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = await assetRepository.GetCollectionAssetsAsync(collectionId).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<AssetItem>>(new ApiException("GENERIC_ERROR"));
            }
        }

        /// <summary>
        /// Passes the encoded id on to the repository unchanged. Decoding, if any, happens there.
        /// </summary>
        public async Task<AsyncResponse<AssetItem>> GetAssetByBase64IdAsync(string base64Id)
        {
            try
            {
                return new AsyncResponse<AssetItem>
                {
                    ResponseObject = await assetRepository.GetAssetByBase64IdAsync(base64Id).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<AssetItem>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Looks up a single asset by its plain id.
        /// </summary>
        public async Task<AsyncResponse<AssetItem>> GetAssetByIdAsync(string id)
        {
            try
            {
                return new AsyncResponse<AssetItem>
                {
                    ResponseObject = await assetRepository.GetAssetByIdAsync(id).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<AssetItem>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// This await has no ConfigureAwait(false), so the continuation resumes on the caller's
        /// synchronization context, if there is one.
        /// </summary>
        public async Task<AsyncResponse<Collection>> GetCollectionByIdAsync(string id)
        {
            try
            {
                return new AsyncResponse<Collection>
                {
                    ResponseObject = await assetRepository.GetCollectionByIdAsync(id)
                };
            }
            catch
            {
                return new AsyncResponse<Collection>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// All filtering arguments go straight to the repository. CuratedCollectionsAsync() below
        /// is the cached path and passes nulls for assetType, taxa and searchString.
        /// </summary>
        public async Task<AsyncResponse<IList<Collection>>> GetCuratedCollectionsAsync(AssetType assetType, ViewType viewType, Taxa taxa, string searchString, int count, bool filtered = false)
        {
            try
            {
                return new AsyncResponse<IList<Collection>>
                {
                    ResponseObject = await assetRepository.GetCuratedCollectionsAsync(assetType, viewType, taxa, searchString, count, filtered).ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<IList<Collection>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// A failure returns an error response. The caller should check HasError before reading the
        /// count.
        /// </summary>
        public async Task<AsyncResponse<int>> GetCuratedCollectionsCountAsync()
        {
            try
            {
                return new AsyncResponse<int>
                {
                    ResponseObject = await assetRepository.GetCuratedCollectionsCountAsync().ConfigureAwait(false)
                };
            }
            catch
            {
                return new AsyncResponse<int>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// The empty Subscribe gives the invalidation an error handler, so an error on that
        /// subscription is not raised as unhandled. The await still waits for the first signal and
        /// rethrows any error to the caller.
        /// </summary>
        public async Task ClearCache()
        {
            var invalidation = cache.InvalidateAll();
            invalidation.Subscribe(list => { }, error => { });
            await invalidation.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Removes only the WhatsNew feature list for the Discover view. It uses the same key
        /// format that Features() writes.
        /// </summary>
        public async Task ClearWhatsNewFeatureCache() {
            string fullkey = string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.WhatsNew, (int)ViewType.Discover);
            await cache.Invalidate(fullkey).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Clears the fixed-key Discover lists and the five Discover feature keys. Features cached
        /// under other view types or feature types keep their entries, and so does every key not
        /// listed here.
        /// </summary>
        public async Task ClearWhatsNewCache()
        {
            string[] keys = { Latest_Patient_Education_Animation_cacheKey,
                             Technique_Guides_cacheKey,
                             Latest_Videos_cacheKey,
                             Curated_Collections_cacheKey,
                             Sales_Resource_Sections_cacheKey,
                             Prioritized_Subset_Of_Video_cacheKey,
                             string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.WhatsNew, (int)ViewType.Discover),
                             string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.Latest, (int)ViewType.Discover),
                             string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.Animated, (int)ViewType.Discover),
                             string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.Upcoming, (int)ViewType.Discover),
                             string.Format("{0}-{1}-{2}", Whats_New_cacheKey, (int)FeatureType.Banner, (int)ViewType.Discover)};
            var invalidation = cache.Invalidate(keys);
            invalidation.Subscribe(list => { }, error => { });
            await invalidation.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Used as the GetAndFetchLatest predicate. It receives the creation time of the cached
        /// entry and allows a refetch only while the device is connected and the entry is more than
        /// 24 hours old. An entry written 25 hours ago gives true when online. A 23-hour-old entry,
        /// or any entry while offline, gives false, so the cached copy keeps being served.
        /// </summary>
        private bool IsCacheExpired(DateTimeOffset offset)
        {
            return CrossConnectivity.Current.IsConnected && DateTimeOffset.Now - offset > new TimeSpan(24, 0, 0);
        }

        /// <summary>
        /// The repository is always asked for one more item than requested; with count 5 it is
        /// asked for 6. The cache key includes neither count nor deviceLocale, so a cached list is
        /// returned for any later arguments until it is refetched. Exceptions are not caught here;
        /// they reach the caller.
        /// </summary>
        public async Task<IList<AssetItem>> LatestPatientEducationAnimationAsync(int count, string deviceLocale, bool forceRefresh = false)
        {
            count += 1;

            if (forceRefresh)
            {
                // The forced path skips the cache read, then waits for the fresh list to be stored
                // under the fixed key before returning it. The next unforced call therefore sees
                // this list.
                var results = await assetRepository.GetLatestPatientEducationAnimationAsync(count, deviceLocale).ConfigureAwait(false);
                
                await cache.InsertObject(Latest_Patient_Education_Animation_cacheKey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                IList<AssetItem> results = null;

                // Local function handed to GetAndFetchLatest. It runs only when the cache decides
                // to fetch, and it captures the already incremented count.
                async Task<IList<AssetItem>> getLatestPatientEducationAnimationAsync() =>
                    await assetRepository.GetLatestPatientEducationAnimationAsync(count, deviceLocale).ConfigureAwait(false);

                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(Latest_Patient_Education_Animation_cacheKey, getLatestPatientEducationAnimationAsync, IsCacheExpired);
                // GetAndFetchLatest can yield the cached entry and then a fetched one. This
                // subscription outlives the await below, so a fetch started after the first value
                // still has a subscriber. Its assignment to results does not change what this call
                // returns.
                observable.Subscribe(list => { results = list; });

                // Returns the first value the observable yields: the cached entry when one exists,
                // even if a refresh has started. On a cold cache it is the fetched list.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;

                return results;
            }
        }

        /// <summary>
        /// Same cache pattern as the animation list: one extra item, a key fixed whatever count or
        /// locale is passed, and a forced path that fetches and then overwrites the cache.
        /// </summary>
        public async Task<IList<AssetItem>> TechniqueGuides(int count, string deviceLocale, bool forceRefresh = false)
        {
            count += 1;

            if (forceRefresh)
            {
                var results = await assetRepository.GetLatestTechniqueGuidesAsync(count, deviceLocale).ConfigureAwait(false);

                await cache.InsertObject(Technique_Guides_cacheKey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                IList<AssetItem> results = null;

                // Runs only when GetAndFetchLatest decides to fetch.
                async Task<IList<AssetItem>> getLatestTechniqueGuidesAsync() =>
                    await assetRepository.GetLatestTechniqueGuidesAsync(count, deviceLocale).ConfigureAwait(false);

                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(Technique_Guides_cacheKey, getLatestTechniqueGuidesAsync, IsCacheExpired);
                // Keeps a subscriber on the observable after the first value, so a later fetched
                // value still has a consumer.
                observable.Subscribe(list => { results = list; });

                // Returns the cached entry if one exists, otherwise the fetched one.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;

                return results;
            }
        }

        /// <summary>
        /// The count is increased here and again inside GetLatestVideos. A caller asking for 4
        /// makes the repository query use 6.
        /// </summary>
        public async Task<IList<AssetItem>> LatestVideos(int count, string deviceLocale, bool forceRefresh = false)
        {
            count += 1;

            if (forceRefresh)
            {
                // On the forced path the video type ids still come from the cached prioritized
                // list, via GetLatestVideos. Only the video list itself is fetched fresh.
                var results = await GetLatestVideos(count, deviceLocale).ConfigureAwait(false);
                await cache.InsertObject(Latest_Videos_cacheKey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                List<AssetItem> results = null;

                // The cache stores a List<AssetItem> here. The return type stays IList<AssetItem>.
                async Task<List<AssetItem>> getLatestVideos() =>
                    await GetLatestVideos(count, deviceLocale).ConfigureAwait(false);
                
                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(Latest_Videos_cacheKey, getLatestVideos, IsCacheExpired);
                // A subscriber that outlives the await, as in the other cached lists.
                observable.Subscribe(list => { results = list; });

                // The first emitted value is the result: cached data when present, otherwise
                // freshly fetched data.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;

                return results;
            }
        }

        /// <summary>
        /// Each featureType and viewType pair gets its own cache entry. With supportViewMore set,
        /// one extra item is requested, so the default 7 becomes 8. The key includes neither count
        /// nor supportViewMore, so calls that differ only in those share an entry.
        /// </summary>
        public async Task<IList<Feature>> Features(int featureType, ViewType viewType = ViewType.Discover, int count = 7, bool supportViewMore = true, bool forceRefresh = false)
        {
            string fullkey = string.Format("{0}-{1}-{2}", Whats_New_cacheKey, featureType, (int)viewType);
            if (supportViewMore)
            {
                count = count + 1;
            }

            if (forceRefresh)
            {
                // The forced path fetches with the adjusted count and overwrites the pair's entry
                // before returning.
                var results = await assetRepository.GetFeaturesAsync(viewType, featureType, count).ConfigureAwait(false);

                await cache.InsertObject(fullkey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                IList<Feature> results = null;

                // Captures the adjusted count and runs only if the cache entry is missing or the
                // predicate allows a refetch.
                async Task<IList<Feature>> getFeaturesAsync() => 
                    await assetRepository.GetFeaturesAsync(viewType, featureType, count).ConfigureAwait(false);

                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(fullkey, getFeaturesAsync, IsCacheExpired);
                // Keeps a subscriber on the observable after the first value.
                observable.Subscribe(list => { results = list; });

                // Returns the first value yielded, either the cached or the freshly fetched
                // feature list.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;
                return  results;
            }
        }

        /// <summary>
        /// Caches the list of quick-link sections that have content. Building that list calls
        /// CuratedCollectionsAsync and GetViewAllAssetGroupsAsync, so a fetch here can also write
        /// the curated collections cache entry.
        /// </summary>
        public async Task<IList<SalesResourceSectionItem>> SalesResourceSectionItems(bool forceRefresh = false)
        {
            if (forceRefresh)
            { 
                // Recomputes every section's content check before overwriting the cached list.
                var results = await GetSalesResourceSectionItems().ConfigureAwait(false);
                await cache.InsertObject(Sales_Resource_Sections_cacheKey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                List<SalesResourceSectionItem> results = null;

                // Runs only when the cache fetches. It performs one repository query per
                // configured section.
                async Task<List<SalesResourceSectionItem>> getSalesResourceSectionItems() =>
                    await GetSalesResourceSectionItems().ConfigureAwait(false);

                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(Sales_Resource_Sections_cacheKey, getSalesResourceSectionItems, IsCacheExpired);
                // A subscriber that outlives the await, as in the other cached lists.
                observable.Subscribe(items => { results = items; });

                // Returns the cached section list when one exists, otherwise the freshly built
                // one.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;

                return results;
            }
        }

        /// <summary>
        /// Requests count + 1 collections from the Discover view with no asset type, taxa or search
        /// filter, and unfiltered. The Curated_Collections entry is shared by every caller whatever
        /// count it passes, including GetSalesResourceSectionItems' call with 1.
        /// </summary>
        public async Task<IList<Collection>> CuratedCollectionsAsync(int count, bool forceRefresh = false)
        {
            count += 1;

            if (forceRefresh)
            {
                // Forced path: fetch, overwrite the shared entry, return.
                var results = await assetRepository.GetCuratedCollectionsAsync(null, ViewType.Discover, null, null, count, false).ConfigureAwait(false);

                await cache.InsertObject(Curated_Collections_cacheKey, results);

                return results;
            }
            else
            {
                // The inner function gets called only if necessary.
                IList<Collection> results = null;

                // Captures the incremented count and runs only when the cache fetches.
                async Task<IList<Collection>> getCollection() =>
                    await assetRepository.GetCuratedCollectionsAsync(null, ViewType.Discover, null, null, count, false).ConfigureAwait(false);

                // We always fire this off to make sure we will keep the data fresh
                var observable = cache
                    .GetAndFetchLatest(Curated_Collections_cacheKey, getCollection, IsCacheExpired);
                // Keeps a subscriber after the first value.
                observable.Subscribe(items => { results = items; });

                // The first emitted collection list is what the caller gets.
                var allResults = await observable
                    .FirstOrDefaultAsync();

                results = allResults;

                return results;
            }
        }

        /// <summary>
        /// Walks the configured quick-link sections in order and keeps each one that currently has
        /// content, so the result keeps the settings order. The queries run one after another, one
        /// per section.
        /// </summary>
        private async Task<List<SalesResourceSectionItem>> GetSalesResourceSectionItems()
        {
            var result = new List<SalesResourceSectionItem>();
            foreach (var section in Settings.DiscoverQuickLinkSections.Items)
            {
                // Collection sections are kept when the cached curated collections list is
                // non-empty. An exception from that call is not caught and ends the whole build.
                if (section.SectionType == ResourceType.Collection)
                {
                    if ((await CuratedCollectionsAsync(1).ConfigureAwait(false)).Count() > 0)
                    {
                        result.Add(section);
                    }
                }
                else
                {
                    // Other sections ask for one item per group across their asset type ids,
                    // unfiltered. An error response or an empty result drops the section without
                    // stopping the loop.
                    var results = await GetViewAllAssetGroupsAsync(section.AssetTypes.ToArray(), ViewType.AllAssets, 1, false).ConfigureAwait(false);
                    if (!results.HasError && (results.ResponseObject != null && results.ResponseObject.Count > 0))
                    {
                        result.Add(section);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds one more to the count it receives; LatestVideos has already added one before
        /// calling. The video types to query come from the cached prioritized subset.
        /// </summary>
        private async Task<List<AssetItem>> GetLatestVideos(int count, string deviceLocale)
        {
            count++;
            var assetTypeIds = await GetPrioritizedSubsetOfVideoTypes().ConfigureAwait(false);
            return (await assetRepository.GetLatestVideosAsync(count, deviceLocale, assetTypeIds.ToArray()).ConfigureAwait(false)).ToList();
        }

        /// <summary>
        /// Same cache pattern, but the data comes from the shared constants list instead of the
        /// repository. The only call shown uses the default, so it reads through the cache.
        /// </summary>
        private async Task<IList<string>> GetPrioritizedSubsetOfVideoTypes(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                IList<string> list = await SurgeonApp.Common.Constants.Lists.Shared.GetPrioritizedSubsetOfVideoTypes().ConfigureAwait(false);

                await cache.InsertObject(Prioritized_Subset_Of_Video_cacheKey, list);

                return list;
            }

            // Receives values from the subscription below; the method returns the awaited first
            // value.
            IList<string> results = null;

            // the inner function gets called only if necessary
            async Task<List<string>> getPrioritizedVideo() =>
                await SurgeonApp.Common.Constants.Lists.Shared.GetPrioritizedSubsetOfVideoTypes().ConfigureAwait(false);

            // we always attempt to fetch the latest data from db
            var observable = cache
                .GetAndFetchLatest(Prioritized_Subset_Of_Video_cacheKey, getPrioritizedVideo, IsCacheExpired);
            // Keeps a subscriber on the observable after the first value.
            observable.Subscribe(list => { results = list; });

            var allResults = await observable
                .FirstOrDefaultAsync();

            results = allResults;

            return results;
        }

        /// <summary>
        /// Blocking wrapper that returns only ResponseObject. The caller cannot see HasError, so a
        /// failed load shows up only as whatever ResponseObject holds on an error response.
        /// </summary>
        public AssetListFilters GetAssetListFilters(FilterType filterType, ViewType viewType)
        {
            return Task.Run(async () =>
            {
                var task = await GetAssetListFiltersAsync(filterType, viewType).ConfigureAwait(false);
                return task.ResponseObject;
            }).Result;
        }

        /// <summary>
        /// Loads the saved filters for the view, then prepends a shared "All" entry to each list
        /// that the filter type covers. Each All entry is On exactly when no other entry in its
        /// list is On. For example, locales [en off, fr off] give All On; with fr On, All is Off.
        /// The check runs before the insert, so the All entry itself is never counted. Filter types
        /// not listed in the switch get no All entries.
        /// </summary>
        public async Task<AsyncResponse<AssetListFilters>> GetAssetListFiltersAsync(FilterType filterType, ViewType viewType)
        {
            try
            {
                AssetListFilters result = await assetRepository.GetAssetListFiltersAsync(viewType, filterType).ConfigureAwait(false);
                switch (filterType)
                {
                    // Asset type and locale lists each get an All entry. The taxa list is left
                    // unchanged.
                    case FilterType.AssetTypeAndLocales:
                        var all = AllAssetTypeFilter(viewType);
                        all.On = result.AssetTypeFilters.FirstOrDefault(f => f.On) == null;
                        result.AssetTypeFilters.Insert(0, all);
                        var alllo = AllLocaleFilter(viewType);
                        alllo.On = result.LocaleFilters.FirstOrDefault(f => f.On) == null;
                        result.LocaleFilters.Insert(0, alllo);
                        break;
                    // All three lists (asset types, locales, taxa) get an All entry.
                    case FilterType.Complete:
                        var docall = AllAssetTypeFilter(viewType);
                        docall.On = result.AssetTypeFilters.FirstOrDefault(f => f.On) == null;
                        result.AssetTypeFilters.Insert(0, docall);
                        var docalllo = AllLocaleFilter(viewType);
                        docalllo.On = result.LocaleFilters.FirstOrDefault(f => f.On) == null;
                        result.LocaleFilters.Insert(0, docalllo);
                        var alltxs = AllTaxaFilter(viewType);
                        alltxs.On = result.TaxaFilters.FirstOrDefault(f => f.On) == null;
                        result.TaxaFilters.Insert(0, alltxs);
                        break;
                    // Only the locale list gets an All entry.
                    case FilterType.Locales:
                        var alllocall = AllLocaleFilter(viewType);
                        alllocall.On = result.LocaleFilters.FirstOrDefault(f => f.On) == null;
                        result.LocaleFilters.Insert(0, alllocall);
                        break;
                    // Only the taxa list gets an All entry.
                    case FilterType.Taxa:
                        var alltaxa = AllTaxaFilter(viewType);
                        alltaxa.On = result.TaxaFilters.FirstOrDefault(f => f.On) == null;
                        result.TaxaFilters.Insert(0, alltaxa);
                        break;
                    // Locale and taxa lists get All entries. The asset type list is left
                    // unchanged.
                    case FilterType.TaxaAndLocales:
                        var taxaAndLocaleall = AllLocaleFilter(viewType);
                        taxaAndLocaleall.On = result.LocaleFilters.FirstOrDefault(f => f.On) == null;
                        result.LocaleFilters.Insert(0, taxaAndLocaleall);
                        var alltaxaAndLocale = AllTaxaFilter(viewType);
                        alltaxaAndLocale.On = result.TaxaFilters.FirstOrDefault(f => f.On) == null;
                        result.TaxaFilters.Insert(0, alltaxaAndLocale);
                        break;
                    default:
                        break;
                }

                return new AsyncResponse<AssetListFilters> { ResponseObject = result };
            }
            catch
            {
                return new AsyncResponse<AssetListFilters>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// The filter's On value is read as the state the user has just chosen. Turning All on
        /// clears every saved type filter and, if a list is given, leaves only the All entry On.
        /// Turning a specific filter on saves it and turns All off. Turning a specific filter off
        /// removes it and turns All on when no entry in the given list is still On. Turning All off
        /// touches nothing and reports success. A false result from the repository becomes an error
        /// response.
        /// </summary>
        public async Task<AsyncResponse<bool>> UpdateAssetTypeFilterAsync(AssetTypeFilter assetTypeFilter, ViewType viewType, List<AssetTypeFilter> filters = null)
        {
            try
            {
                var result = true;
                if (assetTypeFilter.On && assetTypeFilter.Id == AssetTypeFilter.AllFiltersId)
                {
                    result = await assetRepository.ClearAssetTypeFiltersAsync(viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        foreach (var filter in filters)
                        {
                            // Marks every entry in the caller's list, so the UI shows only All as
                            // selected without reloading.
                            filter.On = filter.Id == AssetTypeFilter.AllFiltersId;
                        }
                    }
                }
                else if (assetTypeFilter.On)
                {
                    result = await assetRepository.SetAssetTypeFilterOnAsync(assetTypeFilter, viewType).ConfigureAwait(false);
                    if (result)
                    {
                        // Changes the shared All instance for this view type. That is the same
                        // object GetAssetListFiltersAsync inserts into its lists, so a list the UI
                        // already holds reflects the change.
                        AllAssetTypeFilter(viewType).On = false;
                    }
                }
                else if (assetTypeFilter.Id != AssetTypeFilter.AllFiltersId)
                {
                    result = await assetRepository.SetAssetTypeFilterOffAsync(assetTypeFilter, viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        // Looks at the caller's list after the change. If nothing is On, including
                        // the All entry itself, All is switched back on so the view never shows no
                        // selection at all.
                        if (!filters.Any(f => f.On))
                        {
                            AllAssetTypeFilter(viewType).On = true;
                        }
                    }
                }
                if (result)
                {
                    return new AsyncResponse<bool> { ResponseObject = result };
                }
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
            catch (Exception)
            {
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
        }

        //Create/Cache
        private static object locker = new object();
        /// <summary>
        /// One All asset type filter per ViewType, created on demand and reused. The same instance
        /// goes into every filter list built for that view, which lets the Update methods switch it
        /// without the list.
        /// </summary>
        private static Dictionary<ViewType, AssetTypeFilter> allAssetTypeFilters = new Dictionary<ViewType, AssetTypeFilter>();
        
        /// <summary>
        /// Returns the view's shared All filter and creates it, with order 1, the first time the
        /// view is seen. Its Title is re-read on every call, so it follows whatever
        /// device.GetString currently returns for ALL.
        /// </summary>
        private AssetTypeFilter AllAssetTypeFilter(ViewType viewType)
        {
            AssetTypeFilter result;
            allAssetTypeFilters.TryGetValue(viewType, out result);
            if (result == null)
            {
                result = new AssetTypeFilter
                {
                    Id = AssetTypeFilter.AllFiltersId,
                    Title = device.GetString("ALL"),
                    All = true,
                    FilterOrder = 1
                };
                allAssetTypeFilters.Add(viewType, result);
            }
            result.Title = device.GetString("ALL");
            return result;
        }

        /// <summary>
        /// Same state rules as UpdateAssetTypeFilterAsync, applied to locale filters and the shared
        /// All locale filter.
        /// </summary>
        public async Task<AsyncResponse<bool>> UpdateLocaleFilterAsync(LocaleFilter localeFilter, ViewType viewType, List<LocaleFilter> filters = null)
        {
            try
            {
                var result = true;
                if (localeFilter.On && localeFilter.Id == LocaleFilter.AllFiltersId)
                {
                    result = await assetRepository.ClearLocaleFiltersAsync(viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        foreach (var filter in filters)
                        {
                            // After a clear, only the All entry in the caller's list stays
                            // selected.
                            filter.On = filter.Id == LocaleFilter.AllFiltersId;
                        }
                    }
                }
                else if (localeFilter.On)
                {
                    result = await assetRepository.SetLocaleFilterOnAsync(localeFilter, viewType).ConfigureAwait(false);
                    if (result)
                    {
                        // Turns off the All instance that GetAssetListFiltersAsync placed in the
                        // locale list.
                        AllLocaleFilter(viewType).On = false;
                    }
                }
                else if (localeFilter.Id != LocaleFilter.AllFiltersId)
                {
                    result = await assetRepository.SetLocaleFilterOffAsync(localeFilter, viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        // If no locale in the given list is still On, All is selected again.
                        if (!filters.Any(f => f.On))
                        {
                            AllLocaleFilter(viewType).On = true;
                        }
                    }
                }
                if (result)
                {
                    return new AsyncResponse<bool> { ResponseObject = result };
                }
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
            catch (Exception)
            {
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
        }
        
        /// <summary>
        /// One All locale filter per ViewType, shared by every instance and every filter list built
        /// for that view.
        /// </summary>
        private static Dictionary<ViewType, LocaleFilter> allLocaleFilters = new Dictionary<ViewType, LocaleFilter>();

        /// <summary>
        /// Creates the view's All locale filter on first use. Unlike the asset type version it sets
        /// no FilterOrder. The title is refreshed on each call.
        /// </summary>
        private LocaleFilter AllLocaleFilter(ViewType viewType)
        {
            LocaleFilter result;
            allLocaleFilters.TryGetValue(viewType, out result);
            if (result == null)
            {
                result = new LocaleFilter
                {
                    Id = LocaleFilter.AllFiltersId,
                    Title = device.GetString("ALL"),
                    All = true
                };
                allLocaleFilters.Add(viewType, result);
            }
            result.Title = device.GetString("ALL");
            return result;
        }

        /// <summary>
        /// Same state rules as the asset type and locale updates, applied to taxa filters.
        /// </summary>
        public async Task<AsyncResponse<bool>> UpdateTaxaFilterAsync(TaxaFilter filter, ViewType viewType, List<TaxaFilter> filters = null)
        {
            try
            {
                var result = true;
                if (filter.On && filter.Id == TaxaFilter.AllFiltersId)
                {
                    result = await assetRepository.ClearTaxaFiltersAsync(viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        foreach (var f in filters)
                        {
                            // After a clear, only the All taxa entry in the caller's list stays
                            // On.
                            f.On = f.Id == TaxaFilter.AllFiltersId;
                        }
                    }
                }
                else if (filter.On)
                {
                    result = await assetRepository.SetTaxaFilterOnAsync(filter, viewType).ConfigureAwait(false);
                    if (result)
                    {
                        // Deselects the shared All taxa entry once a specific taxa filter is
                        // saved.
                        AllTaxaFilter(viewType).On = false;
                    }
                }
                else if (filter.Id != TaxaFilter.AllFiltersId)
                {
                    result = await assetRepository.SetTaxaFilterOffAsync(filter, viewType).ConfigureAwait(false);
                    if (result && filters != null)
                    {
                        // Reselects All when the given list has no taxa filter On.
                        if (!filters.Any(f => f.On))
                        {
                            AllTaxaFilter(viewType).On = true;
                        }
                    }
                }
                if (result)
                {
                    return new AsyncResponse<bool> { ResponseObject = result };
                }
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
            catch (Exception)
            {
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// One All taxa filter per ViewType, shared across instances.
        /// </summary>
        private static Dictionary<ViewType, TaxaFilter> allTaxaFilters = new Dictionary<ViewType, TaxaFilter>();

        /// <summary>
        /// Creates the view's All taxa filter on first use and refreshes its title on every call.
        /// </summary>
        private TaxaFilter AllTaxaFilter(ViewType viewType)
        {
            TaxaFilter result;
            allTaxaFilters.TryGetValue(viewType, out result);
            if (result == null)
            {
                result = new TaxaFilter
                {
                    Id = TaxaFilter.AllFiltersId,
                    Title = device.GetString("ALL"),
                    All = true
                };
                allTaxaFilters.Add(viewType, result);
            }
            result.Title = device.GetString("ALL");
            return result;
        }

        /// <summary>
        /// Clears the saved filters for the view through the repository, using the locale from the
        /// injected parameters. Exceptions are not caught here. The in-memory All filters are left
        /// unchanged.
        /// </summary>
        public async Task ClearFilters(ViewType viewType)
        {
            await assetRepository.ClearFilters(viewType, parameters.Get().Locale);
        }
    }
}
