/*
 * Collects the fixed text used for analytics reporting: categories, actions, screen names and
 * String.Format label templates. It also holds a settings file name, application event names and
 * intent extra keys. The helper methods read only these constants and their own arguments.
 * ScreenName and AnalyticsCategoryFromViewType turn a ViewType into a screen or category string,
 * the ActionFor methods add a suffix such as _Touched or _Failure to a name, and the LabelFor
 * methods fill a template with ids, titles, search terms or switch states. The class has no
 * mutable state, so its members need no setup and no particular call order.
 */
namespace SurgeonApp.Common.Constants
{
  using System;

  using Lorlatro.Common.Helpers;
  using Lorlatro.Common.Interfaces;
  using Lorlatro.Common.Models;

  using SurgeonApp.Common.Models;

    /// <summary>
    /// All values are static readonly rather than const. They therefore cannot be used as switch
    /// case labels or attribute arguments, and other assemblies read the current value at run time
    /// instead of a copy baked in when they were compiled.
    /// </summary>
    public class Strings
    {
        public static readonly string SETTINGS_PLIST_FILENAME = "settings.xml";
        public static readonly string Application_Name = "Surgeon App";

        #region Application Events

        /// <summary>
        /// Names for the application's sleep and resume events; each value is spelled exactly like
        /// its field name.
        /// </summary>
        public static readonly string App_OnSleep = "App_OnSleep";
        public static readonly string App_OnResume = "App_OnResume";

        #endregion

        #region Intent Extras

        /// <summary>
        /// Keys of the extras the screens hand each other in intents and saved state.
        /// </summary>
        public static readonly string EXTRA_CREATE_DATABASE = "com.Lorlatro.SurgeonApp.EXTRA_CREATE_DATABASE";
        public static readonly string EXTRA_DISPLAY_TERMS_DIALOG = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TERMS_DIALOG";
        public static readonly string EXTRA_DISPLAY_TEXT = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT";
        public static readonly string EXTRA_DISPLAY_TEXT_AS_OK_MESSAGE = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT_AS_OK_MESSAGE";
        public static readonly string EXTRA_IS_MANUAL_CONTENT_UPDATE = "com.Lorlatro.SurgeonApp.EXTRA_IS_MANUAL_CONTENT_UPDATE";
        public static readonly string EXTRA_START_CONTENT_UPDATE_ACTIVITY = "com.Lorlatro.SurgeonApp.EXTRA_START_CONTENT_UPDATE_ACTIVITY";

        #endregion

        #region Analytics Categories

        /// <summary>
        /// Category values group analytics events by area of the app. The same text can also appear
        /// as an action or screen value (Search is a category, an action and a screen), so a
        /// constant's role comes from where it is passed, not from its text.
        /// </summary>
        public static readonly string AnalyticsCategoryDiscover = "Discover";
        public static readonly string AnalyticsCategoryBrowse = "Browse";
        public static readonly string AnalyticsCategoryCollection = "Collection_Detail";
        public static readonly string AnalyticsCategoryCollectionList = "Collection_List";
        public static readonly string AnalyticsCategoryDevice = "Device";
        public static readonly string AnalyticsCategoryDownload = "Download";
        public static readonly string AnalyticsCategoryDownloadQueue = "Download_Queue";
        /// <summary>
        /// Shared category for the whole discover family: AnalyticsCategoryFromViewType maps the
        /// Discover, Feature, DiscoverVideos, LatestTechniqueGuides, LatestVideos and
        /// PatientEducation views all to this value, while ScreenName keeps most of them apart.
        /// </summary>
        public static readonly string AnalyticsCategoryDiscoverAssetTypes = "Discover_Section";
        public static readonly string AnalyticsCategoryDiscoverVideos = "Discover_Videos";
        public static readonly string AnalyticsCategoryLatestTechniqueGuides = "Latest_Technique_Guides";
        public static readonly string AnalyticsCategoryLatestVideos = "Latest_Videos";
        public static readonly string AnalyticsCategoryPatientEducation = "Patient_Education";
        public static readonly string AnalyticsCategoryQuickLinks = "Quick_Links";
        public static readonly string AnalyticsCategoryAvailableUpdates = "Available_Updates";
        public static readonly string AnalyticsCategoryWhatsNew = "Whats_New";
        public static readonly string AnalyticsCategoryFavorites = "Favorites";
        public static readonly string AnalyticsCategoryFavoritesList = "Favorites_List";
        public static readonly string AnalyticsCategoryFavoritesTitle = "Favorite_Folders";
        public static readonly string AnalyticsCategoryFilter = "Filter";
        public static readonly string AnalyticsCategoryForgotPassword = "Forgot_Password";
        public static readonly string AnalyticsCategoryImplantList = "Implant_List";
        public static readonly string AnalyticsCategoryImplantDetail = "Implant_Detail";
        public static readonly string AnalyticsCategoryLogin = "Login";
        public static readonly string AnalyticsCategoryMenu = "Menu";
        public static readonly string AnalyticsCategoryPrivacy = "Privacy";
        public static readonly string AnalyticsCategoryResourcesMenu = "Resource_Menu";
        public static readonly string AnalyticsCategoryResourcesList = "Resource_List";
        public static readonly string AnalyticsCategoryResourcesDetail = "Resource_Detail";
        public static readonly string AnalyticsCategorySearch = "Search";
        public static readonly string AnalyticsCategorySearchList = "Search_List";
        public static readonly string AnalyticsCategorySettings = "Settings";
        public static readonly string AnalyticsCategorySync = "Sync";
        public static readonly string AnalyticsCategorySyncFeature = "Sync_Feature";
        public static readonly string AnalyticsCategoryTermsConditions = "Terms_Conditions";
        public static readonly string AnalyticsCategoryConsentForm = "Consent_Form";
        public static readonly string AnalyticsCategoryUser = "User";
        public static readonly string AnalyticsCategoryUserMenu = "Users_Menu";
        public static readonly string AnalyticsCategoryUserRegistration = "User_Registration";
        public static readonly string AnalyticsCategoryVideoQuality = "Video_Quality";
        public static readonly string AnalyticsCategoryWelcome = "Welcome";
        public static readonly string AnalyticsCategoryIntercept = "Intercept";
        public static readonly string AnalyticsCategorySyncUser = "AnalyticsCategorySyncUser";

