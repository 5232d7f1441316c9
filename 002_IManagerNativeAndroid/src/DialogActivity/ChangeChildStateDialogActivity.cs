/*
 * Shows a confirmation dialog whose title and message come from the launching intent. OK returns
 * Result.Ok with the same ViewPagerPosition the caller passed in, and Cancel simply closes the
 * dialog. InitSetting reads the extras and InitView finds the views and wires the buttons; both
 * must finish before UpdateUI copies the text into the views.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;

namespace IManager_Native.Droid.DialogActivity
{
    /// <summary>
    /// 오늘 아이 상태 변경 (원 보낼지 안보낼지) 팝업창
    /// </summary>
    [Activity(Label = "아이 매니저", Theme = "@android:style/Theme.Dialog", NoHistory = true)]
    public class ChangeChildStateDialogActivity : Activity
    {
        TextView TextViewMessage;
        TextView TextViewTitle;

        Button ButtonOK;
        Button ButtonCancel;

        string Title = "";
        string Message = "";
        /// <summary>
        /// Page index supplied by the caller and handed back unchanged on OK, so the caller knows
        /// which child page to update; InitSetting replaces the -1 start value, and a missing extra
        /// gives 0.
        /// </summary>
        int ViewPagerPosition = -1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before SetContentView, because Android rejects window feature requests
            // once content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);


            // Dims whatever is behind the dialog by 60% and paints the window translucent black,
            // giving a modal overlay.
            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
            lp.Flags = WindowManagerFlags.DimBehind;
            lp.DimAmount = 0.6f;

            Window.AddFlags(WindowManagerFlags.BlurBehind);
            Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor("#4D000000")));
            Window.SetDimAmount(0.6f);
            Window.Attributes = lp;

            SetContentView(Resource.Layout.ChangeChildStateDialog);

            // Touching outside does not close the dialog, so only the two buttons or the back key
            // can leave it.
            SetFinishOnTouchOutside(false);



            // Sizes the window to the full display width and height in pixels.
            Window.Attributes.Width = Resources.DisplayMetrics.WidthPixels;
            Window.Attributes.Height = Resources.DisplayMetrics.HeightPixels;


            // This order matters: UpdateUI writes the values InitSetting read into the views
            // InitView looked up.
            InitSetting();
            InitView();

            UpdateUI();
            

        }

        private void InitSetting() 
        {
            Title = Intent.GetStringExtra("Title");
            Message = Intent.GetStringExtra("Message");
            ViewPagerPosition = Intent.GetIntExtra("ViewPagerPosition", 0);
        }

        private void InitView()
        {
            TextViewTitle = FindViewById<TextView>(Resource.Id.TextViewTitle);
            TextViewMessage = FindViewById<TextView>(Resource.Id.TextViewMessage);

            ButtonCancel = FindViewById<Button>(Resource.Id.ButtonCancel);
            ButtonOK = FindViewById<Button>(Resource.Id.ButtonOK);
            // The sender and event args are dropped; only the string picks the branch in
            // ButtonState.
            ButtonCancel.Click += delegate { ButtonState(null, null, "Cancel"); };
            ButtonOK.Click += delegate { ButtonState(null, null, "OK"); };
        }

        private void UpdateUI()
        {
            TextViewTitle.SetTypeface(Android.Graphics.Typeface.DefaultBold, Android.Graphics.TypefaceStyle.Bold);
            TextViewTitle.Text = Title;
            TextViewMessage.Text = Message;
        }

        private void ButtonState(object sender, System.EventArgs e, string type)
        {
            switch (type)
            {
                case "OK":
                    // The result intent carries the position back, and the caller receives it with
                    // Result.Ok in its activity-result callback.
                    Android.Content.Intent intent = new Android.Content.Intent();
                    intent.PutExtra("ViewPagerPosition", ViewPagerPosition);
                    SetResult(Result.Ok, intent);
                    Finish();

                    break;
                case "Cancel":
                    // SetResult is not called here, so the caller gets Android's default canceled
                    // result with no data.
                    Finish();
                    break;
            }
        }
    }
}
