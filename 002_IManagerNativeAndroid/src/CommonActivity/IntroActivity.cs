/*
 * Shows a splash screen that loads a logo image and then runs a half-second timer whose ticks are
 * handled on the UI thread. At the third tick (about 1.5 s) a looping Lottie animation starts. At
 * the fifth tick (about 2.5 s) the timer is disposed and LoginActivity is launched. NoHistory
 * drops this activity from the back stack once the login screen opens, so Back does not return
 * here. Call order matters: InitSetting builds the timer before UpdateUI starts it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Airbnb.Lottie;


namespace IManager_Native.Droid.CommonActivity
{
    [Activity(Label = "아이 매니저", MainLauncher = true, Theme = "@style/MyTheme.Splash"
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait
        , NoHistory = true)]
    public class IntroActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(IntroActivity).Name;
        private LottieAnimationView LottieViewIntro;

        private ImageView ImageViewIntroLogo;
        // 인트로 타이머
        private System.Timers.Timer TimerIntro;
        private int TimerTick;

        private string VersionName = "";


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.intro_layout);

            InitSetting();
            InitView();
            UpdateUI();
        }

        private void InitSetting()
        {
            TimerIntro = new System.Timers.Timer();
            TimerIntro.Interval = 500;
            // Elapsed fires on a thread-pool thread, so each tick is marshalled through
            // RunOnUiThread because the Lottie view and StartActivity must be used from the UI
            // thread.
            TimerIntro.Elapsed += delegate { RunOnUiThread(() => { IntroTimerCheck(); }); };
        }

        private void IntroTimerCheck()
        {
            TimerTick++;
            // Ticks 1, 2 and 4 do nothing, and any tick from 5 on ends the intro.
            if (TimerTick == 3)
            {
                LottieViewIntro.Loop(true);
                LottieViewIntro.SetAnimation("Intro.json");
                LottieViewIntro.PlayAnimation();
            }
            else if (TimerTick >= 5)
            {
                TimerIntro.Dispose();
                TimerTick = 0;
                StartActivity(new Intent(global::Android.App.Application.Context, typeof(LoginActivity)));
            }
        }

        private void InitView()
        {
            ImageViewIntroLogo = FindViewById<ImageView>(Resource.Id.ImageView_IntroLogo);
            LottieViewIntro = FindViewById<LottieAnimationView>(Resource.Id.animation_view);
        }

        private void UpdateUI()
        {
            Glide.With(this).Load(Resource.Drawable.Intro_Logo1)
                .Apply(RequestOptions.SkipMemoryCacheOf(true))
                .Into(ImageViewIntroLogo);

            TimerIntro.Start();
        }

        protected override void OnDestroy()
        {
            // Stops the timer if the activity is destroyed before the fifth tick has disposed it.
            TimerIntro.Dispose();
            base.OnDestroy();
        }

    }
}
