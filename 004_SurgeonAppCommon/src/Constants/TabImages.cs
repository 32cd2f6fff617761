/*
 * Gives each tab action an inactive and an active image name; each pair names the same file, so
 * both states show the same image.
 */
namespace SurgeonApp.Common.Constants
{
	public static class TabImages
	{
		public static readonly string ShareInactiveImage = "ic_share_white.png";
		public static readonly string ShareImage = "ic_share_white.png";

		public static readonly string DownloadInactiveImage = "ic_file_download_white.png";
        public static readonly string DownloadImage = "ic_file_download_white.png";

		public static readonly string FavoriteInactiveImage = "ic_favorite_border_white.png";
        public static readonly string FavoriteImage = "ic_favorite_border_white.png";

        public static readonly string RemoveInactiveImage = "ic_delete_white.png";
        public static readonly string RemoveImage = "ic_delete_white.png";
	}
}
