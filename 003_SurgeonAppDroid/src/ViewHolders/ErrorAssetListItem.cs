/*
 * Shows an API error message in a list row. Setting ApiError writes its message to the text view
 * at once, and a null error shows a fixed default text instead.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Droid.ViewHolders
{
    public class ErrorAssetListItem : RecyclerView.ViewHolder
    {
        private ApiException apiError;
        public ApiException ApiError
        {
            get => apiError;
            set {
                apiError = value;
                string message = "DEFAULT An error occurred.";
                if (apiError != null) {
                    message = apiError.Message; 
                }
                errorTextView.Text = message;
            }
        }
        private TextView errorTextView { get; set; }

        public ErrorAssetListItem(View itemView) :base(itemView)
        {
            // The view must be found here, before ApiError is set, because the setter writes to
            // it.
            errorTextView = itemView.FindViewById<TextView>(Resource.Id.error_asset_list_item_error_search_again);
        }
    }
}
