/*
 * Holds short type codes for assets and files as static strings: three uppercase asset type ids
 * and one lowercase video file id.
 */
namespace SurgeonApp.Common.Constants
{
    public class SAFileType
    {
        public static readonly string None = "";
        public static readonly string SurgicalTechniqueGuideAssetTypeId = "SUT";
        public static readonly string ImplantAssetTypeId = "IMP";
        public static readonly string PatientEducationAnimationAssetTypeId = "PEA";
        public static readonly string VideoFileTypeId = "vid";
    }
}
