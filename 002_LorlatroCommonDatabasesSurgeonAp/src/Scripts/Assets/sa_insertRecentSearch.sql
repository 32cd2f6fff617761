-- Support.db: stores one recent search (SupportRepository.AddRecentSearch, which first removes the
-- same query with sa_removeRecentSearch). Sql.cs trims and quotes the query and both texts and
-- quotes the date text as the caller formats it.
INSERT INTO recentsearches (SUGGEST_COLUMN_TEXT_1, SUGGEST_COLUMN_TEXT_2, SUGGEST_COLUMN_QUERY, SUGGEST_COLUMN_DATE)
VALUES (:text1, :text2, :searchquery, :searchDate);