        #endregion

        #region Analytics Actions

        /// <summary>
        /// Action values name what the user did within a category. These are fixed texts; the
        /// ActionFor helpers further down build action names that carry a variable part instead.
        /// </summary>
        public static readonly string AnalyticsActionAgree = "I_Agree";
        public static readonly string AnalyticsActionAddToFavorites = "Add_To_Favorites";
        public static readonly string AnalyticsActionAreaOfInterest = "Area_of_Interest";
        public static readonly string AnalyticsActionBuildBegin = "Build_Begin";
        public static readonly string AnalyticsActionBuildComplete = "Build_Complete";
        public static readonly string AnalyticsActionBuildFailure = "Build_Failure";
        public static readonly string AnalyticsActionCancel = "Cancel";
        public static readonly string AnalyticsActionCancelAll = "Cancel_All";
        public static readonly string AnalyticsActionCancelClearHistory = "Cancel_Clear_History";
        public static readonly string AnalyticsActionCancelRemoveRecent = "Cancel_Remove_Recent";
        public static readonly string AnalyticsActionClear = "Clear";
        public static readonly string AnalyticsActionClearHistory = "Clear_History";
        public static readonly string AnalyticsActionClearInput = "Clear_Input";
        public static readonly string AnalyticsActionContact = "Contact";
        public static readonly string AnalyticsActionContactWebmaster = "Contact_Webmaster";
        public static readonly string AnalyticsActionContentUpdateSelected = "Content_Update_Selected";
        public static readonly string AnalyticsActionCreateAccount = "Create_Account";
        public static readonly string AnalyticsActionCreateFavorite = "Create_Favorite";
        public static readonly string AnalyticsActionDelete = "Delete";
        public static readonly string AnalyticsActionDetails = "Details";
        public static readonly string AnalyticsActionDidNotMakeSelection = "Did_Not_Make_Selection";
        public static readonly string AnalyticsActionDownload = "Download";
        public static readonly string AnalyticsActionEditAccountDetails = "Edit_Account_Details";
        public static readonly string AnalyticsActionFailure = "Failure";
        public static readonly string AnalyticsActionFavorite = "Favorite";
        public static readonly string AnalyticsActionFavorites = "Favorites";
        public static readonly string AnalyticsActionFeatureSyncBegin = "Feature_Sync_Begin";
        public static readonly string AnalyticsActionFeatureSyncComplete = "Feature_Sync_Complete";
        public static readonly string AnalyticsActionFeatureSyncFailure = "Feature_Sync_Failure";
        public static readonly string AnalyticsActionFilter = "Filter";
        public static readonly string AnalyticsActionForgotPassword = "Forgot_Password";
        public static readonly string AnalyticsActionHelp = "Help";
        public static readonly string AnalyticsActioniBooks = "iBooks";
        public static readonly string AnalyticsActionImplantView = "Implant360";
        public static readonly string AnalyticsActionKeywordSearch = "Keyword_Search";
        public static readonly string AnalyticsActionLanguages = "Languages";
        public static readonly string AnalyticsActionLibrary = "Resources";
        public static readonly string AnalyticsActionLogin = "Login";
        public static readonly string AnalyticsActionLoggedIn = "Logged_In";
        public static readonly string AnalyticsActionLogOut = "Log_Out";
        public static readonly string AnalyticsActionMenuSelected = "Menu_Selected";
        public static readonly string AnalyticsActionMenuItemSelected = "Menu_Item_Selected";
        public static readonly string AnalyticsActionOccupation = "Occupation";
        public static readonly string AnalyticsActionOptions = "Options";
        public static readonly string AnalyticsActionOrientationChanged = "Orientation_Changed";
        public static readonly string AnalyticsActionPrivacy = "Privacy";
        public static readonly string AnalyticsActionRecent = "Recent";
        public static readonly string AnalyticsActionReject = "Reject";
        public static readonly string AnalyticsActionRename = "Rename";
        public static readonly string AnalyticsActionRemoveFromFavorites = "Remove_From_Favorites";
        public static readonly string AnalyticsActionRemoveRecent = "Remove_Recent";
        public static readonly string AnalyticsActionResetPassword = "Reset_Password";
        public static readonly string AnalyticsActionResourceTypes = "Resource_Types";
        public static readonly string AnalyticsActionResourceUpdates = "Resource_Updated";
        public static readonly string AnalyticsActionResourcesClosed = "Resources_Closed";
        public static readonly string AnalyticsActionSearch = "Search";
        public static readonly string AnalyticsActionSearchNoResults = "Search_No_Results";
        public static readonly string AnalyticsActionSelect = "Select";
        public static readonly string AnalyticsActionSettings = "Settings";
        public static readonly string AnalyticsActionShare = "Share";
        public static readonly string AnalyticsActionShowDownloadedOnly = "Show_Downloaded_Only";
        public static readonly string AnalyticsActionSignUp = "Sign_Up";
        public static readonly string AnalyticsActionSort = "Sort";
        public static readonly string AnalyticsActionSuggestion = "Suggestion";
        public static readonly string AnalyticsActionSync = "Sync";
        public static readonly string AnalyticsActionTaxaSelected = "Taxa_Selected";
        public static readonly string AnalyticsActionTaxaGroupSelected = "Taxa_Group_Selected";
        public static readonly string AnalyticsActionTaxaTeamSelected = "Taxa_Team_Selected";
        public static readonly string AnalyticsActionTermsAndConditions = "Terms_And_Conditions";
        public static readonly string AnalyticsActionToggle = "Toggle";
        public static readonly string AnalyticsActionTouch = "Touch";
        public static readonly string AnalyticsActionTour = "Tour";
        public static readonly string AnalyticsActionUpdatePasword = "Update_Password";
        public static readonly string AnalyticsActionUsageTrackingToggled = "Usage_Tracking_Toggled";
        public static readonly string AnalyticsActionUserDetails = "User_Details";
        public static readonly string AnalyticsActionUserOptions = "User_Options";
        public static readonly string AnalyticsActionUserProfile = "Profile";
        public static readonly string AnalyticsActionUserProfileClosed = "Profile_Closed";
        public static readonly string AnalyticsActionVideoQualitySelected = "Video_Quality_Selected";
        public static readonly string AnalyticsActionViewAll = "View_All";
        public static readonly string AnalyticsActionViewMore = "View_More";
        public static readonly string AnalyticsActionViewed = "Viewed";
        public static readonly string AnalyticsActionOpenUrlInBrowser = "Browser";
        public static readonly string AnalyticsActionResourceNotFound = "Resource_Not_Found";
        public static readonly string AnalyticsActionSuccess = "Success";
        public static readonly string AnalyticsActionTimeout = "Timeout";
        public static readonly string AnalyticsActionUserUnauthorized = "User_Unauthorized";
        public static readonly string AnalyticsActionUrlNotValid = "Url_Not_Valid";
        public static readonly string AnalyticsActionSOSOutcomeClicked = "SOS_Outcome_Clicked";

