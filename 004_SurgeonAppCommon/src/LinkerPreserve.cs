using System;

namespace SurgeonApp.Common {
    /// <summary>
    /// A set of methods that force the linker preserve certain code when doing full-linking.  
    /// </summary>
    [Preserve]  // Preserve flag in global scope will embed all the classes and members
    public static class LinkerPreserve {
		/// <summary>
		/// The static constructor names the SQLite blob cache type so a full linker keeps it; the
		/// constructor throws if it ever runs, so nothing should touch this class at runtime.
		/// </summary>
		static LinkerPreserve ()
		{
			#pragma warning disable 0219
			throw new Exception (typeof (Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
			#pragma warning restore 0219
		}
    }
	/// <summary>
	/// Marker attribute that the linker looks for by name; it carries no members.
	/// </summary>
	public class PreserveAttribute : System.Attribute { }
}
