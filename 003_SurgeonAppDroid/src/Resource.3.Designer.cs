#pragma warning disable 1591

namespace SurgeonApp.Droid {
	
	
	public partial class Resource {

		public partial class Style {

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

		public class Transition {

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

		public class Xml {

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
