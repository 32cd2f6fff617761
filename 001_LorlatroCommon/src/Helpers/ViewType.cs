/*
 * Identifies screens and list modes by number, passed for example to IDevice.ShowPDF. Some names
 * are aliases sharing a value, so a switch can hold only one case per value and Enum.ToString may
 * print either name.
 */
namespace Lorlatro.Common.Helpers
{
	public enum ViewType
	{
		/// <summary>
		/// Members from here up to DiscoverAssetTypes take implicit values 0 through 15.
		/// </summary>
		Unknown,

		Browse,

		Favorite,

		FavoriteTitle,

		Implant360,

		LatestTechniqueGuides,

		LatestVideos,

        PatientEducation,

		SAViewTypeSearch,

		WhatsNew,

		Downloads,

		DownloadQueue,

        UpdatesAvailable,

        QuickLinks,

        DiscoverVideos,

        DiscoverAssetTypes,

        /// <summary>
        /// Explicit values start here; 17, 22 to 29, 35, 43 and 48 belong to no member.
        /// </summary>
        Detail = 18, //18

        Collection = 19, //19

        CollectionList = 20, // 20

        Discover = 21, //21

        DataSync = 30, //30

        /// <summary>
        /// Search takes 16, the slot right after DiscoverAssetTypes; SearchResults below shares the
        /// same value.
        /// </summary>
        Search = 16,

        AllLibrary = 31,

        MyResources = 32,

        AllAssets = 33,

        CollectionDetail = 34,

        Feature = 36,

        LatestList = 37,

        Library = 38,

        Mobile = 39,

        ObsoleteAssets = 40,

        ProcedureList = 41,

        ResourceDetail = 42,

        SearchResults = Search,

        SurgeonApp = 44,

        ViewAllAssetsByAssetType = 45,

        ViewAllAssetsByFileType = 46,

        ViewAllLatest = 47,

        // The What's New list that Discover's "view all" opens as Feature.
        ViewAllWhatsNew = Feature,

        WhatsNewList = 49,

        Activities = 50,

        AllCollections = 51,

        AssetGroupDetails = 52,

        AssetTypesList = 53,

        Assets = 54,

        Cart = 55,

        Case = 56,

        CaseSchedule = 57,

        CompanyInformation = 58,

        DashboardFeatured = 59,

        Default = 60,

        DownloadedCollection = 61,

        ESC = 62,

        FOLLOWING = 63,

        FeatureList = 64,

        FeaturedItem = 65,

        FeaturedLiveEvent = 66,

        Grid = 67,

        IndicationLibrary = 68,

        ListCollection = 69,

        ListOnly = 70,

        Presentation = 71,

        Procedure = 72,

        RecentSearchesList = 73,

        RecentsCategory = 74,

        Reference = 75,

        Related = 76,

        SalesTool = 77,

        ShortList = 78,

        Specialty = 79,

        SuggestionIndicator = 80,

        TaxaList = 81,

        TaxaSingleSelect = 82,

        TaxonGroup = 83,

        Videos = 84,

        VideosGroupDetails = 85,

        ViewFeature = 86,

        ViewNews = 87,

        Webinars = 88,
	}
}
