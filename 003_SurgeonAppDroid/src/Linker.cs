/*
 * References the SQLite blob cache type from a static constructor that throws when the class is
 * first used.
 */
using System;
using Akavache;
using Akavache.Sqlite3;
using Android.Webkit;
using CommonServiceLocator;

namespace SurgeonApp.Droid
{
	[Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }

	public class PreserveAttribute : Attribute
	{ }
}
