/*
 * A general two-button dialog activity whose title and message come from the "Title" and "Message"
 * string extras. OnCreate turns the window into a dimmed, title-less popup sized to the display
 * that ignores outside taps. It then reads the extras, binds the views and fills the text. Both
 * buttons go through ClickEvent: OK reports Result.Ok to the caller, and Cancel finishes without a
 * result, which the caller sees as Canceled.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace IManager_Native.Droid.DialogActivity
{
    [Activity(Label = "아이 매니저", Theme = "@android:style/Theme.Dialog", NoHistory = true)]
    public class CommonDialogActivity : Activity
    {
        string GetTitle = "";
        string GetMessage = "";

#pragma warning disable 0169, 0414
        RelativeLayout RelativeLayoutDialogParent;

        Button ButtonOK;

        TextView TextViewTitle;

        TextView TextViewMessage;

        Button ButtonCancel;
#pragma warning restore 0169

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
            // Assigning new params replaces the window's attributes with only DimBehind and the
            // 0.6 dim. The size is set on them after SetContentView.
            Window.Attributes = lp;

            SetContentView(Resource.Layout.common_dialog_layout);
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
            GetTitle = Intent.GetStringExtra("Title");
            GetMessage = Intent.GetStringExtra("Message");
        }

        private void InitView()
        {
            RelativeLayoutDialogParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_Parent_Dialog);

            ButtonOK = FindViewById<Button>(Resource.Id.Button_OkBt);

            TextViewTitle = FindViewById<TextView>(Resource.Id.TextView_Title);

            TextViewMessage = FindViewById<TextView>(Resource.Id.TextView_Message);

            ButtonCancel = FindViewById<Button>(Resource.Id.Button_CancelBt);

            // The bool passed on marks which button was pressed: true for OK and false for Cancel.
            ButtonOK.Click += delegate(object sender, EventArgs e) { ClickEvent(sender, e, true); };
            ButtonCancel.Click += delegate (object sender, EventArgs e) { ClickEvent(sender, e, false); };

        }

        private void UpdateUI()
        {
            // The title is drawn with the bold default typeface, while the message keeps the
            // layout's font.
            TextViewTitle.SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);
            //폰트 굵게

            TextViewTitle.Text = GetTitle;

            TextViewMessage.Text = GetMessage;
        }

        private void ClickEvent(object sender, EventArgs e, bool type)
        {
            // Only OK sets a result, and it must come before Finish for the caller to receive it.
            if (type)
            {
                SetResult(Result.Ok);
                Finish();
            }
            else
            {
                Finish();
            }
        }
    }
}