        /// <summary>
        /// Builds the analytics screen name for a list view. Cases that break out of the switch get
        /// _Asset_List appended by the final format, so Browse gives Browse_Asset_List and
        /// Downloads gives Download_Asset_List. Cases that return directly skip that suffix, so
        /// Discover gives Discover_Section and Collection gives Collection_Details.
        /// </summary>
        public static string ScreenName(ViewType viewType)
        {
            // This starting value is overwritten on every path that reaches the final format,
            // including the default case.
            var name = "Unknown";
            switch (viewType)
            {
                case ViewType.Browse:
                    name = AnalyticsCategoryBrowse;
                    break;
                case ViewType.Feature:
                    // Feature is the one direct return that adds the suffix itself, using the
                    // What's New screen name, so the result is Whats_New_Asset_List.
                    return string.Format("{0}_Asset_List", AnalyticsScreenWhatsNew);
                // From here on, each returning case sends its constant unchanged, with no
                // _Asset_List suffix.
                case ViewType.DiscoverVideos:
                    return AnalyticsCategoryDiscoverVideos;
                case ViewType.Downloads:
                    name = AnalyticsScreenDownload;
                    break;
                case ViewType.Favorite:
                    name = AnalyticsScreenFavorites;
                    break;
                case ViewType.Search:
                    name = AnalyticsScreenSearch;
                    break;
                case ViewType.LatestTechniqueGuides:
                    return AnalyticsCategoryLatestTechniqueGuides;
                case ViewType.LatestVideos:
                    return AnalyticsCategoryLatestVideos;
                case ViewType.PatientEducation:
                    return AnalyticsCategoryPatientEducation;
                case ViewType.Discover:
                    return AnalyticsCategoryDiscoverAssetTypes;
                case ViewType.Collection:
                    return AnalyticsScreenCollection;
                case ViewType.CollectionList:
                    return AnalyticsScreenCollectionList;
                // FavoriteTitle shares the fallback with every view not listed here, such as
                // DownloadQueue, QuickLinks, UpdatesAvailable or ResourceDetail, and all of them
                // yield Unknown_Asset_List.
                case ViewType.FavoriteTitle:
                default:
                    name = "Unknown";
                    break;

            }
            // Only the Browse, Downloads, Favorite and Search cases and the fallback reach this
            // line.
            return string.Format("{0}_Asset_List", name);
        }

