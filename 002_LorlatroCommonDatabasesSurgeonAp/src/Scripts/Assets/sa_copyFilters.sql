-- Run on the new content database (backup_LorlatroApp.db) during a content build that follows an
-- earlier one (SyncRepository.CopyFiltersAsync, ISQLite.ExecuteNonQuery, which runs every
-- statement): carries the user's checked filters over from the current LorlatroApp.db, whose
-- quoted path Sql.cs puts in the ATTACH below. Asset type and taxon filters are kept only for
-- ids that the new content still has. Locale filters come first, so an older database without
-- the other filter tables still gives its locale filters.
ATTACH DATABASE :Path AS previousdb;
INSERT OR IGNORE INTO localefilters (localeid, viewtype)
    SELECT localeid, viewtype FROM previousdb.localefilters;
INSERT OR IGNORE INTO AssetTypeFilters (assettypeid, viewtype)
    SELECT assettypeid, viewtype FROM previousdb.AssetTypeFilters
    WHERE assettypeid IN (SELECT Id FROM main.AssetTypes);
INSERT OR IGNORE INTO TaxaFilters (taxaid, viewtype)
    SELECT taxaid, viewtype FROM previousdb.TaxaFilters
    WHERE taxaid IN (SELECT id FROM main.Taxa);
DETACH DATABASE previousdb;
