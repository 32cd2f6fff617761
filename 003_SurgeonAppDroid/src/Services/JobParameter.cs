/*
 * Carries a job's create-database flag and packs it into a Bundle under a single extras key.
 * Default returns an instance with the flag off.
 */
using Android.OS;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Services
{
	public class JobParameter 
	{
		public bool CreateDatabase { get; set; }

		public Bundle GetBundle()
		{
			var bundle = new Bundle();
			bundle.PutBoolean("com.Lorlatro.SurgeonApp.EXTRA_CREATE_DATABASE", CreateDatabase);
			return bundle;
		}

		public static JobParameter Default()
        {
			return new JobParameter
			{
				CreateDatabase = false
			};
        }
	}
}
