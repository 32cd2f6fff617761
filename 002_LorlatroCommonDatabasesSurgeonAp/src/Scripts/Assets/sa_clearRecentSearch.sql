-- Support.db: removes every recent search (Clear all; logout).
DELETE FROM recentsearches;
