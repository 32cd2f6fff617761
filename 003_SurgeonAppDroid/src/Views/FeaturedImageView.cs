/*
 * An image view that ignores the layout's size specs and sizes itself from the whole display with
 * an aspect ratio of 1.76. The image takes half the usable width on tablets, the full width on
 * portrait phones and a third of the width on landscape phones.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Math = System.Math;

namespace SurgeonApp.Droid.Views
{
	public class FeaturedImageView : Android.Support.V7.Widget.AppCompatImageView
	{
		public FeaturedImageView(Context context) : base(context)
		{}

		public FeaturedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{}

		public FeaturedImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{}

		const float RATIO = 1.76f;

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// The base call runs first and its result is then replaced by SetMeasuredDimension, so
			// the parent's specs have no effect on the final size.
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			// Get device metrics
			var displayMetrics = Context.Resources.DisplayMetrics;

			// Determine values
			var width = displayMetrics.WidthPixels - (32 * (int)displayMetrics.Density);
			// The 32 margin is multiplied by the density after it is cast to int. At a density of
			// 2.625 the cast gives 2, so 64 pixels are taken away rather than 84.
			var height = displayMetrics.HeightPixels - (32 * (int)displayMetrics.Density);

			var newWidth = 0;
			var newHeight = 0;

			// Tablet test on the shorter side in dp. For 1080x1920 at density 3 it is 360, under
			// 600. Height 1824 is more than width 984, so the portrait branch gives 984 by
			// (int)(984/1.76) = 559.
			if (Math.Min(displayMetrics.WidthPixels, displayMetrics.HeightPixels) / displayMetrics.Density >= 600)
			{
				// on tablet
				newWidth = width / 2;
				newHeight = (int)(newWidth / RATIO);
			}
			else if(height > width) 
			{
				// on phone in portrait
				newWidth = width;
				newHeight = (int)(width / RATIO);
			}
			else
			{
				// on phone in landscape
				newWidth = width / 3;
				newHeight = (int)(newWidth / RATIO);
			}

			// We are going to force the image size here.
			SetMeasuredDimension(newWidth, newHeight);
		}
	}
}
