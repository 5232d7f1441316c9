/*
 * Shows a summary dialog of two counts passed as int extras, "OKCount" and "NotHereCount", and
 * asks the user to confirm. The window setup matches the other dialog activities: dimmed,
 * title-less, sized to the display and not closable by outside taps. OK returns Result.Ok so the
 * caller can proceed, and Cancel finishes with the default Canceled result.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;



namespace IManager_Native.Droid.DialogActivity
{
    [Activity(Label = "아이 매니저", Theme = "@android:style/Theme.Dialog", NoHistory = true)]
    public class TeacherCheckChildResultDialogActivity : Activity
    {
        int GetOKCount = 0;
        int GetNotHereCount = 0;

#pragma warning disable 0169, 0414
        TextView TextViewCheckCount;
        TextView TextViewNotHereCount;

        Button ButtonCancel;
        Button ButtonOK;
#pragma warning restore 0169, 0414

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();

            lp.Flags = WindowManagerFlags.DimBehind;
            lp.DimAmount = 0.6f;
            Window.AddFlags(WindowManagerFlags.Dither);
            Window.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#4D000000")));
            Window.SetDimAmount(0.6f);
            Window.Attributes = lp;

            SetContentView(Resource.Layout.check_child_result_dialog_layout);
            // Outside taps are ignored, so only the buttons or Back close the dialog.
            SetFinishOnTouchOutside(false);

            //전체 화면에서 여백 제거 Width, Height
            Window.Attributes.Width = Resources.DisplayMetrics.WidthPixels;
            Window.Attributes.Height = Resources.DisplayMetrics.HeightPixels;

            InitSetting();
            InitView();
            UpdateUI();
        }

        private void InitSetting()
        {
            // Missing extras fall back to 0, so an absent count shows as zero instead of failing.
            GetOKCount = Intent.GetIntExtra("OKCount", 0);
            GetNotHereCount = Intent.GetIntExtra("NotHereCount", 0);
        }

        private void InitView()
        {
            TextViewCheckCount = FindViewById<TextView>(Resource.Id.TextView_CheckCount);
            TextViewNotHereCount = FindViewById<TextView>(Resource.Id.TextView_NotHereCount);

            ButtonOK = FindViewById<Button>(Resource.Id.Button_OkBt);
            ButtonCancel = FindViewById<Button>(Resource.Id.Button_CancelBt);

            ButtonOK.Click += ButtonOK_Click;
            ButtonCancel.Click += ButtonCancel_Click;

        }

        private void UpdateUI()
        {
            // Each count is placed inside a fixed Korean label. For example, OKCount 12 gives "등원
            // 12명" and NotHereCount 0 gives "결석 0명".
            TextViewCheckCount.Text = System.String.Format("등원 {0}명", GetOKCount);
            TextViewNotHereCount.Text = System.String.Format("결석 {0}명", GetNotHereCount);
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Setting Ok before Finish is what lets the caller tell a confirm from a cancel.
            SetResult(Result.Ok);
            Finish();
        }
    }
}
