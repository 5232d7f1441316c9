/*
 * Shows the terms of use and the personal-information policy, which it fetches from the server as
 * HTML, in two web views, each with its own title. OnCreate shows a progress indicator and starts
 * GetAgreementDataTask, which runs the request on a worker thread. If the reply is a success, it
 * binds the views, cleans and loads both texts, and hides the progress indicator. Otherwise it
 * opens a dialog activity with request code 0, and OnActivityResult reacts to that code. The
 * header's back button and the system back key both go through OnBackPressed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Bumptech.Glide;
using CommonData.Packet;
using IManager_Native.Droid.DialogActivity;
using IManager_Native.Droid.Utill;
using Java.IO;
using CommonData;
using System.Threading.Tasks;
using IManager_Native.Manager;

namespace IManager_Native.Droid.CommonActivity
{
    /// <summary>
    /// 이용약관 액티비티
    /// </summary>
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MainTheme")]
    public class ProvisionActivity : AppCompatActivity
    {
        //헤더
        Android.Views.View IncludeCommonMain;
        ImageView ImageViewCommonTitle;
        ImageView ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;

        //이용약관
        ScrollView ScrollViewProvision;
        TextView TextViewProvisionTitle;
        WebView WebViewProvision;

        //개인정보취급방침
        ScrollView ScrollViewPersonalInformation;
        TextView TextViewPersonalInformationTitle;
        WebView WebViewPersonalInformation;

        /// <summary>
        /// Set once the background request completes. It stays null until then, and UpdateUI edits
        /// its text fields in place.
        /// </summary>
        PAS_GET_AGREEMENT_ACK PacketACK;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
            // Android requires window features to be requested before SetContentView. Calling it
            // later throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Provision);
            IManagerApplication.RootApplication.ProgressStart(this, "잠시만 기다려주세요");

            GetAgreementDataTask();
        }

        async void GetAgreementDataTask()
        {
            //이용약관 정보를 가지고 옴
            PacketACK = await Task.Run(() => GetAgreement());

            // A null reply and a non-success result are both treated as failure.
            if (PacketACK != null && PacketACK.Result == ErrorType.Success)
            {
                // InitView must run before UpdateUI, because UpdateUI uses the view fields that
                // InitView assigns.
                InitView();
                UpdateUI();
                IManagerApplication.RootApplication.progressOFF();
            }
            else
            {
                IManagerApplication.RootApplication.progressOFF();
                Intent intent = new Intent(this, typeof(CommonDialogActivity));
                intent.PutExtra("Title", "데이터");
                intent.PutExtra("Message", "데이터를 가져오지 못 했어요 :(");
                // Request code 0 is the value that OnActivityResult checks.
                this.StartActivityForResult(intent, 0);
            }
        }

        /// <summary>
        /// 서버에게 이용약관 정보를 요청
        /// </summary>
        /// <returns></returns>
        PAS_GET_AGREEMENT_ACK GetAgreement()
        {
            return PacketManager.GetAgreement();
        }

        /// <summary>
        /// 레이아웃으 초기화 합니다.
        /// </summary>
        void InitView()
        {
            InitTopLayout();

            TextViewProvisionTitle = FindViewById<TextView>(Resource.Id.TextView_Provision_Title);
            WebViewProvision = FindViewById<WebView> (Resource.Id.TextView_Provision);
            TextViewPersonalInformationTitle = FindViewById<TextView>(Resource.Id.TextView_PersonalInformation_Title);
            WebViewPersonalInformation = FindViewById<WebView>(Resource.Id.TextView_PersonalInformation);
            ScrollViewProvision = FindViewById<ScrollView>(Resource.Id.ScrollView_Provision);
            ScrollViewPersonalInformation = FindViewById<ScrollView>(Resource.Id.ScrollView_PersonalInformation);

            // Hides the scroll bars and the over-scroll glow on both scroll containers.
            ScrollViewProvision.VerticalScrollBarEnabled = false;
            ScrollViewPersonalInformation.VerticalScrollBarEnabled = false;
            ScrollViewProvision.OverScrollMode = OverScrollMode.Never;
            ScrollViewPersonalInformation.OverScrollMode = OverScrollMode.Never;
        }

        /// <summary>
        /// ui 를 갱신합니다.
        /// </summary>
        void UpdateUI()
        {
            //이용약관
            TextViewProvisionTitle.Text = "이용약관동의";

            // "\\n" is a literal backslash followed by n, not a newline. So the text "a\nb",
            // written with a real backslash, becomes "ab". Real line breaks are kept.
            PacketACK.Terms = PacketACK.Terms.Replace("\\n", "");
            PacketACK.Terms = PacketACK.Terms.Replace("\\t", "");

            PacketACK.PersonalInformation = PacketACK.PersonalInformation.Replace("\\n", "");
            PacketACK.PersonalInformation = PacketACK.PersonalInformation.Replace("\\t", "");
            // The charset is given in the MIME type, so the encoding argument is left null.
            WebViewProvision.LoadData(PacketACK.Terms, "text/html; charset=UTF-8", null);

            //개인정보 취급방침
            TextViewPersonalInformationTitle.Text = "개인정보 수집 및 이용동의";
            WebViewPersonalInformation.LoadData(PacketACK.PersonalInformation, "text/html; charset=UTF-8", null);
        }
        
        /// <summary>
        /// 상단 레이아웃 초기화
        /// </summary>
        void InitTopLayout()
        {
            IncludeCommonMain = FindViewById<Android.Views.View>(Resource.Id.Include_Common_Main);

            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);
            
            // Hides the text title so that only the banner image shows in the header.
            TextViewCommonTitle.Visibility = ViewStates.Gone;

            Glide.With(this)
                .Load(Resource.Drawable.Top_Bannar)
                .Into(ImageViewCommonTitle);

            Glide.With(this)
                .Load(Resource.Drawable.Back)
                .Into(ImageViewLeft);

            // The handler is attached only here, and this runs only on the success path. Before
            // the data arrives, the header's back button has no handler.
            ButtonLeft.Click += ButtonLeft_Click;

        }

        private void ButtonLeft_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public override void OnBackPressed()
        {
            // Finishes first, then runs the application's closing animation for this activity.
            Finish();
            IManagerApplication.RootApplication.FinishAnimation(this);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Matches only the failure dialog opened with request code 0. After it, the
            // application's finish animation is run for this activity.
            if (requestCode == 0)
            {
                IManagerApplication.RootApplication.FinishAnimation(this);
            }
        }
    }
}
