/*
 * Turns a whole row into a button that calls the view-more callback on any tap; when the callback
 * is null, taps do nothing.
 */
namespace SurgeonApp.Droid.ViewHolders
{
    using System;
    using global::Android.Support.V7.Widget;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;

    public class ViewMoreViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private readonly Action viewMoreClicked;

        public ViewMoreViewHolder(View itemView, Action viewMoreClicked)
            : base(itemView)
        {
            itemView.SetOnClickListener(this);

            this.viewMoreClicked = viewMoreClicked;
        }

        private TextView ViewMoreTextView { get; set; }

        public void OnClick(View view)
        {
            this.viewMoreClicked?.Invoke();
        }
    }
}