        #endregion

        #region Analytics Labels

        /// <summary>
        /// Templates for String.Format, where each {n} is filled by the matching argument of the
        /// helper that uses it. A template with more placeholders than the arguments passed throws
        /// FormatException at run time, while extra arguments are ignored. Adding or removing a
        /// placeholder here therefore means changing every helper and call site that formats the
        /// template.
        /// </summary>
        public static readonly string AnalyticsActionFailureLabel = "{0}_Failure";
        public static readonly string AnalyticsActionMenu = "Menu_Id:{0}, Title:{1}, TaxonGroupId:{2}";
        public static readonly string AnalyticsActionMenuWithLevel = "{0}_menu_selected:{1}";
        public static readonly string AnalyticsActionLabelSelected = "{0}_Selected";
        public static readonly string AnalyticsActionLabelSelectedWithAction = "{0}: {1}_Selected";
        public static readonly string AnalyticsActionLabelToggled = "{0}_Toggled";
        public static readonly string AnalyticsActionLabelTouched = "{0}_Touched";
        public static readonly string AnalyticsLabelAssetDetails = "Asset_Id:{0}, Title:{1}, Type:{2}";
        public static readonly string AnalyticsLabelAssetDetailsWithDescription = "Asset_Id:{0}, Title:{1}, Type:{2}, Description:{3}";
        public static readonly string AnalyticsLabelAssetDetailsWithSearchDetails = "Asset_Id:{0}, Title:{1}, Type:{2}, Search_Term:{3}, Page:{4}";
        public static readonly string AnalyticsLabelClearHistory = "History_Count:{0}";
        public static readonly string AnalyticsLabelCollection = "Collection_Id:{0}, Title:{1}";
        public static readonly string AnalyticsLabelCollectionWithDescription = "Collection_Id:{0}, Title:{1}, Description:{2}";
        public static readonly string AnalyticsLabelFailure = "{0}_Failure:[{1}]";
        public static readonly string AnalyticsLabelFeatureDetails = "Asset_Id:{0}, Title:{1}";
        public static readonly string AnalyticsLabelFeatureDetailsWithDescription = "Asset_Id:{0}, Title:{1}, Description:{2}";
        public static readonly string AnalyticsLabelFilter = "{0}:[{1}], Title:[{2}]";
        /// <summary>
        /// Brackets surround the id and title. The trailing {3} receives either nothing or a
        /// comma-prefixed extra from DetailLabelForActionIdTitleOther, and the space before it is
        /// always kept.
        /// </summary>
        public static readonly string AnalyticsLabelGeneralDetails = "{0}_Id:[{1}], Title:[{2}] {3}";
        public static readonly string AnalyticsLabelMenu = "Title:{0}, Id:{1}";
        public static readonly string AnalyticsLabelResultsForXXX = "Results for: {0}";
        public static readonly string AnalyticsLabelSearchInput = "Input:{0}";
        public static readonly string AnalyticsLabelSearchTerm = "Search_Term:{0}";
        public static readonly string AnalyticsLabelSearchTermWithFilter = "Search_Term:{0}, {1}";
        public static readonly string AnalyticsLabelSearchTermWithInput = "Search_Term:{0}, Input:{1}";
        public static readonly string AnalyticsLabelSearchTermWithPageNumber = "Search_Term:{0}, Page:{1}";
        public static readonly string AnalyticsLabelSpecialtyDetails = "Title:{0}, Id:{1}";
        public static readonly string AnalyticsLabelTaxa = "Title:{0}, Id:{1}";
        public static readonly string AnalyticsLabelTaxaDetails = "Asset_Id:{0}, Title:{1}";
        public static readonly string AnalyticsLabelTaxaGroup = "Team_Title:{0}, Team_Id:{1}, Group_Title:{2}, Group_Id:{3}";
        /// <summary>
        /// The toggle helpers fill Value with YES or NO rather than the bool's own True or False
        /// text.
        /// </summary>
        public static readonly string AnalyticsLabelToggle = "Switch Toggled:{0}, Value:{1}";
        /// <summary>
        /// {2} receives a complete asset label, so the result nests the Asset_Id, Title and Type
        /// fields after the switch name and state.
        /// </summary>
        public static readonly string AnalyticsLabelToggleSwitchWithAsset = "Switch-{0}:{1}, {2}";
        public static readonly string AnalyticsLabelTouched = "Button Touched: {0}";
        public static readonly string AnalyticsLabelTouchedForCategory = "{0}: Button Touched: {1}";
        public static readonly string AnalyticsLabelUserGroupDetails = "Title:{0}, Id:{1}";
        public static readonly string AnalyticsLabelViewAsset = "Id:{0}, Title:{1}, List_Id:{2}";
        public static readonly string AnalyticsLabelViewAll = "Group_Title:{0}, Group_Id:{1}, List_Id:{2}";
        public static readonly string AnalyticsLabelVideoQuality = "Video_Quality_Id:{0}, Title:{1}";
        public static readonly string AnalyticsLabelUrlSelected = "Url:{0}";        

