-- Support.db: removes one recent search by its _ID (SupportRepository.DeleteRecentSearch).
DELETE FROM recentsearches WHERE _ID = :id;
