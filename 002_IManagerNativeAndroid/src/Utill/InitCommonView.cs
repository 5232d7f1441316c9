/*
 * Looks up the widgets of the shared dialog layout by resource id. Each helper returns null when
 * the given view does not contain that id.
 */
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace IManager_Native.Droid.Utill
{
    public static class InitCommonView
    {
        public static TextView TextView(View view)
        {
            return view.FindViewById<TextView>(Resource.Id.CommonDialogView_MainTitle);
        }

        public static ImageView ImageViewMain(View view)
        {
            return view.FindViewById<ImageView>(Resource.Id.CommonDialogView_titleImage);
        }

        public static ImageView ImageViewLeft(View view)
        {
            return view.FindViewById<ImageView>(Resource.Id.CommonDialogView_LeftImage);
        }

        /// <summary>
        /// The "left" button is the layout's SubButton.
        /// </summary>
        public static Button ButtonLeft(View view)
        {
            return view.FindViewById<Button>(Resource.Id.CommonDialogView_SubButton);
        }

        /// <summary>
        /// The "right" button is the layout's MainButton.
        /// </summary>
        public static Button ButtonRight(View view)
        {
            return view.FindViewById<Button>(Resource.Id.CommonDialogView_MainButton);
        }

        public static ImageView ImageViewRight(View view)
        {
            return view.FindViewById<ImageView>(Resource.Id.CommonDialogView_RightImage);
        }
    }

}