        #endregion

        #region Analytics Screens

        /// <summary>
        /// Screen names for analytics screen views. ScreenName draws on Download, Favorites,
        /// Search, Collection, CollectionList and WhatsNew from this block and may append
        /// _Asset_List to some of them.
        /// </summary>
        public static readonly string AnalyticsScreenCollection = "Collection_Details";
        public static readonly string AnalyticsScreenCollectionList = "Collection_List";
        public static readonly string AnalyticsScreenContentUpdate = "ContentUpdate";
        public static readonly string AnalyticsScreenDiscover = "Discover";
        public static readonly string AnalyticsScreenDownload = "Download";
        public static readonly string AnalyticsScreenFavorites = "Favorites";
        public static readonly string AnalyticsScreenFilter = "Filter";
        public static readonly string AnalyticsScreenForgotPassword = "Forgot_Password";
        public static readonly string AnalyticsScreenIntercept = "Intercept";
        public static readonly string AnalyticsScreenLogin = "Login";
        public static readonly string AnalyticsScreenMoviePlayer = "Movie_Player";
        public static readonly string AnalyticsScreenPrivacy = "Privacy";
        public static readonly string AnalyticsScreenResourceDetail = "Resource_Detail";
        public static readonly string AnalyticsScreenTermsConditions = "Terms_Conditions";
        public static readonly string AnalyticsScreenSearch = "Search";
        public static readonly string AnalyticsScreenSearchResults = "Search_Results";
        public static readonly string AnalyticsScreenSettings = "Settings";
        public static readonly string AnalyticsScreenSpecialtyList = "Specialty_List";
        public static readonly string AnalyticsScreenSuggest = "Suggest";
        public static readonly string AnalyticsScreenTaxaList = "Taxa_List";
        public static readonly string AnalyticsScreenTaxonGroupList = "Taxon_Group_List";
        public static readonly string AnalyticsScreenUnknown = "Unknown";
        public static readonly string AnalyticsScreenVideoQuality = "Video_Quality";
        public static readonly string AnalyticsScreenWelcome = "Welcome";
        public static readonly string AnalyticsConsentForm = "ConsentForm";
        public static readonly string AnalyticsScreenWhatsNew = "Whats_New";

        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps a view to the category its analytics events are filed under. Unlike ScreenName, it
        /// adds no suffix and lumps all discover-family views into Discover_Section. It also covers
        /// DownloadQueue, QuickLinks, UpdatesAvailable and ResourceDetail; any other view returns
        /// the literal Unknown.
        /// </summary>
        public static string AnalyticsCategoryFromViewType(ViewType viewType)
        {
            string analyticsCategory;
            switch (viewType)
            {
                case ViewType.Browse:
                    analyticsCategory = AnalyticsCategoryBrowse;
                    break;
                case ViewType.Collection:
                    analyticsCategory = AnalyticsCategoryCollection;
                    break;
                case ViewType.CollectionList:
                    analyticsCategory = AnalyticsCategoryCollectionList;
                    break;
                case ViewType.DownloadQueue:
                    analyticsCategory = AnalyticsCategoryDownloadQueue;
                    break;
                case ViewType.Downloads:
                    analyticsCategory = AnalyticsCategoryDownload;
                    break;
                case ViewType.Favorite:
                    analyticsCategory = AnalyticsCategoryFavorites;
                    break;
                case ViewType.FavoriteTitle:
                    analyticsCategory = AnalyticsCategoryFavoritesTitle;
                    break;
                case ViewType.QuickLinks:
                    analyticsCategory = AnalyticsCategoryQuickLinks;
                    break;
                case ViewType.Search:
                    analyticsCategory = AnalyticsCategorySearch;
                    break;
                case ViewType.UpdatesAvailable:
                    analyticsCategory = AnalyticsCategoryAvailableUpdates;
                    break;
                case ViewType.LatestTechniqueGuides:
                case ViewType.LatestVideos:
                case ViewType.PatientEducation:
                case ViewType.Feature:
                case ViewType.DiscoverVideos:
                case ViewType.Discover:
                    analyticsCategory = AnalyticsCategoryDiscoverAssetTypes;
                    break;
                // Returning here at once has the same effect as assigning and breaking like the
                // other cases.
                case ViewType.ResourceDetail:
                    return AnalyticsCategoryResourcesDetail;
                default:
                    // Same text as AnalyticsScreenUnknown but written as a literal, so changing
                    // that constant does not change this fallback.
                    analyticsCategory = "Unknown";
                    break;
            }
            return analyticsCategory;
        }

