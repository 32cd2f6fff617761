/*
 * Three-letter file type codes compared with Asset.FileType. In Asset, the audio code keeps an
 * asset's own rendition in its built URLs. The fields are static but not readonly.
 */
namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	public static class AssetTypeEnum
	{
		public static string AKAssetFileTypePDF = "pdf";
		public static string AKAssetFileTypeVideo = "vid";
		public static string AKAssetFileTypeAudio = "aud";
		public static string AKAssetFileTypeDocument = "doc";
		public static string AKAssetFileTypeSpreadSheet = "xls";
		public static string AKAssetFileTypePowerPoint = "ppt";
		public static string AKAssetFileTypeZip = "zip";
		public static string AKAssetFileTypeiBook = "ebk";
		public static string AKAssetFileTypeImplant = "imp";
	}
}
