/*
 * A ViewPager page transformer that shifts pages sideways by an amount chosen from the pager's
 * current item. The shift is 10 dp on the first item, -10 dp on the last and 15 dp elsewhere. The
 * value is converted to pixels with the activity's display metrics.
 */
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using System;

namespace IManager_Native.Droid.Utill
{
    public class ViewPagerMargin : Java.Lang.Object, ViewPager.IPageTransformer
    {
        ViewPager viewPager;
        AppCompatActivity ParentActivity;
        /// <summary>
        /// Total number of pages, used to recognise the last item. It is set once, so it goes stale
        /// if the adapter count changes.
        /// </summary>
        int itemCount;
        public ViewPagerMargin(ViewPager viewPager, AppCompatActivity ParentActivity, int itemCount)
        {
            this.viewPager = viewPager;
            this.ParentActivity = ParentActivity;
            this.itemCount = itemCount;
        }

        /// <summary>
        /// The shift depends only on CurrentItem, not on the position argument, so every page
        /// transformed at that moment moves by the same amount.
        /// </summary>
        public void TransformPage(View page, float position)
        {
            if (viewPager.CurrentItem == 0)
            {
                // Dip values are scaled by the screen density and cut to an int. For example, at
                // density 2.0, 10 dp becomes 20 px. With itemCount 1, item 0 takes this branch.
                page.TranslationX = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, ParentActivity.Resources.DisplayMetrics);
            }
            else if (viewPager.CurrentItem + 1 == itemCount)
            {
                page.TranslationX = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, -10, ParentActivity.Resources.DisplayMetrics);
            }
            else
            {
                page.TranslationX = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, ParentActivity.Resources.DisplayMetrics);
            }


            Log.Debug("", $"viewPager.CurrentItem = {viewPager.CurrentItem}");
        }
    }
}
