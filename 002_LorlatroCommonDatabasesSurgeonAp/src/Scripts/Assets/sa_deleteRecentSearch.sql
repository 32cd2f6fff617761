-- Support.db: keeps only the newest recent searches, as many as the given limit, and removes
-- the older ones (SyncManager.ShrinkRecentSearch keeps 100).
DELETE FROM recentsearches
WHERE _ID NOT IN (SELECT _ID FROM recentsearches ORDER BY _ID DESC LIMIT :limit);
