/*
 * Signs the user in and sends them to the parent or teacher main screen, depending on the account
 * type the server returns. Values stored through KeyValueManager (LoginID, LoginPassword,
 * IsAutoLogin) prefill the ID field and, when auto-login is on and the launching intent has no
 * IsLogout flag, start a login automatically. Manual and automatic starts both show a progress
 * dialog and start a one-second Timer, and LoginTimerCheck calls Login on the second tick. Login
 * runs PacketManager.Login on a worker thread, saves or clears stored credentials according to the
 * auto-login choice, and opens the next screen or an error dialog. It also opens JoinActivity and
 * reacts to the result it returns.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Widget;
using Android.Views;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using CommonData;
using CommonData.Packet;
using IManager_Native.Data;
using IManager_Native.Manager;
using KeyValueManagerInAndroid;
using System.Timers;

namespace IManager_Native.Droid.CommonActivity
{
    [Activity(Label = "아이 매니저", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : AppCompatActivity
    {
        ImageView ImageViewLogo;
        EditText EditTextID;
        EditText EditTextPassword;
        Button ButtonLoginStart;
        Button ButtonJoin;
        Button ButtonAutoLogin;
        ImageView ImageViewAutoLoginCheck;
        /// <summary>
        /// Loaded from storage in OnCreate and toggled by ButtonAutoLogin_Click; it is written back
        /// to storage only after a successful login.
        /// </summary>
        bool IsAutoLogin = false;

        string AutoLoginID = "";
        string AutoLoginPassword = "";

        /// <summary>
        /// Written by LoginStart on the worker thread and read by Login after the await; null is
        /// treated as a failed login.
        /// </summary>
        PAS_LOGIN_ACK LoginACK;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// in InitSetting hops onto the UI thread.
        /// </summary>
        Timer LoginTimer;
        /// <summary>
        /// Counts Elapsed ticks since the timer was started, and goes back to 0 when a login fires.
        /// </summary>
        int TimerTick = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Login);

            // When the launching intent carries IsLogout set to true, auto-login is skipped even
            // if it is enabled.
            bool IsLogout = Intent.GetBooleanExtra("IsLogout", false);
            IsAutoLogin = KeyValueManager.GetBool("IsAutoLogin", this);

            // InitSetting loads the stored ID and creates the timer before InitView finds the
            // views, and UpdateUI needs both to show the ID.
            InitSetting();
            InitView();
            UpdateUI();
            
            if (IsAutoLogin && IsLogout == false)
            {
                AutoLoginPassword = KeyValueManager.GetString("LoginPassword", this);
                AutoLoginStart();
            }
        }

        /// <summary>
        /// Copies the stored credentials into the fields because LoginStart reads the EditTexts,
        /// not these strings.
        /// </summary>
        void AutoLoginStart()
        {
            EditTextID.Text = AutoLoginID;
            EditTextPassword.Text = AutoLoginPassword;

            IManagerApplication.RootApplication.ProgressStart(this, "로그인 중 입니다");
            LoginTimer.Start();
        }

        void InitSetting()
        {
            AutoLoginID = KeyValueManager.GetString("LoginID", this);
            AutoLoginPassword = KeyValueManager.GetString("LoginPassword", this);
            
            // The interval is in milliseconds, so the timer ticks once per second.
            LoginTimer = new Timer();
            LoginTimer.Interval = 1000;
            LoginTimer.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                RunOnUiThread(() =>
                {
                    LoginTimerCheck();
                });
            };
        }

        void InitView()
        {
            ImageViewLogo = FindViewById<ImageView>(Resource.Id.login_ImageViewLogo);
            EditTextID = FindViewById<EditText>(Resource.Id.login_EditTextID);
            EditTextPassword = FindViewById<EditText>(Resource.Id.join_EditTextPassword);
            ButtonLoginStart = FindViewById<Button>(Resource.Id.login_ButtonLoginStart);
            ButtonAutoLogin = FindViewById<Button>(Resource.Id.login_ButtonAutoLogin);
            ImageViewAutoLoginCheck = FindViewById<ImageView>(Resource.Id.login_ImageViewAutoLoginCheck);
            ButtonJoin = FindViewById<Button>(Resource.Id.join_ButtonJoin);
            
            ImageViewLogo.Focusable = true;
            ImageViewLogo.FocusableInTouchMode = true;

            ButtonJoin.Click += ButtonJoin_Click;
            ButtonAutoLogin.Click += ButtonAutoLogin_Click;
            ButtonLoginStart.Click += ButtonLoginStart_Click;

            EditTextID.TextChanged += InputLoginInfoCheck;
            EditTextPassword.TextChanged += InputLoginInfoCheck;
        }
        
        /// <summary>
        /// Switches the start button to its normal background once both fields hold text; clearing
        /// a field later does not change the background back.
        /// </summary>
        private void InputLoginInfoCheck(object sender, Android.Text.TextChangedEventArgs e)
        {
            if(!string.IsNullOrEmpty(EditTextID.Text) && !string.IsNullOrEmpty(EditTextPassword.Text))
            {
                ButtonLoginStart.SetBackgroundResource(Resource.Drawable.menu_common_start_normal);
            }
        }

        private void ButtonJoin_Click(object sender, EventArgs e)
        {
            Intent activity = new Intent(this, typeof(JoinActivity));

            // Request code 1 is matched in OnActivityResult to show the join-complete toast.
            StartActivityForResult(activity, 1);
            IManagerApplication.RootApplication.StartIntentAnimation(this);
        }

        /// <summary>
        /// An empty ID or password opens CommonDialogActivity and stops; otherwise this follows the
        /// same progress-and-timer path as auto-login.
        /// </summary>
        private void ButtonLoginStart_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EditTextID.Text))
            {
                Intent activity = new Intent(this, typeof(DialogActivity.CommonDialogActivity));
                activity.PutExtra("Title", "아이디 입력");
                activity.PutExtra("Message", "아이디가 입력되지 않았어요");
                StartActivity(activity);
                return;
            }
            else if (string.IsNullOrEmpty(EditTextPassword.Text))
            {
                Intent activity = new Intent(this, typeof(DialogActivity.CommonDialogActivity));
                activity.PutExtra("Title", "비밀번호 입력");
                activity.PutExtra("Message", "비밀번호가 입력되지 않았어요");
                StartActivity(activity);
                return;
            }

            IManagerApplication.RootApplication.ProgressStart(this, "로그인 중 입니다");
            LoginTimer.Start();
        }

        /// <summary>
        /// Trace: starting from 0, the first Elapsed makes it 1, and the second makes it 2, which
        /// stops the timer and calls Login, so the login begins about 2000 ms after the start.
        /// </summary>
        void LoginTimerCheck()
        {
            TimerTick++;

            if (TimerTick >= 2)
            {
                TimerTick = 0;
                LoginTimer.Stop();
                Login();
            }
        }

        /// <summary>
        /// Awaits LoginStart on a worker thread and then continues on the UI thread, where it can
        /// update views and start activities.
        /// </summary>
        async void Login()
        {
            await Task.Run(() => LoginStart());

            if (LoginACK == null)
            {
                IManagerApplication.RootApplication.progressOFF();
                Intent activity = new Intent(this, typeof(DialogActivity.CommonDialogActivity));
                activity.PutExtra("Title", "로그인 실패");
                activity.PutExtra("Message", "로그인에 실패하였습니다\n다시 시도해주세요");
                StartActivity(activity);
            }
            else
            {
                if (LoginACK.Result == ErrorType.SUCCESS)
                {
                    UserData.UserUID = LoginACK.UserUid;

                    // ToUpper makes the substring test case-insensitive; the flag is only ever set
                    // here, never cleared.
                    if (EditTextID.Text.ToUpper().Contains("ALDETRA"))
                    {
                        UserData.IsAldetra = true;
                    }

                    // The ID is always stored so it is prefilled next time, while the password is
                    // kept only when auto-login is on and is otherwise overwritten with an empty
                    // string.
                    KeyValueManager.SaveData("LoginID", EditTextID.Text, this);

                    if (IsAutoLogin)
                    {
                        KeyValueManager.SaveData("LoginPassword", EditTextPassword.Text, this);
                        KeyValueManager.SaveData("IsAutoLogin", true, this);
                    }
                    else
                    {
                        KeyValueManager.SaveData("LoginPassword", "", this);
                        KeyValueManager.SaveData("IsAutoLogin", false, this);
                    }

                    if (LoginACK.AccountType == AccountType.NORMAL)
                    {
                        // An AcademyUid of -1 sends a parent to school search with the extra
                        // "Activity" = "Login". This activity is not finished in that case, so it
                        // stays on the back stack.
                        if (LoginACK.AcademyUid == -1)
                        {
                            // 스쿨검색 페이지로 떨군다
                            Intent activity = new Intent(this, typeof(Parent_Activity.SearchSchoolActivity));
                            activity.PutExtra("Activity", "Login");
                            StartActivity(activity);
                            IManagerApplication.RootApplication.StartIntentAnimation(this);
                            IManagerApplication.RootApplication.progressOFF();
                        }
                        else
                        {
                            Intent activity = new Intent(this, typeof(Parent_Activity.ParentMainActivity));
                            StartActivity(activity);
                            IManagerApplication.RootApplication.StartIntentAnimation(this);
                            IManagerApplication.RootApplication.progressOFF();
                            Finish();
                        }
                    }
                    else if (LoginACK.AccountType == AccountType.TEACHER)
                    {
                        // Teachers receive the academy id as an extra and this activity finishes.
                        Intent activity = new Intent(this, typeof(Teacher_Activity.TeacherMainActivity));
                        activity.PutExtra("AcademyUid", LoginACK.AcademyUid);
                        StartActivity(activity);
                        IManagerApplication.RootApplication.StartIntentAnimation(this);
                        IManagerApplication.RootApplication.progressOFF();
                        Finish();
                    }
                }
                else
                {
                    IManagerApplication.RootApplication.progressOFF();
                    Intent activity = new Intent(this, typeof(DialogActivity.CommonDialogActivity));
                    activity.PutExtra("Title", "로그인");
                    activity.PutExtra("Message", SEnum.ErrorTypeToString(LoginACK.Result));
                    // Request code 0 makes OnActivityResult rebuild the timer once the error
                    // dialog returns.
                    StartActivityForResult(activity, 0);
                }
            }
        }

        PAS_GET_USER_CHILD_ACK ParentMainDataCheckTask()
        {
            return PacketManager.ParentChildInfo();
        }

        /// <summary>
        /// The password is sent as Base64 of its UTF-8 bytes, the same form JoinActivity.Join sends
        /// at sign-up. The result is also stored in LoginACK, which Login reads.
        /// </summary>
        PAS_LOGIN_ACK LoginStart()
        {
            var bPassword = System.Text.Encoding.UTF8.GetBytes(EditTextPassword.Text);
            string base64Password = System.Convert.ToBase64String(bPassword);

            LoginACK = PacketManager.Login(EditTextID.Text, base64Password);

            return LoginACK;
        }

        bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email,
                        @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
        }

        /// <summary>
        /// Only the checked image is loaded here; when auto-login is off, the image keeps whatever
        /// the layout defines.
        /// </summary>
        void UpdateUI()
        {
            Glide.With(this).Load(Resource.Drawable.login_logo).Into(ImageViewLogo);
            EditTextID.Text = AutoLoginID;
            if (IsAutoLogin)
            {
                Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_yes).Into(ImageViewAutoLoginCheck);
            }
        }

        private void ButtonAutoLogin_Click(object sender, EventArgs e)
        {
            if (IsAutoLogin == false)
            {
                IsAutoLogin = true;
                Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_yes).Into(ImageViewAutoLoginCheck);
            }
            else if (IsAutoLogin == true)
            {
                IsAutoLogin = false;
                Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_no).Into(ImageViewAutoLoginCheck);
            }
        }

        /// <summary>
        /// Code 0 comes back from the login error dialog: the old timer reference is dropped, and
        /// InitSetting creates a new one and reloads the stored ID and password. Code 1 comes from
        /// JoinActivity, and only Result.Ok produces the join-complete toast.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case 0:
                    if(LoginTimer != null)
                    {
                        LoginTimer = null;
                    }
                    InitSetting();
                    break;
                case 1:
                    if (resultCode == Result.Ok)
                        IManagerApplication.RootApplication.ShowToast(this, "회원가입이 완료되었습니다 :)\n로그인 해주세요");
                    break;
            }
        }
    }
}
