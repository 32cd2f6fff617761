/*
 * Records analytics for interactions with assets opened from search results, tagging each event
 * with the search term and result page. It carries no registration attributes and is created in
 * code with the page and term. The page can be updated later through the write-only Page property,
 * while the term stays fixed.
 */
using Android.Content;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Droid.Receivers
{
    public class SearchedAssetInteractionReceiver : BroadcastReceiver
    {
        int page;
        readonly string searchTerm;

        /// <summary>
        /// Write-only; lets the owner change the page number used in later events without creating
        /// a new receiver.
        /// </summary>
        public int Page
        {
            set { page = value; }
        }

        public SearchedAssetInteractionReceiver(int page, string searchTerm)
        {
            this.page = page;
            this.searchTerm = searchTerm;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent != null)
            {
                // Reads the interaction type and the asset id, title and type from extras; a
                // missing extra is passed as null.
                var interactionType = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_INTERACTION_TYPE");
                var assetId = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_ID");
                var assetTitle = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_TITLE");
                var assetType = intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_ASSET_TYPE");
                // The ?. skips the event when LogManager.Shared is null; the label combines the
                // asset details with searchTerm and page.
                LogManager.Shared?.SendEvent(Strings.AnalyticsScreenResourceDetail, interactionType, Strings.LabelForAssetDetailsWithSearchDetails(assetId, assetTitle, assetType, searchTerm, page));
            }
        }
    }
}