        /// <summary>
        /// Appends _Touched to the button name, so Share gives Share_Touched. A null button yields
        /// just _Touched, because String.Format writes null arguments as empty text.
        /// </summary>
        public static string ActionForButton(string button)
        {
            return String.Format(Strings.AnalyticsActionLabelTouched, button);
        }

        /// <summary>
        /// Appends _Failure to the action name, so Login gives Login_Failure.
        /// </summary>
        public static string ActionForFailure(string action)
        {
            return String.Format(AnalyticsActionFailureLabel, action);     
        }

        public static string ActionForFailureAssset(string action, IAnalyticsResource asset)
        {
            return String.Format(AnalyticsActionFailureLabel, action);
        }

        /// <summary>
        /// Appends _Selected, so Search gives Search_Selected.
        /// </summary>
        public static string ActionForSelected(string selection)
        {
            return String.Format(AnalyticsActionLabelSelected, selection);
        }

        /// <summary>
        /// Takes the selection first but writes the action first: selection Knee with action Filter
        /// gives Filter: Knee_Selected.
        /// </summary>
        public static string ActionForSelected(string selection, string action)
        {           
            return String.Format(AnalyticsActionLabelSelectedWithAction, action, selection);
        }

        /// <summary>
        /// Appends _Toggled, so Usage_Tracking gives Usage_Tracking_Toggled.
        /// </summary>
        public static string ActionForToggle(string toggle)
        {
            return String.Format(AnalyticsActionLabelToggled, toggle);
        }

        /// <summary>
        /// Fills the general details template, appending other after a comma only when it has text.
        /// For example, idLabel Asset, id 5, title Knee and other Page 2 give Asset_Id:[5],
        /// Title:[Knee] ,Page 2. With other null or empty, the result ends in a single trailing
        /// space.
        /// </summary>
        public static string DetailLabelForActionIdTitleOther(string idLabel, string id, string title, string other)
        {
            return String.Format(AnalyticsLabelGeneralDetails, idLabel, id, title, string.IsNullOrEmpty(other) ? "" : String.Format(",{0}", other));
        }
        
        public static string LabelFor(string menu)
        {
            return String.Format(AnalyticsLabelMenu, menu, menu);
        }

