-- Schema of the content database (LorlatroApp.db, built as backup_LorlatroApp.db and promoted).
-- Run once on an empty file by SyncRepository.CreateDatabaseAsync through ISQLite.ExecuteNonQuery,
-- which runs every statement of the text. Table and column names follow the [Table]/[Column]
-- names of the DTOs that SyncRepository inserts with sqlite-net (names are case-insensitive).
-- sqlite-net writes DateTime values as ticks (integer) and bool values as 0/1.

-- Dtos/Asset.cs
CREATE TABLE IF NOT EXISTS Assets (
    Id TEXT PRIMARY KEY NOT NULL,
    RenditionId TEXT,
    FileSize REAL,
    Duration INTEGER,
    LiteratureNumber TEXT,
    BaseSixtyFourId TEXT,
    Hash TEXT,
    assetfiletypeid TEXT,
    Title TEXT,
    fixedtitle TEXT,
    LocaleId TEXT,
    RevisionDate DATETIME,
    ThumbnailJPG TEXT,
    ThumbnailLargeJPG TEXT,
    thumbnailPNG TEXT,
    downloadUrl TEXT,
    streamUrl TEXT,
    url TEXT,
    Content TEXT,
    Weight REAL,
    actualsizescale REAL DEFAULT 0.2
);
CREATE INDEX IF NOT EXISTS IX_Assets_BaseSixtyFourId ON Assets (BaseSixtyFourId);
CREATE INDEX IF NOT EXISTS IX_Assets_assetfiletypeid ON Assets (assetfiletypeid);
CREATE INDEX IF NOT EXISTS IX_Assets_LocaleId ON Assets (LocaleId);

-- Dtos/AssetType.cs, plus the filter order set from the settings plist (sa_setAssetTypeFilterOrder)
CREATE TABLE IF NOT EXISTS AssetTypes (
    Id TEXT PRIMARY KEY NOT NULL,
    parent TEXT,
    Title TEXT,
    SortOrder INTEGER,
    filterorder INTEGER
);

-- Dtos/Presenter.cs
CREATE TABLE IF NOT EXISTS Presenters (
    Id INTEGER PRIMARY KEY NOT NULL,
    FirstName TEXT,
    LastName TEXT,
    Suffix TEXT,
    Prefix TEXT
);

-- Dtos/AssetPresenter.cs (one presenter per asset)
CREATE TABLE IF NOT EXISTS AssetPresenters (
    AssetId TEXT,
    PresenterId INTEGER
);
CREATE INDEX IF NOT EXISTS IX_AssetPresenters_AssetId ON AssetPresenters (AssetId);

-- Dtos/AssetClassification.cs
CREATE TABLE IF NOT EXISTS AssetClassifications (
    TaxonId TEXT,
    AssetId TEXT
);
CREATE INDEX IF NOT EXISTS IX_AssetClassifications_TaxonId ON AssetClassifications (TaxonId, AssetId);
CREATE INDEX IF NOT EXISTS IX_AssetClassifications_AssetId ON AssetClassifications (AssetId);

-- Dtos/AssetTypeAsset.cs
CREATE TABLE IF NOT EXISTS AssetTypeAssets (
    AssetId TEXT,
    AssetTypeId TEXT
);
CREATE INDEX IF NOT EXISTS IX_AssetTypeAssets_AssetId ON AssetTypeAssets (AssetId);
CREATE INDEX IF NOT EXISTS IX_AssetTypeAssets_AssetTypeId ON AssetTypeAssets (AssetTypeId, AssetId);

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

-- Dtos/Closure.cs (taxonomy ancestry: one row per ancestor/descendant pair)
CREATE TABLE IF NOT EXISTS Closures (
    Ancestor TEXT,
    Descendant TEXT,
    Distance INTEGER
);
CREATE INDEX IF NOT EXISTS IX_Closures_Ancestor ON Closures (Ancestor, Descendant);
CREATE INDEX IF NOT EXISTS IX_Closures_Descendant ON Closures (Descendant);

-- 001 Models/Taxa.cs (id "lorlatro" is the "All" specialty)
CREATE TABLE IF NOT EXISTS Taxa (
    id TEXT PRIMARY KEY NOT NULL,
    taxongroupid TEXT,
    title TEXT,
    sortorder INTEGER
);
CREATE INDEX IF NOT EXISTS IX_Taxa_taxongroupid ON Taxa (taxongroupid);

-- 001 Models/TaxonGroup.cs
CREATE TABLE IF NOT EXISTS TaxonGroups (
    id TEXT PRIMARY KEY NOT NULL,
    label TEXT
);

-- Dtos/Locale.cs
CREATE TABLE IF NOT EXISTS Locales (
    Id TEXT PRIMARY KEY NOT NULL,
    Label TEXT,
    CountryId TEXT
);

-- Dtos/Country.cs
CREATE TABLE IF NOT EXISTS Countries (
    Id TEXT PRIMARY KEY NOT NULL,
    Name TEXT
);

-- Dtos/WhatsNew.cs (class Feature): the features of every feature type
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

-- Dtos/WhatsNewTaxa.cs (declared, not filled by the content build)
CREATE TABLE IF NOT EXISTS WhatsNewTaxa (
    WhatsNewId INTEGER,
    TaxonId TEXT
);
CREATE INDEX IF NOT EXISTS IX_WhatsNewTaxa_WhatsNewId ON WhatsNewTaxa (WhatsNewId);

-- Dtos/CollectionDto.cs (curated collections; curated is always 1)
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

-- Dtos/CollectionAsset.cs
CREATE TABLE IF NOT EXISTS collectionassets (
    collectionid TEXT,
    assetid TEXT,
    Dirty INTEGER DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IX_collectionassets_collectionid ON collectionassets (collectionid, assetid);
CREATE INDEX IF NOT EXISTS IX_collectionassets_assetid ON collectionassets (assetid);

-- Dtos/CollectionTaxa.cs
CREATE TABLE IF NOT EXISTS collectiontaxa (
    collectionid TEXT,
    taxaid TEXT
);
CREATE INDEX IF NOT EXISTS IX_collectiontaxa_collectionid ON collectiontaxa (collectionid);
CREATE INDEX IF NOT EXISTS IX_collectiontaxa_taxaid ON collectiontaxa (taxaid);

-- Filters. A row means "this filter is checked for this view type" (ViewType enum value).
-- No rows of a kind for a view type means that kind does not filter. A repeated row is ignored.
-- Dtos/LocaleFilterDto.cs; seeded by SyncRepository.InsertDefaultLocaleFiltersAsync ("en" and
-- the device locale for every view type) or copied from the previous database (sa_copyFilters).
CREATE TABLE IF NOT EXISTS localefilters (
    localeid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (localeid, viewtype) ON CONFLICT IGNORE
);

-- Checked asset types (AssetTypes.Id) per view type.
CREATE TABLE IF NOT EXISTS AssetTypeFilters (
    assettypeid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (assettypeid, viewtype) ON CONFLICT IGNORE
);

-- Dtos/TaxaFilter.cs: checked taxa (Taxa.id) per view type.
CREATE TABLE IF NOT EXISTS TaxaFilters (
    taxaid TEXT NOT NULL,
    viewtype INTEGER NOT NULL,
    UNIQUE (taxaid, viewtype) ON CONFLICT IGNORE
);
