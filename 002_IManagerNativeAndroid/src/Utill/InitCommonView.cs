using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace IManager_Native.Droid.Utill
{
    public static class InitCommonView
    {
        public static TextView TextView(View view)
        {
            TextView tv = view.FindViewById<TextView>(Resource.Id.CommonDialogView_MainTitle);
            return tv;
        }

        public static ImageView ImageViewMain(View view)
        {
            ImageView tv = view.FindViewById<ImageView>(Resource.Id.CommonDialogView_titleImage);
            return tv;
        }

        public static ImageView ImageViewLeft(View view)
        {
            ImageView tv = view.FindViewById<ImageView>(Resource.Id.CommonDialogView_LeftImage);
            return tv;
        }

        public static Button ButtonLeft(View view)
        {
            Button btn = view.FindViewById<Button>(Resource.Id.CommonDialogView_SubButton);
            return btn;
        }

        public static Button ButtonRight(View view)
        {
            Button btn = view.FindViewById<Button>(Resource.Id.CommonDialogView_MainButton);
            return btn;
        }

        public static ImageView ImageViewRight(View view)
        {
            ImageView tv = view.FindViewById<ImageView>(Resource.Id.CommonDialogView_RightImage);
            return tv;
        }
    }

}
