/*
 * Shows one child's profile in a dimmed full-screen dialog and lets the user phone the child's
 * mother or father. The launching intent passes the child as JSON under "ChildInfo". InitSetting
 * deserializes it into MobileChildData, whose nested ChildData holds every field the view reads.
 * InitView binds the views and wires the call handlers, UpdateUI writes the names, phones, car,
 * birthday and photo, and CallParent builds a tel: URI and starts a direct call. The three init
 * steps must run in this order because UpdateUI reads both the parsed data and the bound views.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Java.Lang;
using Newtonsoft.Json;
using Org.Json;

using static Android.Support.V4.App.ActivityCompat;
using static Android.Views.ViewGroup;

using IManager_Native.Data;
using IManager_Native.Droid.CustomLayout.CustomLayoutUtill;

namespace IManager_Native.Droid.DialogActivity
{
    [Activity(Label = "아이 매니저", Theme = "@android:style/Theme.Dialog", NoHistory = true)]
    public class ChildInfoDialogActivity : Activity
    {
        MobileChildData ChildData;

#pragma warning disable 0169, 0414
        TextView TextViewMomTitle;
        TextView TextViewMomInfo;

        TextView TextViewFatherInfoTitle;
        TextView TextViewFatherInfo;
        TextView TextViewCarInfoTitle;
        TextView TextViewCarInfo;

        ImageView ImageViewChildPhoto;
        TextView TextViewChildName;
        TextView TextViewBirthday;

        Button ButtonCancel;

        RelativeLayout RelativeLayoutCallMomParent;
        Button ButtonCallMom;

        RelativeLayout RelativeLayoutCallFatherParent;
        Button ButtonCallFather;
#pragma warning restore 0169

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            // New params with DimBehind and a 0.6 dim replace the window attributes. The width and
            // height set after SetContentView then stretch the window to the display's pixel size.
            WindowManagerLayoutParams lp = new WindowManagerLayoutParams();

            lp.Flags = WindowManagerFlags.DimBehind;
            lp.DimAmount = 0.6f;
            Window.AddFlags(WindowManagerFlags.Dither);
            Window.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#4D000000")));
            Window.SetDimAmount(0.6f);
            Window.Attributes = lp;

            SetContentView(Resource.Layout.child_info_dialog_layout);
            // Taps outside the dialog do not dismiss it, so Cancel and Back are the only ways out.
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
            string GetChildData = Intent.GetStringExtra("ChildInfo");
            // Json.NET throws on a null string, so the caller has to supply this extra. Malformed
            // JSON also throws here, before any view is bound.
            ChildData = JsonConvert.DeserializeObject<MobileChildData>(GetChildData);
        }

        private void InitView()
        {
            TextViewMomTitle = FindViewById<TextView>(Resource.Id.textView34);
            TextViewMomInfo = FindViewById<TextView>(Resource.Id.TextView_Mom_Info);

            TextViewFatherInfoTitle = FindViewById<TextView>(Resource.Id.textView33);
            TextViewFatherInfo = FindViewById<TextView>(Resource.Id.TextView_Father_Info);
            TextViewCarInfoTitle = FindViewById<TextView>(Resource.Id.textView35);
            TextViewCarInfo = FindViewById<TextView>(Resource.Id.TextView_Car_Info);

            ImageViewChildPhoto = FindViewById<ImageView>(Resource.Id.ImageView_ChildPhoto);
            TextViewChildName = FindViewById<TextView>(Resource.Id.TextView_Child_Name);
            TextViewBirthday = FindViewById<TextView>(Resource.Id.textView2);

            ButtonCancel = FindViewById<Button>(Resource.Id.Button_CancelBt);

            RelativeLayoutCallMomParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_CallMom);
            ButtonCallMom = FindViewById<Button>(Resource.Id.Button_CallMom);

            RelativeLayoutCallFatherParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_CallFather);
            ButtonCallFather = FindViewById<Button>(Resource.Id.Button_CallFather);

            ButtonCancel.Click += ButtonCancel_Click;
            // Both the row layout and the button inside it start a call, so a tap anywhere on the
            // row works. The string key chooses which parent's number CallParent uses.
            RelativeLayoutCallMomParent.Click += delegate(object sender, EventArgs e) { CallParent(sender, e, "Mom"); };
            ButtonCallMom.Click += delegate (object sender, EventArgs e) { CallParent(sender, e, "Mom"); };
            RelativeLayoutCallFatherParent.Click += delegate(object sender, EventArgs e) { CallParent(sender, e, "Fa"); };
            ButtonCallFather.Click += delegate (object sender, EventArgs e) { CallParent(sender, e, "Fa"); };
        }

        /// <summary>
        /// Dials directly with ActionCall, which needs the CALL_PHONE permission. On Lollipop and
        /// later it checks that permission first. If the permission is not granted, it only
        /// requests it (request code 0) and returns without dialing, so the user must tap again
        /// after allowing it. Below Lollipop it dials at once. Any type other than "Mom" or "Fa"
        /// does nothing.
        /// </summary>
        private void CallParent(object sender, EventArgs e, string type)
        {
            string stringUri = "";
            Intent intent;

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.CallPhone) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.CallPhone }, 0);
                }
                else
                {
                    switch (type)
                    {
                        case "Mom":
                            // Dots are stripped so the stored number forms a plain tel: URI:
                            // "02.555.0100" becomes "tel:025550100". Other separators, such as
                            // dashes, stay in place.
                            stringUri = System.String.Format(
                                "tel:{0}",
                                ChildData.ChildData.MotherPhone.Replace(".", ""));
                            Android.Net.Uri CallUri = Android.Net.Uri.Parse(stringUri);
                            intent = new Android.Content.Intent(Intent.ActionCall, CallUri);
                            StartActivity(intent);
                            break;
                        case "Fa":
                            stringUri = System.String.Format(
                                "tel:{0}",
                                ChildData.ChildData.FatherPhone.Replace(".", ""));
                            Android.Net.Uri CallUri2 = Android.Net.Uri.Parse(stringUri);
                            intent = new Android.Content.Intent(Intent.ActionCall, CallUri2);
                            StartActivity(intent);
                            break;
                    }
                }
            }
            else
            {
                // These are the same dial steps as the permitted branch above, without the
                // permission check.
                switch (type)
                {
                    case "Mom":
                        stringUri = System.String.Format(
                            "tel:{0}",
                            ChildData.ChildData.MotherPhone.Replace(".", ""));
                        Android.Net.Uri CallUri = Android.Net.Uri.Parse(stringUri);
                        intent = new Android.Content.Intent(Intent.ActionCall, CallUri);
                        StartActivity(intent);
                        break;
                    case "Fa":
                        stringUri = System.String.Format(
                            "tel:{0}",
                            ChildData.ChildData.FatherPhone.Replace(".", ""));
                        Android.Net.Uri CallUri2 = Android.Net.Uri.Parse(stringUri);
                        intent = new Android.Content.Intent(Intent.ActionCall, CallUri2);
                        StartActivity(intent);
                        break;
                }
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Finishing without SetResult hands the caller the default Canceled result.
            Finish();
        }

        private void UpdateUI()
        {
            TextViewMomTitle.Text = "엄마 정보";
            // Each parent line reads "name | phone", with the phone shown as stored, dots
            // included.
            TextViewMomInfo.Text = System.String.Format(
                "{0} | {1}",
                ChildData.ChildData.MotherName,
                ChildData.ChildData.MotherPhone);

            TextViewFatherInfoTitle.Text = "아빠 정보";
            TextViewFatherInfo.Text = System.String.Format(
                "{0} | {1}",
                ChildData.ChildData.FatherName,
                ChildData.ChildData.FatherPhone);

            TextViewCarInfoTitle.Text = "탑승차량";
            // The car line joins CarNumber and DriverName with fixed Korean suffixes. For example,
            // CarNumber 3 yields a line starting "3호차 | ".
            TextViewCarInfo.Text = System.String.Format(
                "{0}호차 | {1} 기사님",
                ChildData.ChildData.CarNumber,
                ChildData.ChildData.DriverName);

            TextViewChildName.Text = ChildData.ChildData.Name;
            // The custom pattern gives the year, a zero-padded month and a zero-padded day, each
            // followed by a Korean unit marker, using the current culture's calendar.
            TextViewBirthday.Text = ChildData.ChildData.Birth.ToString("yyyy년 MM월 dd일");

            // A non-empty PictureUri is loaded circle-cropped, and otherwise the bundled
            // empty-profile drawable is shown without cropping. Both loads skip Glide's in-memory
            // cache, so the bitmap is not served from memory on later openings.
            if (!System.String.IsNullOrEmpty(ChildData.ChildData.PictureUri))
            {
                Glide.With(this).Load(ChildData.ChildData.PictureUri)
                    .Apply(RequestOptions.CircleCropTransform())
                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                    .Into(ImageViewChildPhoto);
            }
            else
            {
                Glide.With(this).Load(Resource.Drawable.Profile_Empty)
                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                    .Into(ImageViewChildPhoto);
            }
        }
    }
}
