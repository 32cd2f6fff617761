/*
 * Names the logo variants, the close-button image and the launch image files.
 */
namespace SurgeonApp.Common.Constants
{
	public static class Images
	{
		public static readonly string GrayLogo = "logo_grey.png";
		public static readonly string WhiteLogo = "logo_white.png";
		public static readonly string Logo = "logo.png";
        public static readonly string CancelButton = "ic_close_white.png";

        public static readonly string LaunchImage = "launch_image.png";
	}
}
