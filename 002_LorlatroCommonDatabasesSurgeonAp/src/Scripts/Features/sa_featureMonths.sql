-- The months that have What's New features (feature type 1), newest first, as yyyy-MM texts read
-- into the month column (Repository.GetAllWhatsNewAsync), which passes each one back to
-- sa_filteredWhatsNewItemsForMonth and shows it as the group title. Dates are stored by sqlite-net
-- as .NET ticks (a text date is read as it is).
SELECT DISTINCT CASE WHEN typeof(F.Date) = 'integer'
            THEN strftime('%Y-%m', (F.Date - 621355968000000000) / 10000000, 'unixepoch')
            ELSE strftime('%Y-%m', F.Date) END AS month
FROM WhatsNew F
WHERE F.FeatureTypeId = '1'
  AND F.Date IS NOT NULL
ORDER BY month DESC;
