/*
 * Database file names used by the app; each backup name is its working name with a backup_ prefix.
 * The fields are public, writable static strings.
 */
namespace Lorlatro.Common.Helpers
{
	public static class DatabaseNames
	{	
		public static string DATABASE_NAME = "LorlatroApp.db";
		public static string TEMP_DATABASE_NAME = "backup_LorlatroApp.db";
		public static string TEMP_DOWNLOADS_DATABASE_NAME = "backup_AKDownloadedAssets.db";
		public static string DOWNLOADS_DATABASE_NAME = "AKDownloadedAssets.db";
        public static string SUPPORT_DATABASE_NAME = "Support.db";
        public static string TEMP_SUPPORT_DATABASE_NAME = "backup_Support.db";
	}
}