        /// <summary>
        /// Uses the four-field template when description has text and the three-field one
        /// otherwise, treating an empty description like null. asset must not be null, because its
        /// Id, DisplayTitle and AssetTypes are read in either branch; AssetTypes is written in its
        /// default text form.
        /// </summary>
        public static string LabelForAssetDetails(IAnalyticsResourceAsset asset, string description = null)
        {
            if (!string.IsNullOrEmpty(description))
                return String.Format(AnalyticsLabelAssetDetailsWithDescription, asset.Id, asset.DisplayTitle, asset.AssetTypes, description);

            return String.Format(AnalyticsLabelAssetDetails, asset.Id, asset.DisplayTitle, asset.AssetTypes);
        }

        /// <summary>
        /// Produces exactly the same text as LabelForAssetDetails for the same arguments, with the
        /// same null rule for asset.
        /// </summary>
        public static string LabelForDelete(IAnalyticsResourceAsset asset, string description = null)
        {
            if (!string.IsNullOrEmpty(description))
                return String.Format(AnalyticsLabelAssetDetailsWithDescription, asset.Id, asset.DisplayTitle, asset.AssetTypes, description);

            return String.Format(AnalyticsLabelAssetDetails, asset.Id, asset.DisplayTitle, asset.AssetTypes);
        }
        
        public static string LabelForCollectionDetailsWithSearchDetails(IAnalyticsResource collection, string term, int page)
        {
            return String.Format(AnalyticsLabelCollectionWithDescription, collection.Id, collection.DisplayTitle, "", term, page);
        }

        /// <summary>
        /// Example: an asset with id 12 titled Knee, term knee and page 2 gives Asset_Id:12,
        /// Title:Knee, Type: followed by the asset types, then Search_Term:knee, Page:2.
        /// </summary>
        public static string LabelForAssetDetailsWithSearchDetails(IAnalyticsResourceAsset asset, string term, int page)
        {
            return String.Format(AnalyticsLabelAssetDetailsWithSearchDetails, asset.Id, asset.DisplayTitle, asset.AssetTypes, term, page);
        }

        /// <summary>
        /// Same template as the overload above, for callers that hold the asset's id, title and
        /// type as strings instead of an asset object; here a null argument just prints as empty
        /// text.
        /// </summary>
        public static string LabelForAssetDetailsWithSearchDetails(string assetId, string assetTitle, string assetType, string term, int page)
        {
            return String.Format(AnalyticsLabelAssetDetailsWithSearchDetails, assetId, assetTitle, assetType, term, page);
        }
        
        /// <summary>
        /// A count of 3 gives History_Count:3.
        /// </summary>
        public static string LabelForClearHistory(int count)
        {
            return String.Format(AnalyticsLabelClearHistory, count);
        }

        /// <summary>
        /// Makes the same choice as LabelForAssetDetails: a description with text selects the
        /// three-field collection template, otherwise only Collection_Id and Title are written.
        /// collection must not be null.
        /// </summary>
        public static string LabelForCollection(IAnalyticsResource collection, string description = null)
        {
            if (!string.IsNullOrEmpty(description))
                return String.Format(AnalyticsLabelCollectionWithDescription, collection.Id, collection.DisplayTitle, description);

            return String.Format(AnalyticsLabelCollection, collection.Id, collection.DisplayTitle);
        }

        /// <summary>
        /// Puts the message in brackets after the action: Login with Timeout gives
        /// Login_Failure:[Timeout].
        /// </summary>
        public static string LabelForFailureMessage(string action, string message)
        {
            return String.Format(AnalyticsLabelFailure, action, message);
        }

        /// <summary>
        /// Formats exactly like LabelForFailureMessage, with the same argument order.
        /// </summary>
        public static string LabelForFailureWithMessage(string action, string message)
        {
            return String.Format(AnalyticsLabelFailure, action, message);
        }

        /// <summary>
        /// Like LabelForCollection, but a feature's id is reported under the Asset_Id key, the same
        /// field assets use.
        /// </summary>
        public static string LabelForFeature(IAnalyticsResource feature, string description = null)
        {
            if (!string.IsNullOrEmpty(description))
                return String.Format(AnalyticsLabelFeatureDetailsWithDescription, feature.Id, feature.DisplayTitle, description);

            return String.Format(AnalyticsLabelFeatureDetails, feature.Id, feature.DisplayTitle);
        }
        
        /// <summary>
        /// id defaults to null, which String.Format writes as empty text, so title Settings alone
        /// gives Title:Settings, Id: with nothing after the last colon.
        /// </summary>
        public static string LabelForMenuAction(string title, string id = null)
        {
            return String.Format(AnalyticsLabelMenu, title, id);
        }

