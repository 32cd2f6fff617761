/*
 * Holds the SQL text for the local SQLite asset catalog. Create builds each table if it is missing
 * and then empties it, so every run leaves the schema in place with no rows. The Insert*Named
 * strings use :name placeholders, which the caller binds by parameter name before running each
 * statement to fill the tables.
 */
namespace SurgeonApp.Common.Data.Scripts.Assets
{
	public static class Sql
	{
		/// <summary>
		/// Runs as a single script. The assetclassifications, assetpresenters, assettypeassets and
		/// closures tables use composite primary keys, so each pair can appear only once. Closures
		/// holds one row per ancestor/descendant pair with a distance.
		/// </summary>
		public static string Create
		{
			get
			{
				return 
@"CREATE TABLE IF NOT EXISTS assetclassifications (assetid TEXT NOT NULL, taxonid TEXT NOT NULL, PRIMARY KEY (assetid, taxonid));

DELETE FROM assetclassifications;

pragma foreign_keys=ON;

CREATE TABLE IF NOT EXISTS assetpresenters (assetid TEXT NOT NULL, presenterid INT NOT NULL, PRIMARY KEY (assetid, presenterid));

DELETE FROM assetpresenters;

CREATE TABLE IF NOT EXISTS assets (id TEXT PRIMARY KEY NOT NULL,
    version TEXT,
    renditionid TEXT,
    filesize REAL,
    duration INT,
    literaturenumber TEXT,
    basesixtyfourid TEXT,
    hash TEXT,
    metadatahash TEXT,
    assetfiletypeid TEXT,
    title TEXT,
    localeid TEXT,
    revisiondate TEXT,
    thumbnailJPG TEXT,
    thumbnailPNG TEXT,
    sortdate TEXT,
    url TEXT,
    actualsizescale REAL);

DELETE FROM assets;

CREATE TABLE IF NOT EXISTS assettypeassets (assetid TEXT NOT NULL, assettypeid TEXT NOT NULL, PRIMARY KEY (assetid, assettypeid));

DELETE FROM assettypeassets;

CREATE TABLE IF NOT EXISTS assettypes (id TEXT PRIMARY KEY NOT NULL, parent TEXT, description TEXT, title TEXT, sortorder INT);

DELETE FROM assettypes;

CREATE TABLE IF NOT EXISTS closures (ancestor TEXT NOT NULL, descendant TEXT NOT NULL, distance INT, PRIMARY KEY (ancestor, descendant));

DELETE FROM closures;

CREATE TABLE IF NOT EXISTS countries (id TEXT PRIMARY KEY NOT NULL, name TEXT);

DELETE FROM countries;

CREATE TABLE IF NOT EXISTS locales (id TEXT PRIMARY KEY NOT NULL, label TEXT, countryid TEXT);

DELETE FROM locales;

CREATE TABLE IF NOT EXISTS presenters (id INT PRIMARY KEY NOT NULL, firstname TEXT, lastname TEXT, suffix TEXT, prefix TEXT);

DELETE FROM presenters;

CREATE TABLE IF NOT EXISTS taxa (id TEXT PRIMARY KEY NOT NULL, taxongroupid TEXT, title TEXT, sortorder INT);

DELETE FROM taxa;

CREATE TABLE IF NOT EXISTS taxongroups (id TEXT PRIMARY KEY NOT NULL, label TEXT);

DELETE FROM taxongroups;
";
			}
		}

		public static string InsertAssetClassificationsNamed
		{
			get
			{
				// OR REPLACE makes a repeated (assetid, taxonid) pair overwrite the existing row
				// instead of failing on the composite key.
				return "INSERT OR REPLACE INTO assetclassifications (assetid,taxonid) VALUES (:assetid,:taxonid)";
			}
		}

		public static string InsertAssetPresentersNamed
		{
			get
			{
				// This is a plain INSERT, so a second row with the same (assetid, presenterid)
				// raises a constraint error.
				return "INSERT INTO assetpresenters (assetid,presenterid) VALUES (:assetid,:presenterid)";
			}
		}

		public static string InsertAssetsNamed
		{
			get
			{
				// The column order differs from the CREATE statement, with url before sortdate.
				// Values are bound by :name, so binding does not depend on that order.
				return "INSERT INTO assets (id,\n    version,\n    renditionid,\n    filesize,\n    duration,\n    literaturenumber,\n    basesixtyfourid,\n    hash,\n    metadatahash,\n    assetfiletypeid,\n    title,\n    localeid,\n    revisiondate,\n    thumbnailJPG,\n    thumbnailPNG,\n    url,\n    sortdate,\n    actualsizescale)\nVALUES (:id,\n    :version,\n    :renditionid,\n    :filesize,\n    :duration,\n    :literaturenumber,\n    :basesixtyfourid,\n    :hash,\n    :metadatahash,\n    :assetfiletypeid,\n    :title,\n    :localeid,\n    :revisiondate,\n    :thumbnailJPG,\n    :thumbnailPNG,\n    :url,\n    :sortdate,\n    :actualsizescale)";
			}
		}

		public static string InsertAssetTypeAssetsNamed
		{
			get
			{
				return "INSERT INTO assettypeassets (assetid,assettypeid) VALUES (:assetid,:assettypeid)";
			}
		}
		public static string InsertAssetTypesNamed
		{
			get
			{
				// Here sortorder comes before title, unlike the table definition. Named parameters
				// keep the binding correct.
				return "INSERT INTO assettypes (id,parent,description,sortorder,title) VALUES (:id,:parent,:description,:sortorder,:title)";
			}
		}
		public static string InsertClosuresNamed
		{
			get
			{
				// Each row is one ancestor/descendant pair. A duplicate pair fails on the primary
				// key.
				return "INSERT INTO closures (ancestor,descendant,distance) VALUES (:ancestor,:descendant,:distance)";
			}
		}
		public static string InsertCountriesNamed
		{
			get
			{
				return "INSERT INTO countries (id,name) VALUES (:id,:name)";
			}
		}

		public static string InsertStatesNamed
		{
			get
			{
				return "INSERT INTO states (id,label,countryid) VALUES (:id,:label,:countryid)";
			}
		}
		
		public static string InsertLocalesNamed
		{
			get
			{
				return "INSERT INTO locales (id,label,countryid) VALUES (:id,:label,:countryid)";
			}
		}

		public static string InsertPresentersNamed
		{
			get
			{
				// Prefix and suffix are listed in the reverse of their table order, which is
				// harmless with named binding.
				return "INSERT INTO presenters (id,firstname,lastname,prefix,suffix) VALUES (:id,:firstname,:lastname,:prefix,:suffix)";
			}
		}

		public static string InsertTaxaNamed
		{
			get
			{
				return "INSERT INTO taxa (id,taxongroupid,title,sortorder) VALUES (:id,:taxongroupid,:title,:sortorder)";
			}
		}

		public static string InsertTaxonGroupsNamed
		{
			get
			{
				return "INSERT INTO taxongroups (id,label) VALUES (:id,:label)";
			}
		}

		public static string InsertUserGroupsNamed
		{
			get
			{
				return "InsertUserGroupsNamed";	
			}
		}
	}

	public class Queries
	{
	}
}
