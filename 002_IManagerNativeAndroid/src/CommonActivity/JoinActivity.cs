/*
 * Collects sign-up details, lets the user pick a parent (AccountType.NORMAL) or teacher account,
 * and submits them to the server through PacketManager. The email must first pass a server
 * duplicate check, which sets IsIDCheck, and any edit to the email clears that flag, so a changed
 * address must be checked again. ButtonJoin_Click validates the form locally and then
 * JoinStartTask runs the blocking PacketManager.Join call on a worker thread behind a progress
 * dialog. On success the activity returns Result.Ok to its caller and closes; on failure it shows
 * the server's error text as a toast.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using CommonData;
using CommonData.Packet;
using IManager_Native;
using IManager_Native.Droid.Utill;
using IManager_Native.Manager;
using Java.Lang;
using System.Threading.Tasks;

namespace IManager_Native.Droid.CommonActivity
{
    /// <summary>
    /// Listing these changes in ConfigurationChanges stops Android from recreating the activity on
    /// rotation or keyboard changes, so field state such as IsIDCheck and IsCheckProvision survives
    /// them.
    /// </summary>
    [Activity(Label = "아이 매니저", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class JoinActivity : AppCompatActivity
    {
        ImageView ImageViewParentCheck;
        ImageView ImageViewTeacherCheck;
        Button ButtonParent;
        Button ButtonTeacher;

        EditText EditTextName;
        EditText EditTextEmail;
        Button ButtonCheckID;
        EditText EditTextPassword;
        TextView TextViewCheckPassword;
        EditText EditTextPasswordCheck;
        EditText EditTextPhone;
        Button ButtonCheckPhone;
        EditText EditTextPin;
        Button ButtonCheckPin;

        /// <summary>
        /// Terms-consent state, flipped by ButtonCheckProvision_Click and required by
        /// ButtonJoin_Click before any request is sent.
        /// </summary>
        bool IsCheckProvision = false;
        ImageView ImageViewCheckProvision;
        Button ButtonCheckProvision;
        Button ButtonShowMeTheProvision;

        View IncludeCommonMain;
        ImageView ImageViewCommonTitle;
        ImageView ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;
        Button ButtonJoin;

        InputMethodManager EditTextInputManager;

        /// <summary>
        /// Becomes true only when the server reports the email as available in CheckSameIDTask; a
        /// failed check or any edit of the email text sets it back to false.
        /// </summary>
        bool IsIDCheck = false;
        /// <summary>
        /// Starts as NORMAL to match the parent radio image that InitView draws as selected.
        /// </summary>
        AccountType JoinAccountType = AccountType.NORMAL;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Android only accepts window feature requests before content is added, so this has to
            // come before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.Join);
            
            // InitView must run first because UpdateDefaultUI writes to views that InitView and
            // InitTopLayout look up.
            InitView();
            UpdateDefaultUI();
        }

        void InitView()
        {
            // Runs before the rest because ImageViewLeft, which is made focusable below, is
            // assigned inside InitTopLayout.
            InitTopLayout();

            ImageViewParentCheck = FindViewById<ImageView>(Resource.Id.join_ImageViewParentCheck);
            ImageViewTeacherCheck = FindViewById<ImageView>(Resource.Id.join_ImageViewTeacherCheck);
            ButtonParent = FindViewById<Button>(Resource.Id.join_ButtonParent);
            ButtonTeacher = FindViewById<Button>(Resource.Id.join_ButtonTeacher);

            EditTextName = FindViewById<EditText>(Resource.Id.join_EditTextName);
            EditTextEmail = FindViewById<EditText>(Resource.Id.join_EditTextEmail);
            ButtonCheckID = FindViewById<Button>(Resource.Id.join_ButtonCheckID);
            EditTextPassword = FindViewById<EditText>(Resource.Id.join_EditTextPassword);
            TextViewCheckPassword = FindViewById<TextView>(Resource.Id.join_TextViewCheckPassword);
            EditTextPasswordCheck = FindViewById<EditText>(Resource.Id.join_EditTextPasswordCheck);
            EditTextPhone = FindViewById<EditText>(Resource.Id.join_EditTextPhoneNumber);
            ButtonCheckPhone = FindViewById<Button>(Resource.Id.join_ButtonPhoneNumberCheck);
            EditTextPin = FindViewById<EditText>(Resource.Id.join_EditTextPin);
            ButtonCheckPin = FindViewById<Button>(Resource.Id.join_ButtonPinCheck);

            ButtonCheckProvision = FindViewById<Button>(Resource.Id.joon_ButtonCheckProvision);
            ButtonShowMeTheProvision = FindViewById<Button>(Resource.Id.join_ButtonShowMeTheProvision);
            ImageViewCheckProvision = FindViewById<ImageView>(Resource.Id.join_ImageViewCheckProvision);

            ButtonJoin = FindViewById<Button>(Resource.Id.join_ButtonJoin);

            ImageViewLeft.Focusable = true;
            ImageViewLeft.FocusableInTouchMode = true;
            
            EditTextPassword.TextChanged += delegate (object sender, TextChangedEventArgs e)
            {
                CheckPasswordLength(sender, e, "Password");
            };

            EditTextPasswordCheck.TextChanged += delegate (object sender, TextChangedEventArgs e)
            {
                CheckPasswordLength(sender, e, "Check");
            };

            // Any edit to the email invalidates an earlier successful duplicate check.
            EditTextEmail.TextChanged += delegate { IsIDCheck = false; };

            EditTextInputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);

            // Initial radio images match the default NORMAL account type; SkipMemoryCacheOf(true)
            // tells Glide not to reuse or store these images in its memory cache.
            Glide.With(this).Load(Resource.Drawable.menu_common_radio_yes).
                Apply(RequestOptions.SkipMemoryCacheOf(true)).Into(ImageViewParentCheck);
            Glide.With(this).Load(Resource.Drawable.menu_common_radio_no).
                Apply(RequestOptions.SkipMemoryCacheOf(true)).Into(ImageViewTeacherCheck);

            ButtonJoin.Click += ButtonJoin_Click;
            ButtonCheckID.Click += ButtonCheckID_Click;
            ButtonCheckPhone.Click += ButtonCheckPhone_Click;
            ButtonCheckPin.Click += ButtonCheckPin_Click;
            ButtonCheckProvision.Click += ButtonCheckProvision_Click;
            ButtonShowMeTheProvision.Click += ButtonShowMeTheProvision_Click;
            // Both buttons share CheckIDType and pass "P" or "T" to pick the account type.
            ButtonParent.Click += (sender, e) => CheckIDType(sender, e, "P");
            ButtonTeacher.Click += (sender, e) => CheckIDType(sender, e, "T");
        }
        void CheckPasswordLength(object sender, TextChangedEventArgs e, string type)
        {

            switch (type)
            {
                case "Password":
                    break;
                case "Check":
                    break;
            }
        }

        private void ButtonShowMeTheProvision_Click(object sender, EventArgs e)
        {
            Intent activity = new Intent(this, typeof(ProvisionActivity));
            StartActivity(activity);
            IManagerApplication.RootApplication.StartIntentAnimation(this);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure shows a toast and stops: duplicate
        /// check, then password length, match and phone, then consent. For example a matching
        /// five-character password such as "abc12" fails at the length check. The PIN field is
        /// never validated here and may be empty.
        /// </summary>
        void ButtonJoin_Click(object sender, EventArgs e)
        {
            if(!IsIDCheck)
            {
                IManagerApplication.RootApplication.ShowToast(this, "아이디 중복확인을 해주세요 :)");
                return;
            }

            if(EditTextPassword.Text.Length < 6)
            {
                IManagerApplication.RootApplication.ShowToast(this, "비밀번호길이가 짧습니다 :(");
                return;
            }

            // string.Equals is ordinal and case-sensitive, so "Abc123" and "abc123" do not match.
            if(!EditTextPassword.Text.Equals(EditTextPasswordCheck.Text))
            {
                IManagerApplication.RootApplication.ShowToast(this, "비밀번호가 일치하지 않습니다 :(");
                return;
            }

            // The phone number is only checked for being non-empty, not for its format.
            if(string.IsNullOrEmpty(EditTextPhone.Text))
            {
                IManagerApplication.RootApplication.ShowToast(this, "휴대폰 번호를 입력해주세요 :)");
                return;
            }

            if(!IsCheckProvision)
            {
                IManagerApplication.RootApplication.ShowToast(this, "약관에 동의해주세요 :)");
                return;
            }
            
            JoinStartTask();
        }

        /// <summary>
        /// The field texts are copied into locals on the UI thread so the worker thread never
        /// touches the views; after the await the code continues on the UI thread, where it can
        /// close the progress dialog and finish the activity.
        /// </summary>
        async void JoinStartTask()
        {
            IManagerApplication.RootApplication.ProgressStart(this, "잠시만 기다려주세요");

            string email = EditTextEmail.Text, password = EditTextPassword.Text, phone = EditTextPhone.Text, pin = EditTextPin.Text;
            PAS_CREATE_ACCOUNT_ACK packet = await Task.Run(() => Join(email, password, phone, pin));

            // The progress dialog is closed before branching, so it goes away on success and on
            // failure alike.
            IManagerApplication.RootApplication.progressOFF();

            if (packet.Result == ErrorType.SUCCESS)
            {
                // SetResult must come before Finish so the caller receives Result.Ok;
                // LoginActivity shows its join-complete toast for request code 1 on that result.
                SetResult(Result.Ok);
                this.Finish();
                IManagerApplication.RootApplication.FinishAnimation(this);
            }
            else
            {
                IManagerApplication.RootApplication.ShowToast(this, SEnum.ErrorTypeToString(packet.Result));
            }
        }

        /// <summary>
        /// Runs on the worker thread. The password is sent as Base64 of its UTF-8 bytes, e.g.
        /// "abc123" becomes "YWJjMTIz", which is the same encoding LoginActivity.LoginStart uses.
        /// The account type is read from JoinAccountType when the call is made.
        /// </summary>
        PAS_CREATE_ACCOUNT_ACK Join(string email, string password, string phone, string pin)
        {
            var bPassword = System.Text.Encoding.UTF8.GetBytes(password);
            string base64Password = System.Convert.ToBase64String(bPassword);

            return PacketManager.Join(email, base64Password, phone, pin, JoinAccountType);
        }

        /// <summary>
        /// Pulls the shared header's child views through InitCommonView and hides the header image
        /// so the text title set in UpdateDefaultUI is shown.
        /// </summary>
        void InitTopLayout()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.join_IncludeCommonMainTitle);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            ImageViewCommonTitle.Visibility = Android.Views.ViewStates.Gone;

            ButtonLeft.Click += ButtonLeft_Click;
        }

        private void ButtonLeft_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Closes without calling SetResult, so the caller receives Android's default cancelled
        /// result and shows no join toast.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            IManagerApplication.RootApplication.FinishAnimation(this);
        }

        /// <summary>
        /// Toggles consent and swaps the check image to match; the else-if branch is reached
        /// whenever the flag was true.
        /// </summary>
        private void ButtonCheckProvision_Click(object sender, EventArgs e)
        {
            if(IsCheckProvision == false)
            {
                IsCheckProvision = true;
                Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_yes).Into(ImageViewCheckProvision);
            }
            else if((IsCheckProvision == true))
            {
                IsCheckProvision = false;
                Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_no).Into(ImageViewCheckProvision);
            }
        }

        private void ButtonCheckPin_Click(object sender, EventArgs e)
        {
        }

        private void ButtonCheckPhone_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// An empty email is ignored silently, with no toast and no request.
        /// </summary>
        private void ButtonCheckID_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(EditTextEmail.Text))
            {                
                CheckSameIDTask();
            }
        }
        
        /// <summary>
        /// Performs the only update that can set IsIDCheck to true: a SUCCESS reply means the
        /// address is available, and any other result counts as unavailable.
        /// </summary>
        async void CheckSameIDTask()
        {
            IManagerApplication.RootApplication.ProgressStart(this, "잠시만 기다려주세요");

            PAS_CHECK_EMAIL_ACK packet = await Task.Run(() => CheckID());

            IManagerApplication.RootApplication.progressOFF();

            if (packet.Result == ErrorType.SUCCESS)
            {
                IsIDCheck = true;
                IManagerApplication.RootApplication.ShowToast(this, "사용가능한 아이디 입니다");
            }
            else
            {
                IsIDCheck = false;
                IManagerApplication.RootApplication.ShowToast(this, "아이디를 다시 확인해 주세요");
            }
        }

        PAS_CHECK_EMAIL_ACK CheckID()
        {
            return PacketManager.CheckID(EditTextEmail.Text);
        }

        /// <summary>
        /// The "\n" splits each button label over two lines; string.Format with no arguments
        /// returns the text as written.
        /// </summary>
        void UpdateDefaultUI()
        {
            ButtonCheckID.Text = string.Format("중복\n체크");
            ButtonCheckPhone.Text = string.Format("인증\n요청");
            ButtonCheckPin.Text = string.Format("인증\n확인");
            TextViewCheckPassword.Text = string.Format("비밀번호\n확인");

            TextViewCommonTitle.Text = "회원가입";
            Glide.With(this).Load(Resource.Drawable.menu_common_back_btn).Into(ImageViewLeft);

            Glide.With(this).Load(Resource.Drawable.menu_common_join_radio_no).Into(ImageViewCheckProvision);
        }

        /// <summary>
        /// "P" selects NORMAL and "T" selects TEACHER, and each case swaps the two radio images so
        /// exactly one shows as selected. Any other tag leaves the type and the images unchanged.
        /// </summary>
        void CheckIDType(object sender, EventArgs e, string type)
        {
            switch (type)
            {
                case "P":
                    JoinAccountType = AccountType.NORMAL;
                    Glide.With(this).Load(Resource.Drawable.menu_common_radio_yes).Into(ImageViewParentCheck);
                    Glide.With(this).Load(Resource.Drawable.menu_common_radio_no).Into(ImageViewTeacherCheck);
                    break;
                case "T":
                    JoinAccountType = AccountType.TEACHER;
                    Glide.With(this).Load(Resource.Drawable.menu_common_radio_yes).Into(ImageViewTeacherCheck);
                    Glide.With(this).Load(Resource.Drawable.menu_common_radio_no).Into(ImageViewParentCheck);
                    break;
            }
        }
    }
}
