namespace Lorlatro.Common.Helpers
{
	public enum ViewType
	{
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
        /// Explicit values. Members above run 0 to 15, so Search at 16 does not collide, and 17 is
        /// unused.
        /// </summary>
        Detail = 18, //18

        Collection = 19, //19

        CollectionList = 20, // 20

        Discover = 21, //21

        DataSync = 30, //30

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

        SearchResults = 43,

        SurgeonApp = 44,

        ViewAllAssetsByAssetType = 45,

        ViewAllAssetsByFileType = 46,

        ViewAllLatest = 47,

        ViewAllWhatsNew = 48,

        WhatsNewList = 49,
	}
}