        /// <summary>
        /// Records the raw typed text under Input. LabelForSearchTerm uses Search_Term instead, and
        /// LabelForSearchTermWithInput puts both in one label.
        /// </summary>
        public static string LabelForSearchInput(string input)
        {
            return String.Format(AnalyticsLabelSearchInput, input);
        }

        public static string LabelForSearchTerm(string term)
        {
            return String.Format(AnalyticsLabelSearchTerm, term);
        }

        /// <summary>
        /// First builds the filter part as Types:... and Locales:... from the filter's asset type
        /// and locale filters, then places it after the term, giving Search_Term:knee, Types:...,
        /// Locales:... The lists appear in whatever text form those two filter methods return.
        /// </summary>
        public static string LabelForSearchTermWithFilter(string term, AssetListFilters filter)
        {
            string analyticsFilterList = string.Format("Types:{0}, Locales:{1}",filter.OnAssetTypeFiltersWithoutFilterOrder(), filter.OnLocaleFilters());
            return String.Format(AnalyticsLabelSearchTermWithFilter, term, analyticsFilterList);
        }

        public static string LabelForSearchTermWithInput(string term, string input)
        {
            return String.Format(AnalyticsLabelSearchTermWithInput, term, input);
        }

        /// <summary>
        /// Term knee with page 3 gives Search_Term:knee, Page:3.
        /// </summary>
        public static string LabelForSearchTermWithPageNumber(string term, int page)
        {
            return String.Format(AnalyticsLabelSearchTermWithPageNumber, term, page);
        }
        
        /// <summary>
        /// Argument order follows the template: team title and id first, then group title and id.
        /// </summary>
        public static string LabelForTaxaGroupSelected(string teamTitle, string teamId, string groupTitle, string groupId)
        {
            return String.Format(AnalyticsLabelTaxaGroup, teamTitle, teamId, groupTitle, groupId);
        }

        /// <summary>
        /// Title comes before id in the output, so Hip with 4 gives Title:Hip, Id:4.
        /// </summary>
        public static string LabelForTaxaSelected(string title, string id)
        {
            return String.Format(AnalyticsLabelTaxa, title, id);
        }

        /// <summary>
        /// Uses the specialty template, whose text matches AnalyticsLabelTaxa, so team and taxon
        /// selections produce labels of the same shape.
        /// </summary>
        public static string LabelForTaxaTeamSelected(string title, string id)
        {
            return String.Format(AnalyticsLabelSpecialtyDetails, title,id);
        }

        /// <summary>
        /// Writes YES or NO instead of True or False: Wifi with true gives Switch Toggled:Wifi,
        /// Value:YES.
        /// </summary>
        public static string LabelForToggleValue(string buttonName, bool boolValue)
        {
            return String.Format(AnalyticsLabelToggle, buttonName, boolValue ? "YES" : "NO");
        }

        /// <summary>
        /// Nests the full asset label after the switch state, for example Switch-Download:NO,
        /// Asset_Id:12, Title:Knee, Type: followed by the asset types. Passing null as the
        /// description always selects the three-field asset label, and asset must not be null.
        /// </summary>
        public static string LabelForToggleValueAsset(string buttonName, bool boolValue, IAnalyticsResourceAsset asset)
        {
            return String.Format(AnalyticsLabelToggleSwitchWithAsset, buttonName, boolValue ? "YES":"NO", LabelForAssetDetails(asset, null)); 
        }

        /// <summary>
        /// Takes the button first but writes the category first: Share in Favorites gives
        /// Favorites: Button Touched: Share.
        /// </summary>
        public static string LabelForTouchCategory(string buttonName, string category)
        {
            return String.Format(AnalyticsLabelTouchedForCategory, category, buttonName);
        }

        /// <summary>
        /// Id 2 with title High gives Video_Quality_Id:2, Title:High.
        /// </summary>
        public static string LabelForVideoQuality(string id, string title)
        {
            return String.Format(AnalyticsLabelVideoQuality, id, title);
        }

        /// <summary>
        /// listId is optional and prints as empty text when null, so the result then ends in
        /// List_Id: with nothing after the last colon. asset must not be null.
        /// </summary>
        public static string LabelForViewAsset(IAnalyticsResourceAsset asset, string listId = null)
        {
            return String.Format(AnalyticsLabelViewAsset, asset.Id, asset.DisplayTitle, listId);
        }
        
        /// <summary>
        /// Arguments map in order to Group_Title, Group_Id and List_Id.
        /// </summary>
        public static string LabelForViewAll(string title, string id, string listId)
        {
            return String.Format(AnalyticsLabelViewAll, title, id, listId);
        }

        #endregion
    }
}
