/*
 * Downloads every collection from the API and writes it, along with each collection's assets, into
 * the temp database that DbAsync opens, timing the whole run for analytics. RefreshDatabaseAsync
 * runs this on a worker task. On failure the error is logged and rethrown, and the timing is sent
 * whether or not the run succeeds.
 */
using Lorlatro.Common.Databases.SurgeonApp.Dtos;
using static Lorlatro.Common.Databases.SurgeonApp.Helpers.Logging;
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Databases.SurgeonApp.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.Common.Databases.SurgeonApp
{
    public partial class FavoritesRepository
    {
        async Task PopulateCollectionsAsync()
        {
            Shared.LogStart();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            try
            {
                LorlatroApiClient apiClient = new LorlatroApiClient(null, tokenSource, log);

                // Passing int.MaxValue as the count asks for all rows in one call. A null result
                // ends the method without writing anything, though the timing in finally still
                // runs.
                IEnumerable<Collection> collections = await apiClient.GetAllAsync<Collection, string>(tokenSource.Token, "", int.MaxValue).ConfigureAwait(false);
                if (collections == null)
                {
                    return;
                }

                await this.DbAsync.InsertAllAsync(collections).ConfigureAwait(false);

                // Assets are inserted collection by collection only after all collections are
                // stored, and a collection whose CollectionAssets is null adds no assets.
                foreach (Collection collection in collections)
                {
                    if (collection.CollectionAssets != null)
                    {
                        await this.DbAsync.InsertAllAsync(collection.CollectionAssets).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                if (tokenSource != null)
                {
                    tokenSource.Cancel();
                }
                tokenSource.Dispose();
                tokenSource = null;
                e.Error();
                throw;
            }
            finally
            {
                stopwatch.Stop();
                // Inside this method GetCaller yields "PopulateCollectionsAsync" as the timing
                // variable name.
                this.analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds, "empty_label");
                Shared.LogFinish(stopwatch.Elapsed);
            }
        }
    }
}
