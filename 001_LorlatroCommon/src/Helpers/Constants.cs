/*
 * Shared constants: orientation codes, request codes for screen results, short file-type codes,
 * feature type names and section keys. Feature switches on the feature type names here, but its
 * audio, document and video checks repeat the file-type codes as literals.
 */
namespace Lorlatro.Common.Helpers
{
    public static class Constants
    {
		/// <summary>
		/// Orientation codes start at 1, so an unset int (0) matches neither.
		/// </summary>
		public const int HORIZONTAL = 1;

		public const int VERTICAL = 2;

		/// <summary>
		/// Request codes of the screens the main screen starts for a result; each is distinct.
		/// </summary>
		public const int REQUESTCODE_LOG_OUT = 1;

		public const int REQUESTCODE_UNAUTHORIZED = 2;

		public const int REQUESTCODE_CONSENT_FORM = 3;

		public const int REQUESTCODE_UPDATE_CONTENT = 4;

        public const string UNICODE_NOT_SUPPORTED_BY_FONT = @"\\+u008d|\\+u0090|\\+u0081";

        /// <summary>
        /// Three-letter codes compared as exact, case-sensitive strings; editing a value here does
        /// not change Feature.IsAudio, IsDocument or IsVideo, which hold their own copies.
        /// </summary>
        public const string AssetFileType_Audio = "aud";

		public const string AssetFileType_Document = "doc";

		public const string AssetFileType_Pdf = "pdf";

		public const string AssetFileType_Powerpoint = "ppt";

        public const string AssetFileType_Video = "vid";

        public const string AssetFileType_Exel = "xls";

		/// <summary>
		/// Feature.FeatureItemType matches these exact values; any other Type string, including
		/// other casing, gives FeatureItemType.None.
		/// </summary>
		public const string FeatureType_Asset = "asset";

		public const string FeatureType_Collection = "collection";

		public const string FeatureType_Taxonomy = "taxonomy";

        public const string SA_DISCOVER_SECTION_WHATS_NEW = "SADiscoverSectionWhatsNew";

        public const string SA_DISCOVER_SECTION_VIDEO = "SADiscoverSectionVideo";

        public const string SA_DISCOVER_SECTION_TECHNIQUE_GUIDES = "SADiscoverSectionTechniqueGuides";

        public const string SA_DISCOVER_SECTION_PATIENT_ED_ANIMATIONS = "SADiscoverSectionPatientEdAnimations";

        public const string SA_DISCOVER_SECTION_PROCEDURES = "SADiscoverSectionProcedures";

        public const string SA_DISCOVER_SECTION_SOS = "SADiscoverSectionSOS";

        public const string SA_DISCOVER_SECTION_FEATURED_ITEM = "SADiscoverSectionFeaturedItem";
    }
}
