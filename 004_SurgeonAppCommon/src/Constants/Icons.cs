/*
 * Maps each toolbar and action icon to the image asset file name that the views load.
 */
namespace SurgeonApp.Common.Constants
{
	public static class Icons
	{
		public static readonly string BrowseIcon = "ic_folder_open_white.png";
		public static readonly string DiscoverIcon = "ic_explore_white.png";
		public static readonly string DownloadIcon = "ic_file_download_white.png";
		public static readonly string FavoritesIcon = "ic_favorite_border_white.png";
		public static readonly string SearchIcon = "ic_search_white.png";
		public static readonly string SettingsIcon = "ic_settings_white.png";
	    public static readonly string ArrowNextIcon = "ic_chevron_right_white.png";
	    public static readonly string MoreActions_Horiz = "ic_more_horiz_white.png";
	    public static readonly string MoreActions_Vertical = "ic_more_vert_white.png";
        /// <summary>
        /// favorite and Download name the same files as FavoritesIcon and DownloadIcon but are
        /// separate fields, so renaming an asset means updating both fields of the pair.
        /// </summary>
        public static readonly string favorite = "ic_favorite_border_white.png";
        public static readonly string Download = "ic_file_download_white.png";
        public static readonly string Delete = "ic_delete_white.png";
	}
}
