/*
 * Shows a confirmation dialog filled with a child's name, birthday and parent details, taken from
 * four string extras of the launching intent. OnCreate first styles the window as a dimmed,
 * title-less popup that covers the display and ignores outside taps. It then reads the extras,
 * binds the views and writes the text, in that order, because UpdateUI needs both the strings and
 * the views. OK returns Result.Ok to the caller, while Cancel just finishes, which leaves the
 * default canceled result.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide.Request;
using Java.IO;
using Newtonsoft.Json;
using Org.Json;

using static Android.Support.V4.App.ActivityCompat;
using static Android.Views.ViewGroup;

using IManager_Native.Data;
using IManager_Native.Droid.CustomLayout.CustomLayoutUtill;
using IManager_Native.Droid.DialogActivity;


namespace IManager_Native.Droid.DialogActivity
{
    [Activity(Label = "아이 매니저", Theme = "@android:style/Theme.Dialog", NoHistory = true)]
    public class CheckChildInfoDialogActivity : Activity
    {
        string ChildName = "";
        string ChildBirthday = "";
        string MomInfo = "";
        string FatherInfo = "";

#pragma warning disable 0169, 0414
        TextView TextViewChildName;
        TextView TextViewChildBirthday;
        TextView TextViewMomInfo;
        TextView TextViewFatherInfo;
        Button ButtonCancel;
        Button ButtonOK;
#pragma warning restore 0169

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            // A fresh params object carrying DimBehind and a 0.6 dim replaces the window's
            // attributes wholesale when it is assigned below.
            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();

            lp.Flags = WindowManagerFlags.DimBehind;
            lp.DimAmount = 0.6f;
            Window.AddFlags(WindowManagerFlags.Dither);
            Window.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#4D000000")));
            Window.SetDimAmount(0.6f);
            Window.Attributes = lp;

            SetContentView(Resource.Layout.check_child_info_dialog_layout);
            // Touches outside the dialog do not close it, so only the buttons or Back end it.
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
            // Each value is the caller's extra under this exact key, and a missing key yields
            // null.
            ChildName = Intent.GetStringExtra("ChildName");
            ChildBirthday = Intent.GetStringExtra("ChildBirthday");
            MomInfo = Intent.GetStringExtra("MomInfo");
            FatherInfo = Intent.GetStringExtra("FatherInfo");
        }

        private void InitView()
        {
            TextViewChildName = FindViewById<TextView>(Resource.Id.TextView_Child_Name);
            TextViewChildBirthday = FindViewById<TextView>(Resource.Id.TextView_Child_Birthday);
            TextViewMomInfo = FindViewById<TextView>(Resource.Id.TextView_Mom_Info);
            TextViewFatherInfo = FindViewById<TextView>(Resource.Id.TextView_Father_Info);

            ButtonCancel = FindViewById<Button>(Resource.Id.Button_CancelBt);
            ButtonOK = FindViewById<Button>(Resource.Id.Button_OkBt);

            ButtonCancel.Click += ButtonCancel_Click;
            ButtonOK.Click += ButtonOK_Click;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // The result must be set before Finish so that the caller's OnActivityResult sees Ok.
            SetResult(Result.Ok);
            Finish();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // There is no SetResult here, so the caller receives Canceled.
            Finish();
        }

        private void UpdateUI()
        {
            TextViewChildName.Text = ChildName;
            TextViewChildBirthday.Text = ChildBirthday;
            TextViewMomInfo.Text = MomInfo;
            TextViewFatherInfo.Text = FatherInfo;
        }
    }
}
