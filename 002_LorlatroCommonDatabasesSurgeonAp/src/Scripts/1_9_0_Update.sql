-- Update of a content database (LorlatroApp.db) made before version 1.9, run once after an app
-- upgrade when the device is offline (OnUpdatedBroadcastReceiver -> SyncRepository.RunUpdateScript,
-- ISQLite.ExecuteNonQuery) so that the 1.9 screens work on the old content until the next content
-- build replaces the whole database. It adds what the 1.9 queries read: curated collections,
-- features, the filter tables, the asset item view and the asset type filter order. It is safe to
-- run on a database that already has them: tables, indexes and the view are only created when
-- missing, and the one ALTER comes last, so when the column already exists its failure stops
-- nothing else.

CREATE TABLE IF NOT EXISTS WhatsNew (
    Id INTEGER PRIMARY KEY NOT NULL,
    Type TEXT,
    Date DATETIME,
    FeatureTypeId TEXT,
    Title TEXT,
    Assetid TEXT,
    CollectionId TEXT,
    AssetTypeId TEXT,
    Thumbnail TEXT,
    Image TEXT,
    SortOrder TEXT
);
CREATE INDEX IF NOT EXISTS IX_WhatsNew_FeatureTypeId ON WhatsNew (FeatureTypeId, Date);

CREATE TABLE IF NOT EXISTS WhatsNewTaxa (
    WhatsNewId INTEGER,
    TaxonId TEXT
);
CREATE INDEX IF NOT EXISTS IX_WhatsNewTaxa_WhatsNewId ON WhatsNewTaxa (WhatsNewId);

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
    curated INTEGER DEFAULT 1
);

CREATE TABLE IF NOT EXISTS collectionassets (
    collectionid TEXT,
    assetid TEXT,
    Dirty INTEGER DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IX_collectionassets_collectionid ON collectionassets (collectionid, assetid);
CREATE INDEX IF NOT EXISTS IX_collectionassets_assetid ON collectionassets (assetid);

CREATE TABLE IF NOT EXISTS collectiontaxa (
    collectionid TEXT,
    taxaid TEXT
);
CREATE INDEX IF NOT EXISTS IX_collectiontaxa_collectionid ON collectiontaxa (collectionid);
CREATE INDEX IF NOT EXISTS IX_collectiontaxa_taxaid ON collectiontaxa (taxaid);

-- Filters (a view type without rows of a kind is not filtered by that kind).
CREATE TABLE IF NOT EXISTS localefilters (
    localeid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (localeid, viewtype) ON CONFLICT IGNORE
);

CREATE TABLE IF NOT EXISTS AssetTypeFilters (
    assettypeid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (assettypeid, viewtype) ON CONFLICT IGNORE
);

CREATE TABLE IF NOT EXISTS TaxaFilters (
    taxaid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (taxaid, viewtype) ON CONFLICT IGNORE
);

-- The columns of 001 Models/AssetItem for each asset, with its presenter (the one kept per asset)
-- and the titles of its asset types: the asset queries select V.* from it, joined on V.id = A.Id.
CREATE VIEW IF NOT EXISTS AssetItemRows AS
SELECT A.Id AS id,
       A.Title AS title,
       A.fixedtitle AS fixedtitle,
       A.LiteratureNumber AS literaturenumber,
       A.Content AS content,
       A.assetfiletypeid AS assetfiletypeid,
       A.ThumbnailJPG AS thumbnailJPG,
       A.thumbnailPNG AS thumbnailPNG,
       A.downloadUrl AS downloadUrl,
       A.streamUrl AS streamUrl,
       A.url AS url,
       A.RevisionDate AS revisiondate,
       A.Duration AS duration,
       A.FileSize AS filesize,
       A.Hash AS hash,
       P.FirstName AS firstname,
       P.LastName AS lastname,
       P.Suffix AS suffix,
       P.Prefix AS prefix,
       (SELECT group_concat(T.Title, ', ') FROM AssetTypeAssets X JOIN AssetTypes T ON T.Id = X.AssetTypeId
        WHERE X.AssetId = A.Id) AS assettypes
FROM Assets A
LEFT JOIN Presenters P ON P.Id = (SELECT MIN(AP.PresenterId) FROM AssetPresenters AP WHERE AP.AssetId = A.Id);

ALTER TABLE AssetTypes ADD COLUMN filterorder INTEGER;
