-- Schema of the favorites collections database (LorlatroAppCollections.db, built as
-- backup_LorlatroAppCollections.db). Run once on an empty file by
-- FavoritesRepository.CreateDatabaseAsync through ISQLite.ExecuteNonQuery. The tables have the
-- columns of the DTOs FavoritesRepository inserts (Dtos/CollectionDto.cs, Dtos/CollectionAsset.cs)
-- and that Sql.Collections() (SELECT * FROM collections) reads into 001 Models/Collection.cs.
CREATE TABLE IF NOT EXISTS collections (
    id TEXT PRIMARY KEY NOT NULL,
    title TEXT,
    creationdate DATETIME,
    editdate DATETIME,
    url TEXT,
    thumbnail TEXT,
    image TEXT,
    content TEXT,
    weight REAL,
    shared INTEGER DEFAULT 0,
    curated INTEGER DEFAULT 0
);

-- Dirty marks a row changed on the device and not yet sent anywhere.
CREATE TABLE IF NOT EXISTS collectionassets (
    collectionid TEXT,
    assetid TEXT,
    Dirty INTEGER DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IX_collectionassets_collectionid ON collectionassets (collectionid, assetid);

CREATE TABLE IF NOT EXISTS collectiontaxa (
    collectionid TEXT,
    taxaid TEXT
);
CREATE INDEX IF NOT EXISTS IX_collectiontaxa_collectionid ON collectiontaxa (collectionid);
