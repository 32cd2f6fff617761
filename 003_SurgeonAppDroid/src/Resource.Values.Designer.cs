#pragma warning disable 1591

namespace SurgeonApp.Droid {
	
	
	public partial class Resource {

		public partial class Color {

			// aapt resource value: 0x7f0b0000
			public const int color_line_error = 2131427328;

			// aapt resource value: 0x7f0b0001
			public const int color_text_secondary = 2131427329;

			// aapt resource value: 0x7f0b0002
			public const int download_availible = 2131427330;

			// aapt resource value: 0x7f0b0003
			public const int downloadStatusComplete = 2131427331;

			// aapt resource value: 0x7f0b0004
			public const int downloadStatusFailed = 2131427332;

			// aapt resource value: 0x7f0b0005
			public const int downloadStatusUpdate = 2131427333;

			// aapt resource value: 0x7f0b0006
			public const int line_default = 2131427334;

			// aapt resource value: 0x7f0b0007
			public const int line_focused = 2131427335;

			// aapt resource value: 0x7f0b0008
			public const int textAccessSave = 2131427336;

			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}

		public partial class Drawable {

			// aapt resource value: 0x7f020000
			public const int abc_list_divider_material = 2130837504;

			// aapt resource value: 0x7f020001
			public const int AMBoard = 2130837505;

			// aapt resource value: 0x7f020002
			public const int assetDefaultAudio = 2130837506;

			// aapt resource value: 0x7f020003
			public const int assetDefaultCollection = 2130837507;

			// aapt resource value: 0x7f020004
			public const int assetDefaultPdf = 2130837508;

			// aapt resource value: 0x7f020005
			public const int assetDefaultVideo = 2130837509;

			// aapt resource value: 0x7f020006
			public const int audio_placeholder = 2130837510;

			// aapt resource value: 0x7f020007
			public const int btn_star_off = 2130837511;

			// aapt resource value: 0x7f020008
			public const int btn_star_red = 2130837512;

			// aapt resource value: 0x7f020009
			public const int collection512 = 2130837513;

			// aapt resource value: 0x7f02000a
			public const int default_file256 = 2130837514;

			// aapt resource value: 0x7f02000b
			public const int document256 = 2130837515;

			// aapt resource value: 0x7f02000c
			public const int frame_border = 2130837516;

			// aapt resource value: 0x7f02000d
			public const int fullscrePlayerEnterFullScreen = 2130837517;

			// aapt resource value: 0x7f02000e
			public const int ic_notification = 2130837518;

			// aapt resource value: 0x7f02000f
			public const int image256 = 2130837519;

			// aapt resource value: 0x7f020010
			public const int OpenButton = 2130837520;

			// aapt resource value: 0x7f020011
			public const int PlayButton = 2130837521;

			// aapt resource value: 0x7f020012
			public const int presentation256 = 2130837522;

			// aapt resource value: 0x7f020013
			public const int sheets256 = 2130837523;

			// aapt resource value: 0x7f020014
			public const int video256 = 2130837524;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Style {

			// aapt resource value: 0x7f0e0000
			public const int SplashTheme = 2131623936;

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

		public partial class Transition {

			// aapt resource value: 0x7f060000
			public const int Explode = 2131099648;

			static Transition()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Transition()
			{
			}
		}

		public partial class Xml {

			// aapt resource value: 0x7f070000
			public const int app_tracker = 2131165184;

			// aapt resource value: 0x7f070001
			public const int file_paths = 2131165185;

			// aapt resource value: 0x7f070002
			public const int searchable = 2131165186;

			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
