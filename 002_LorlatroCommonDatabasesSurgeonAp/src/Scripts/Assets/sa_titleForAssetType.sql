-- Title of one asset type (Repository.GetViewAllAssetGroupsAsync, ExecuteScalarAsync<string>).
SELECT Title FROM AssetTypes WHERE Id = :AssetTypeId;
