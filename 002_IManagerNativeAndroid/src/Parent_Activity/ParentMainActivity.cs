/*
 * Parent home screen that loads the signed-in parent's children from the server and shows them in
 * one of three ways: a card for a single child, a paged ViewPager with dot indicators for several
 * children, or a waiting animation when none are registered. InitSetting fetches on a background
 * task, reformats each child's phone numbers into MobileChildData entries, then binds views with
 * InitView and draws with UpdateViewPager, in that order. ListChildData is the state every handler
 * reads, and GetViewPagerPosition picks which child the call buttons and info texts use.
 * Confirmation dialogs return through OnActivityResult by request code, where child states are
 * changed locally, reported with PacketManager.UpdateChildState and redrawn. Incoming messages
 * reach the public UpdateViewPagerData and UpdateChildData methods, and the static Parent property
 * and IManagerApplication.ParentMainActivity expose the live instance.
 */
using System;
using System.Collections.Generic;
namespace IManager_Native.Droid.Parent_Activity
{
    using Android;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Support.V4.App;
    using Android.Support.V4.Content;
    using Android.Support.V4.View;
    using Android.Support.V7.App;
    using Android.Text;
    using Android.Text.Style;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using CommonData;
    using CommonData.Data;
    using CommonData.Packet;
    using Com.Airbnb.Lottie;
    using Java.Lang;
    using IManager_Native.Data;
    using IManager_Native.Droid.CustomLayout.CustomLayoutUtill;
    using IManager_Native.Droid.DialogActivity;
    using IManager_Native.Droid.Parent_Activity.ParentMainActivityResources;
    using IManager_Native.Droid.Utill;
    using IManager_Native.Manager;
    using Newtonsoft.Json;
    using Square.OkHttp3;
    using Bumptech.Glide;
    using Android.Net;
    using Android.Util;
    using Environment = System.Environment;
    using Bumptech.Glide.Request;
    using IManager_Native.Utill;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Locked to portrait, and orientation, screen-size and keyboard changes are declared as
    /// handled, so such changes do not recreate the activity and the loaded child list is not
    /// thrown away.
    /// </summary>
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ParentMainActivity : AppCompatActivity, ViewPager.IOnPageChangeListener
    {
        private RelativeLayout RelativeLayoutTopParent;

        private View IncludeTopViewPager;
        private ViewPager ViewPagerChild;

        private RelativeLayout RelativeLayoutChildOnlyOne;

        private RelativeLayout RelativeLayoutIndicatorParent;
        /// <summary>
        /// Rebuilt from scratch on every SetIndicator call, one entry per child, in page order.
        /// </summary>
        private List<CircleViewUtill> ListCircleIndicator;

        private View IncludeCommonMain;
        private ImageView ImageViewCommonTitle;
        private ImageView ImageViewLeft;
        private Button ButtonLeft;
        private TextView TextViewCommonTitle;

        private RelativeLayout RelativeLayoutSoloChangeStateParent;
        private RelativeLayout RelativeLayoutSoloUpdateParent;
        private TextView TextViewSoloUpdate;
        private Button ButtonSoloGotoSchool;
        private Button ButtonSoloNotGotoSchool;


        private RelativeLayout RelativeLayoutSoloGotoSchoolParent;
        private RelativeLayout RelativeLayoutSoloNotGotoSchoolParent;

        private RelativeLayout RelativeLayoutSoloBottomParent;
        private ImageView ImageViewSoloChildPhotoDefault;
        private ImageView ImageViewSoloChildPhoto;
        private TextView TextViewSoloChildNameTitle;
        private TextView TextViewSoloSchoolNameTitle;

        private LottieAnimationView LottieViewSoloChildState;
        private TextView TextViewSoloToday;
        private TextView TextViewSoloChildStateMessage;

        private ScrollView ScrollViewMain;
        private View IncludeMenu;
        private Button ButtonMenuClose;
        private RelativeLayout RelativeLayoutMenuParent;

        private RelativeLayout RelativeLayoutChildManager;
        private TextView TextViewChildManager;
        private RelativeLayout RelativeLayoutLogout;
        private TextView TextViewLogout;

        /// <summary>
        /// Latest server reply for the child list; it is null when the fetch returned nothing, and
        /// callers then treat the result as ErrorType.Unknown.
        /// </summary>
        private PAS_GET_USER_CHILD_ACK ParentACK;
        /// <summary>
        /// Shared child list for all handlers. Each successful fetch replaces it with a new list
        /// rather than editing it, and index 0 is the child used by the single-child card.
        /// </summary>
        private List<MobileChildData> ListChildData = new List<MobileChildData>();

        private TextView TextViewBus;
        private TextView TextViewTeacher;

        /// <summary>
        /// Time in milliseconds of the last back press that showed the exit toast; 0 until the
        /// first press.
        /// </summary>
        private long BackKeyPressedTime;

        /// <summary>
        /// Set in OnCreate and cleared in OnDestroy, so other code can reach the running instance
        /// only while it is alive.
        /// </summary>
        public static ParentMainActivity Parent { get; set; }

        private RelativeLayout RelativeLayoutBusInfoParent;
        private RelativeLayout RelativeLayoutDirectorParent;

        private Button ButtonCallBus;
        private Button ButtonCallTeacher;
        /// <summary>
        /// Index of the child currently selected in the pager. It starts at 0, is set by
        /// OnPageSelected, and is reset to 0 by UpdateViewPager when the list shrinks below it.
        /// </summary>
        private int GetViewPagerPosition;

        private RelativeLayout RelativeLayoutChildWaitParent;
        private LottieAnimationView LottieViewWait;
        private TextView TextViewChildWaitTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The no-title feature must be requested before SetContentView; Android rejects window
            // features requested after content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            
            SetContentView(Resource.Layout.parentMainLayout);
            // Published before InitSetting starts so the instance is reachable while the
            // asynchronous load is still running.
            Parent = this;

            // InitSetting is async void, so OnCreate returns before the child data arrives and the
            // views are populated later.
            InitSetting();
        }

        /// <summary>
        /// Shows a progress dialog, runs the blocking fetch on the thread pool, and continues after
        /// the await to build ListChildData and draw. Any result other than Success leaves the list
        /// empty, so UpdateViewPager(0) then shows the waiting screen.
        /// </summary>
        private async void InitSetting()
        {
            IManagerApplication.RootApplication.ProgressStart(this, "잠시만 기다려주세요");
            PacketManager.SendToken(1);
            ParentACK = await Task.Run(() => ParentMainDataCheckTask());

            // A null reply is mapped to Unknown so that a failed fetch follows the same path as an
            // error code instead of being dereferenced.
            ErrorType result = ParentACK == null ? ErrorType.Unknown : ParentACK.Result;

            if (result == ErrorType.Success)
            {
                // A fresh list is created so that earlier entries never mix with the new server
                // data.
                ListChildData = new List<MobileChildData>();
                // One MobileChildData is built per server child, in server order, which becomes
                // the pager page order.
                foreach (var data in ParentACK.ListChild)
                {
                    MobileChildData mobileChild = new MobileChildData();
                    mobileChild.ChildData.TodayState = ChildCheckState.None;
                    mobileChild.IsChecked = false;

                    //전화번호 기호 삽입
                    data.Academy.Phone = ConvertPhoneNumberFormat.ConvertFormat(data.Academy.Phone);
                    // Numbers are rewritten in place on the server object, so every later read,
                    // including Call, sees the converted form. Call removes "." characters again
                    // before dialing.
                    data.DriverPhone = ConvertPhoneNumberFormat.ConvertFormat(data.DriverPhone);
                    data.FatherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.FatherPhone);
                    data.MotherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.MotherPhone);
                    data.ClassInfo.TeacherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.ClassInfo.TeacherPhone);

                    // The server object is stored as the child's data, so from here on the child's
                    // fields, including TodayState, are those that came from the server.
                    mobileChild.ChildData = data;

                    ListChildData.Add(mobileChild);
                }
            }

            // InitView must run before UpdateViewPager, because UpdateViewPager writes to the view
            // fields that InitView looks up.
            InitView();
            UpdateViewPager(0);
            // The progress dialog is closed only after drawing, whether the fetch succeeded or
            // not.
            IManagerApplication.RootApplication.progressOFF();

            // The application-wide reference is set only once loading has finished, unlike Parent,
            // which is set in OnCreate.
            IManagerApplication.ParentMainActivity = this;
        }


        /// <summary>
        /// Blocking network call; it is only ever invoked through Task.Run so that it stays off the
        /// UI thread.
        /// </summary>
        private PAS_GET_USER_CHILD_ACK ParentMainDataCheckTask()
        {
            return PacketManager.ParentChildInfo();
        }

        /// <summary>
        /// Resolves the header, pager, wait and info views, then runs the sub-initialisers and
        /// attaches the call handlers. The pager-area views are searched inside the included
        /// layout, not the whole window.
        /// </summary>
        private void InitView()
        {
            //상단 부모님 날씨 정보
            RelativeLayoutTopParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutTopParent);


            // 아이 목록보여주는 ViewPager
            IncludeTopViewPager = FindViewById<View>(Resource.Id.IncludeTopViewPager);

            ViewPagerChild = IncludeTopViewPager.FindViewById<ViewPager>(Resource.Id.viewPagerChild);

            RelativeLayoutChildOnlyOne = IncludeTopViewPager.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChildOnlyOne);

            RelativeLayoutIndicatorParent = IncludeTopViewPager.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutIndicatorParent);

            RelativeLayoutChildWaitParent = IncludeTopViewPager.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChildWaitParent);
            LottieViewWait = IncludeTopViewPager.FindViewById<LottieAnimationView>(Resource.Id.LottieViewWait);
            TextViewChildWaitTitle = IncludeTopViewPager.FindViewById<TextView>(Resource.Id.TextViewChildWaitTitle);

            // Turns off the edge glow when the pager is scrolled past its first or last page.
            ViewPagerChild.OverScrollMode = OverScrollMode.Never;

            RelativeLayoutBusInfoParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutBusInfoParent);
            RelativeLayoutDirectorParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutDirectorParent);

            TextViewBus = FindViewById<TextView>(Resource.Id.TextViewBus);
            TextViewTeacher = FindViewById<TextView>(Resource.Id.TextViewTeacher);
            ButtonCallBus = FindViewById<Button>(Resource.Id.ButtonCallBus);
            ButtonCallTeacher = FindViewById<Button>(Resource.Id.ButtonCallTeacher);

            InitCommonTopLayout();
            InitSoloLayout();
            InitMenu();

            // Each lambda passes a fixed type string that tells Call which number to dial.
            ButtonCallBus.Click += (sender, e) => { Call(sender, e, "Bus"); };
            ButtonCallTeacher.Click += (sender, e) => { Call(sender, e, "Teacher"); };
        }

        /// <summary>
        /// Dials a number for the child at GetViewPagerPosition. "Bus" uses DriverPhone and
        /// "Teacher" uses Academy.Phone. Any other type string does nothing, and an empty list only
        /// shows a toast.
        /// </summary>
        private void Call(object sender, EventArgs e , string type)
        {
            if (ListChildData.Count != 0)
            {
                // From Lollipop on, the CALL_PHONE grant is checked before dialing; older versions
                // go straight to the same switch in the else branch.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Android.Content.PM.Permission permission = ContextCompat.CheckSelfPermission(this, Manifest.Permission.CallPhone);

                    // Without the grant, a permission request is shown and this tap is dropped, so
                    // the user has to press the button again after granting.
                    if (permission != Android.Content.PM.Permission.Granted)
                    {
                        ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.CallPhone }, 0);
                        return;
                    }

                    switch (type)
                    {
                        case "Bus":
                            // Dots are stripped before the number is put into a tel: URI; for
                            // example "010.1234.5678" becomes "tel:01012345678". ActionCall places
                            // the call directly instead of opening the dialer.
                            string stringUriBus = string.Format("tel:{0}", ListChildData[GetViewPagerPosition].ChildData.DriverPhone.Replace(".",""));
                            Android.Net.Uri uriBus = Android.Net.Uri.Parse(stringUriBus);
                            Intent busIntent = new Intent(Intent.ActionCall, uriBus);
                            StartActivity(busIntent);
                            break;
                        case "Teacher":
                            // The teacher button dials the academy's phone, not
                            // ClassInfo.TeacherPhone.
                            string stringTeacher = string.Format("tel:{0}", ListChildData[GetViewPagerPosition].ChildData.Academy.Phone.Replace(".", ""));
                            Android.Net.Uri uriTeacher = Android.Net.Uri.Parse(stringTeacher);
                            Intent teacherIntent = new Intent(Intent.ActionCall, uriTeacher);
                            StartActivity(teacherIntent);
                            break;
                    }
                }
                else
                {
                    // Same dialing as the branch above, without a permission check.
                    switch (type)
                    {
                        case "Bus":
                            string stringUriBus = string.Format("tel:{0}", ListChildData[GetViewPagerPosition].ChildData.DriverPhone.Replace(".", ""));
                            Android.Net.Uri uriBus = Android.Net.Uri.Parse(stringUriBus);
                            Intent busIntent = new Intent(Intent.ActionCall, uriBus);
                            StartActivity(busIntent);
                            break;
                        case "Teacher":
                            string stringTeacher = string.Format("tel:{0}", ListChildData[GetViewPagerPosition].ChildData.Academy.Phone.Replace(".", ""));
                            Android.Net.Uri uriTeacher = Android.Net.Uri.Parse(stringTeacher);
                            Intent teacherIntent = new Intent(Intent.ActionCall, uriTeacher);
                            StartActivity(teacherIntent);
                            break;
                    }
                }
            }
            else
            {
                // Shown when no child has been registered yet, since there is no number to dial.
                IManagerApplication.RootApplication.ShowToast(this, "아이가 등록되지 않았어요");
            }
        }

        /// <summary>
        /// Binds the slide-in menu, sets its labels and wires its handlers. The menu starts
        /// invisible and becomes visible the first time UpdateMenu is called with true.
        /// </summary>
        private void InitMenu()
        {
            IncludeMenu = FindViewById<View>(Resource.Id.IncludeMenu);

            ButtonMenuClose = IncludeMenu.FindViewById<Button>(Resource.Id.ButtonMenuClose);
            RelativeLayoutMenuParent = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutMenuParent);
            // Hidden at start; it is revealed only by the header's left button through
            // UpdateMenu(true).
            IncludeMenu.Visibility = ViewStates.Invisible;

            RelativeLayoutChildManager = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChildManager);
            TextViewChildManager = IncludeMenu.FindViewById<TextView>(Resource.Id.TextViewChildManager);

            RelativeLayoutLogout = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutLogout);
            TextViewLogout = IncludeMenu.FindViewById<TextView>(Resource.Id.TextViewLogout);

            TextViewChildManager.Text = "아이관리";
            TextViewLogout.Text = "로그아웃";

            ButtonMenuClose.Click += (sender, e) => { UpdateMenu(sender, e, false); };
            // Tapping the menu's background closes it just like the close button does.
            RelativeLayoutMenuParent.Click += (sender, e) => { UpdateMenu(sender, e, false); };

            RelativeLayoutChildManager.Click += RelativeLayoutChildManager_Click;
            RelativeLayoutLogout.Click += RelativeLayoutLogout_Click;
        }

        /// <summary>
        /// Slides the menu away, then asks for confirmation; the answer returns to OnActivityResult
        /// with request code 0, where a positive reply logs out.
        /// </summary>
        private void RelativeLayoutLogout_Click(object sender, EventArgs e)
        {
            //+로그아웃
            IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();
            Intent intent = new Intent(this, typeof(CommonDialogActivity));
            intent.PutExtra("Title", "로그아웃");
            intent.PutExtra("Message", "정말 로그아웃 하시겠어요?");

            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Opens child management with the current list serialized to JSON, or shows an information
        /// dialog when no child is registered yet.
        /// </summary>
        private void RelativeLayoutChildManager_Click(object sender, EventArgs e)
        {
            if (ListChildData.Count != 0)
            {
                // Newtonsoft serializes the whole list, including the reformatted phone numbers
                // and each entry's IsChecked flag.
                string stringChildData = JsonConvert.SerializeObject(ListChildData);

                IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();
                Intent intent = new Intent(this, typeof(ChildManagementActivity));
                intent.PutExtra("DummyData", stringChildData);
                // Request code 5: if the screen returns OK with UpdateList set to true, the list
                // is fetched again.
                StartActivityForResult(intent, 5);
                IManagerApplication.RootApplication.StartIntentAnimation(this);
            }
            else
            {
                Intent dialogIntent = new Intent(this, typeof(CommonDialogActivity));
                dialogIntent.PutExtra("Title", "등록 대기");
                dialogIntent.PutExtra("Message", "아직 아이가 등록 대기 상태입니다");
                // Started without a request code because there is no result to handle.
                StartActivity(dialogIntent);
            }
        }

        /// <summary>
        /// Opens or closes the menu by animating its horizontal offset. Closing only moves it off
        /// screen to the left; opening moves it back to 0 and makes it visible, which matters for
        /// the first open, when it is still invisible.
        /// </summary>
        private void UpdateMenu(object sender, System.EventArgs e, bool isOpen)
        {
            if (isOpen == false)
            {
                IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();
            }
            else if (isOpen == true)
            {
                IncludeMenu.Animate().TranslationX(0).WithLayer();
                IncludeMenu.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Binds the single-child card. The status panel is hidden until a state is chosen, and the
        /// status text only reacts to taps when UserData.IsAldetra is set.
        /// </summary>
        private void InitSoloLayout()
        {
            ButtonSoloGotoSchool = FindViewById<Button>(Resource.Id.ButtonSoloGotoSchool);
            ButtonSoloNotGotoSchool = FindViewById<Button>(Resource.Id.ButtonSoloNotGotoSchool);
            RelativeLayoutSoloGotoSchoolParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutSoloGotoSchoolParent);
            RelativeLayoutSoloNotGotoSchoolParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutSoloNotGotoSchoolParent);


            RelativeLayoutSoloBottomParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutSoloBottomParent);

            ImageViewSoloChildPhotoDefault = FindViewById<ImageView>(Resource.Id.ImageViewSoloChildPhotoDefault);
            ImageViewSoloChildPhoto = FindViewById<ImageView>(Resource.Id.ImageViewSoloChildPhoto);

            TextViewSoloSchoolNameTitle = FindViewById<TextView>(Resource.Id.TextViewSoloSchoolNameTitle);
            TextViewSoloChildNameTitle = FindViewById<TextView>(Resource.Id.TextViewSoloChildNameTitle);

            LottieViewSoloChildState = FindViewById<LottieAnimationView>(Resource.Id.LottieViewSoloChildState);
           
            TextViewSoloToday = FindViewById<TextView>(Resource.Id.TextViewSoloToday);
            TextViewSoloChildStateMessage = FindViewById<TextView>(Resource.Id.TextViewSoloChildStateMessage);

            RelativeLayoutSoloChangeStateParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutSoloChangeStateParent);
            RelativeLayoutSoloUpdateParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutSoloUpdateParent);
            TextViewSoloUpdate = FindViewById<TextView>(Resource.Id.TextViewSoloUpdate);
            // Hidden so the card starts with the two choice buttons showing instead of a status.
            RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Gone;

            ButtonSoloGotoSchool.Click += ButtonSoloGotoSchool_Click;
            ButtonSoloNotGotoSchool.Click += ButtonSoloNotGotoSchool_Click;
            // The handler is attached only when the flag is true when this runs; setting the flag
            // later does not attach it.
            if(UserData.IsAldetra)
                TextViewSoloUpdate.Click += TextViewSoloUpdate_Click;
        }

        /// <summary>
        /// Moves the single child's state on when the status text is tapped. TeacherOK or ParentOK
        /// goes back to None and shows the choice buttons again. GotoSchool becomes TeacherOK
        /// locally, GotoSchool is reported to the server, and the arrived view is shown. None and
        /// Absence are ignored.
        /// </summary>
        private void TextViewSoloUpdate_Click(object sender, EventArgs e)
        {
            ChildCheckState todayState = ListChildData[0].ChildData.TodayState;

            switch (todayState)
            {
                case ChildCheckState.TeacherOK:
                case ChildCheckState.ParentOK:
                    {
                        // Only the local state is reset here; nothing is sent to the server on
                        // this path.
                        ListChildData[0].ChildData.TodayState = ChildCheckState.None;
                        RelativeLayoutSoloChangeStateParent.Visibility = ViewStates.Visible;
                        RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Gone;
                        TextViewSoloChildStateMessage.Text = "오늘 우리 아이를 등원 시킬까요?";
                        Glide.With(this).Load(Resource.Drawable.GotoSchool).Into(LottieViewSoloChildState);
                        break;
                    }
                case ChildCheckState.GotoSchool:
                    {
                        ListChildData[0].ChildData.TodayState = ChildCheckState.TeacherOK;

                        // The server is told GotoSchool while the local state is already
                        // TeacherOK. For the single child, this is the only place in this class
                        // that reports GotoSchool.
                        PacketManager.UpdateChildState(ListChildData[0].ChildData.ChildUid, ChildCheckState.GotoSchool);
                        RelativeLayoutSoloChangeStateParent.Visibility = ViewStates.Gone;
                        RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Visible;
                        RelativeLayoutSoloUpdateParent.SetBackgroundResource(Resource.Drawable.Rectangle_Green_Round);
                        TextViewSoloChildStateMessage.Text = "아이가 어린이집에 도착하였습니다";
                        TextViewSoloUpdate.Text = "등원 확인";
                        Glide.With(this).Load(Resource.Drawable.NormalSchool).Into(LottieViewSoloChildState);
                        break;
                    }
            }
           
        }
        /// <summary>
        /// Asks for confirmation of an absence. An OK result comes back as request code 2, which
        /// marks the single child absent and reports it.
        /// </summary>
        private void ButtonSoloNotGotoSchool_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ChangeChildStateDialogActivity));
            intent.PutExtra("Title", "아이결석");
            intent.PutExtra("Message", "아이를 결석처리 할까요?");

            StartActivityForResult(intent, 2);
        }

        /// <summary>
        /// Asks for confirmation of going to school. An OK result comes back as request code 1,
        /// which changes only the local state and redraws the card.
        /// </summary>
        private void ButtonSoloGotoSchool_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ChangeChildStateDialogActivity));
            intent.PutExtra("Title", "아이등원");
            intent.PutExtra("Message", "아이를 어린이집으로 보낼까요?");

            StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Sets up the shared header: the logo image replaces the text title, the menu icon goes on
        /// the left, and the left button opens the menu.
        /// </summary>
        private void InitCommonTopLayout()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.IncludeCommonMain);

            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            // The text title is hidden because the header shows the logo image in its place.
            TextViewCommonTitle.Visibility = ViewStates.Gone;

            Glide.With(this).Load(Resource.Drawable.IManager).Into(ImageViewCommonTitle);
            Glide.With(this).Load(Resource.Drawable.Menu).Into(ImageViewLeft);

            ButtonLeft.Click += (sender, e) => { UpdateMenu(sender, e, true); };
        }

        /// <summary>
        /// Applies an incoming message to the child states, raises a notification and then
        /// refetches from the server. A message whose title contains the emergency phrase takes the
        /// first branch; any other message is matched to children by name.
        /// </summary>
        public void UpdateViewPagerData(PSA_MESSAGE_NOT pushPacket)
        {
            if(pushPacket.Title.Contains("비상 상황 발생"))
            {
                foreach(var data in ListChildData)
                {
                    // During an emergency, every child currently in GotoSchool is moved to
                    // ParentOK; children in other states are left as they are.
                    if(data.ChildData.TodayState == ChildCheckState.GotoSchool)
                    {
                        data.ChildData.TodayState = ChildCheckState.ParentOK;
                    }
                }

                // The image notification is used only when the packet carries an image address;
                // otherwise a plain title and body notification is shown.
                if (!string.IsNullOrEmpty(pushPacket.ImageUri))
                {
                    IManagerApplication.RootApplication.ShowImageNotification(pushPacket);
                }
                else
                {
                    IManagerApplication.RootApplication.ShowNotification(pushPacket.Title, pushPacket.Body);
                }
            }
            else
            {
                // The body is split on "\n" alone. For example, "A arrived\nB arrived" gives two
                // lines, and each child is matched against them by name.
                List<string> messageLines = pushPacket.Body.Split(new string[] { "\n" }, StringSplitOptions.None).ToList();

                int result = 0;
                int childIndex = 0;

                foreach (var target in ListChildData)
                {
                    // Find returns the first line containing the child's name, or null if there is
                    // none. Matching uses Contains, so a name that appears inside a longer name
                    // also matches.
                    string data = messageLines.Find(t => t.Contains(target.ChildData.Name));
                    if (!string.IsNullOrEmpty(data))
                    {
                        childIndex = ListChildData.IndexOf(target);
                        // A child recorded as absent who is named in the message is set to
                        // ParentOK and triggers the fixed emergency image notification. The loop
                        // then stops, so later children are not checked.
                        if (ListChildData[childIndex].ChildData.TodayState == ChildCheckState.Absence)
                        {
                            ListChildData[childIndex].ChildData.TodayState = ChildCheckState.ParentOK;
                            PSA_MESSAGE_NOT emergencyPacket = new PSA_MESSAGE_NOT();
                            emergencyPacket.Title = "비상 상황 발생";
                            emergencyPacket.Body = "출결 오류 사고가 발생했습니다. 원에 문의 바랍니다.";
                            emergencyPacket.ImageUri = "https://cdn.pixabay.com/photo/2017/10/17/07/51/siren-2859791_960_720.png";
                            emergencyPacket.UseImage = true;
                            IManagerApplication.RootApplication.ShowImageNotification(emergencyPacket);
                            break;
                        }
                        else
                            ListChildData[childIndex].ChildData.TodayState = ChildCheckState.TeacherOK;
                        result += 1;
                    }
                }

                // A notification is raised only if at least one child was counted. The state of
                // the last matched child, held in childIndex, chooses which text is shown.
                if (result != 0)
                {
                    if (ListChildData[childIndex].ChildData.TodayState == ChildCheckState.Absence)
                    {
                        IManagerApplication.RootApplication.ShowNotification("등원확인", "선생님이 아이를 결석처리를 하였습니다");
                    }
                    else
                    {
                        IManagerApplication.RootApplication.ShowNotification(pushPacket.Title, pushPacket.Body);
                    }
                }
            }

            // The refresh is posted to the UI thread. Because UpdateServerData replaces
            // ListChildData with server data, the states set above last only until that fetch
            // completes.
            RunOnUiThread(() => { UpdateServerData(); });
        }

        /// <summary>
        /// Refetches the child list without a progress dialog. On success it rebuilds ListChildData
        /// in the same way as InitSetting; on failure the old list is kept. It redraws in both
        /// cases.
        /// </summary>
        private async void UpdateServerData()
        {
            ParentACK = await Task.Run(()=> ParentMainDataCheckTask());

            ErrorType result = ParentACK == null ? ErrorType.Unknown : ParentACK.Result;
            if(result == ErrorType.Success)
            {
                ListChildData = new List<MobileChildData>();
                foreach (var data in ParentACK.ListChild)
                {
                    MobileChildData mobileChild = new MobileChildData();
                    mobileChild.ChildData.TodayState = ChildCheckState.None;
                    mobileChild.IsChecked = false;

                    //전화번호 기호 삽입
                    data.Academy.Phone = ConvertPhoneNumberFormat.ConvertFormat(data.Academy.Phone);
                    data.DriverPhone = ConvertPhoneNumberFormat.ConvertFormat(data.DriverPhone);
                    data.FatherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.FatherPhone);
                    data.MotherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.MotherPhone);
                    data.ClassInfo.TeacherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.ClassInfo.TeacherPhone);

                    mobileChild.ChildData = data;

                    ListChildData.Add(mobileChild);
                }
            }

            // Redraws even after a failed fetch, using whatever list is current.
            UpdateViewPager(0);
        }

        /// <summary>
        /// Chooses and fills the layout for the current list: the waiting screen for 0 children,
        /// the solo card for 1, and the pager for more. position is read only for the photo in the
        /// single-child branch, where the only valid index is 0.
        /// </summary>
        public void UpdateViewPager(int position)
        {
            // Keeps the saved page valid after the list shrinks. For example, if page 2 was
            // selected and the list drops to 2 children, the selection resets to 0.
            if (GetViewPagerPosition >= ListChildData.Count)
            {
                GetViewPagerPosition = 0;
            }

            if (ListChildData.Count != 0)
            {
                // Dots are rebuilt even for one child, which produces a single highlighted dot.
                SetIndicator(GetViewPagerPosition);
                if (ListChildData.Count == 1)
                {
                    RelativeLayoutChildWaitParent.Visibility = ViewStates.Gone;
                    ViewPagerChild.Visibility = ViewStates.Gone;
                    RelativeLayoutChildOnlyOne.Visibility = ViewStates.Visible;

                    // Two lines of text: the academy name, then the class name.
                    string settingString = string.Format("{0}\n{1}", ListChildData[0].ChildData.Academy.Name, ListChildData[0].ChildData.ClassInfo.Name);

                    TextViewSoloSchoolNameTitle.SetTypeface(Typeface.Default, TypefaceStyle.Normal);

                    SpannableString content = new SpannableString(settingString);
                    // Only the academy part is made bold. For an academy name of 4 characters, the
                    // span covers indices 0 to 4 and leaves the newline and class name in the
                    // normal style.
                    content.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, ListChildData[0].ChildData.Academy.Name.Length, SpanTypes.ExclusiveExclusive);
                    TextViewSoloSchoolNameTitle.TextFormatted = content;
                    TextViewSoloSchoolNameTitle.SetText(content, TextView.BufferType.Spannable);

                    TextViewSoloChildNameTitle.Text = ListChildData[0].ChildData.Name;
                    // Shows today's date in the "yyyy년 MM월 dd일" pattern, followed by the weekday
                    // from ConvertDayOfWeek and the 요일 suffix.
                    TextViewSoloToday.Text = string.Format("{0} {1}요일",DateTime.Now.ToString("yyyy년 MM월 dd일"),ConvertDayOfWeek.DayOfWeek(DateTime.Now));

                    // Each redraw puts the card back to the "send today?" prompt whatever
                    // TodayState is; UpdateSoloLayout is what shows the state-specific views.
                    TextViewSoloChildStateMessage.Text = "오늘 우리 아이를 등원 시킬까요?";
                    Glide.With(this).Load(Resource.Drawable.GotoSchool).Into(LottieViewSoloChildState);

                    // With a picture address, Glide loads it with a circle crop into the photo
                    // view; otherwise the default image view is shown instead.
                    if (!string.IsNullOrEmpty(ListChildData[position].ChildData.PictureUri))
                    {
                        ImageViewSoloChildPhotoDefault.Visibility = ViewStates.Gone;
                        ImageViewSoloChildPhoto.Visibility = ViewStates.Visible;
                        Glide.With(this).Load(ListChildData[position].ChildData.PictureUri).Apply(RequestOptions.CircleCropTransform()).Into(ImageViewSoloChildPhoto);
                    }
                    else
                    {
                        ImageViewSoloChildPhotoDefault.Visibility = ViewStates.Visible;
                        ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                        Glide.With(this).Load(Resource.Drawable.DefaultImage).Into(ImageViewSoloChildPhotoDefault);
                    }

                    // The "no driver assigned yet" text appears only when both the car number and
                    // the driver name are empty; if only one is set, the formatted line is used.
                    if (string.IsNullOrEmpty(ListChildData[0].ChildData.CarNumber) && string.IsNullOrEmpty(ListChildData[0].ChildData.DriverName))
                    {
                        TextViewBus.Text = "아직 기사님이 배정되지 않았어요";
                    }
                    else
                    {
                        TextViewBus.Text = string.Format("{0}호차 | {1}기사님", ListChildData[0].ChildData.CarNumber, ListChildData[0].ChildData.DriverName);
                    }

                    // The waiting text appears only when both the owner name and the phone are
                    // empty.
                    if (string.IsNullOrEmpty(ListChildData[0].ChildData.Academy.OwnerName) && string.IsNullOrEmpty(ListChildData[0].ChildData.Academy.Phone))
                    {
                        TextViewTeacher.Text = "등록 대기 중 입니다";
                    }
                    else
                    {
                        TextViewTeacher.Text = string.Format("{0} | {1}", ListChildData[0].ChildData.Academy.OwnerName, ListChildData[0].ChildData.Academy.Phone);
                    }
                }
                else
                {
                    RelativeLayoutChildWaitParent.Visibility = ViewStates.Gone;
                    ViewPagerChild.Visibility = ViewStates.Visible;
                    RelativeLayoutChildOnlyOne.Visibility = ViewStates.Gone;

                    // A new adapter is built on every redraw, so the pages always reflect the
                    // current list.
                    ParentMainViewPagerAdapter pagerAdapter = new ParentMainViewPagerAdapter(this, ListChildData);
                    // 20 dp is converted to pixels for the side padding; at density 2.0 this gives
                    // 40 px on each side, and the page margin below gives 24 px.
                    int dpValue = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Resources.DisplayMetrics);

                        ViewPagerChild.Adapter = pagerAdapter;
                        // Turning off clipping to padding lets the neighbouring pages show inside
                        // the 20 dp side gaps.
                        ViewPagerChild.SetClipToPadding(false);
                        ViewPagerChild.SetPadding(dpValue, 0, dpValue, 0);
                        ViewPagerChild.SetPageTransformer(false, new ViewPagerMargin(ViewPagerChild, this, pagerAdapter.Count));
                    ViewPagerChild.PageMargin = (int)(12 * Resources.DisplayMetrics.Density);
                    // Registers this activity as the listener, so swipes reach OnPageSelected,
                    // which keeps GetViewPagerPosition, the dots and the info texts in step.
                    ViewPagerChild.SetOnPageChangeListener(this);
                    if (GetViewPagerPosition != -1)
                    {
                        // Returns to the previously selected page, because replacing the adapter
                        // would otherwise show page 0.
                        ViewPagerChild.SetCurrentItem(GetViewPagerPosition, true);
                    }


                    // Fills the bus and teacher texts for the restored page, since SetCurrentItem
                    // does not raise OnPageSelected when the page is already selected.
                    UpdateAcademyInfo(GetViewPagerPosition);
                }
            }
            else
            {
                ViewPagerChild.Visibility = ViewStates.Gone;
                RelativeLayoutChildOnlyOne.Visibility = ViewStates.Gone;
                RelativeLayoutChildWaitParent.Visibility = ViewStates.Visible;
                // Hides both call buttons while no child is registered; none of the other branches
                // sets them back to visible.
                ButtonCallBus.Visibility = ViewStates.Gone;
                ButtonCallTeacher.Visibility = ViewStates.Gone;

                // The looping walking animation comes from an asset file and plays until the
                // layout changes.
                LottieViewWait.Loop(true);
                LottieViewWait.SetAnimation("walking.json");
                LottieViewWait.PlayAnimation();
                TextViewChildWaitTitle.Text = "아직 등록대기중이네요\n잠시만 기다려주세요 :)";
                TextViewBus.Text = "등록 대기 중 입니다";
                TextViewTeacher.Text = "등록 대기 중 입니다";
            }
        }

        /// <summary>
        /// ViewPager Indicator 설정
        /// </summary>
        /// <param name="position"></param>
        private void SetIndicator(int position)
        {
            // Clears the old dots and draws one per child; the dot at position is opaque white and
            // the others use the translucent "#66FFFFFF".
            ListCircleIndicator = new List<CircleViewUtill>();
            RelativeLayoutIndicatorParent.RemoveAllViews();

            // Sizes scale with screen density; at density 3.0 each dot is 54 px square with a 22.5
            // px stroke.
            float strokeWidth = (7.5f) * Resources.DisplayMetrics.Density;
            int indicatorSizeDevice = (int)(18f * Resources.DisplayMetrics.Density);

            for (int i = 0; i < ListChildData.Count; i++)
            {
                var rel = new RelativeLayout(this);
                // IDs start at 1 so that each wrapper has a distinct positive ID that the next
                // wrapper's RightOf rule can point to.
                rel.Id = i + 1;

                RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(indicatorSizeDevice, indicatorSizeDevice);
                layoutParams.AddRule(LayoutRules.CenterVertical);

                if (i != 0)
                {
                    // Each dot after the first is placed to the right of the previous one, which
                    // chains the dots from left to right; the first dot has no horizontal rule and
                    // sits at the left edge.
                    layoutParams.AddRule(LayoutRules.RightOf, rel.Id - 1);
                }
                rel.LayoutParameters = layoutParams;



                if (i != position)
                {
                    CircleViewUtill indicator = new CircleViewUtill(this, "#66FFFFFF", strokeWidth, indicatorSizeDevice, indicatorSizeDevice);
                    ListCircleIndicator.Add(indicator);
                    rel.AddView(indicator);
                }
                else
                {
                    CircleViewUtill indicator = new CircleViewUtill(this, "#FFFFFF", strokeWidth, indicatorSizeDevice, indicatorSizeDevice);
                    ListCircleIndicator.Add(indicator);
                    rel.AddView(indicator);
                }

                RelativeLayoutIndicatorParent.AddView(rel);
            }
        }

        /// <summary>
        /// Required by ViewPager.IOnPageChangeListener; scroll state changes need no action here.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
        }

        /// <summary>
        /// Required by the interface; in-progress scroll offsets are not used.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        /// <summary>
        /// Records the new page and refreshes the dots and info texts for it. RunOnUiThread runs
        /// the action right away when called on the UI thread and posts it otherwise.
        /// </summary>
        public void OnPageSelected(int position)
        {
            RunOnUiThread(() =>
            {
                GetViewPagerPosition = position;
                SetIndicator(position);
                UpdateAcademyInfo(position);
            });
            
        }

        /// <summary>
        /// Writes the selected child's bus and academy lines without the empty-value fallbacks used
        /// for the single child, so an unassigned driver gives just the separator and suffix.
        /// </summary>
        private void UpdateAcademyInfo(int position)
        {
            TextViewBus.Text = string.Format("{0} | {1}기사님", ListChildData[position].ChildData.CarNumber, ListChildData[position].ChildData.DriverName);
            TextViewTeacher.Text = string.Format("{0} | {1}", ListChildData[position].ChildData.Academy.OwnerName, ListChildData[position].ChildData.Academy.Phone);
        }

        /// <summary>
        /// Sets a child's state from a string: "TeacherOK" or "Default", which means None. Any
        /// other string leaves the state unchanged, and the view is redrawn either way.
        /// </summary>
        public void UpdateListData(int position, string updateType)
        {
         
            switch (updateType)
            {
                case "TeacherOK":
                    ListChildData[position].ChildData.TodayState = ChildCheckState.TeacherOK;
                    break;
                case "Default":
                    ListChildData[position].ChildData.TodayState = ChildCheckState.None;
                    break;
            }

            UpdateViewPager(position);
        }

        /// <summary>
        /// Handles dialog results by request code. 0 is the logout confirmation, 1 and 2 are going
        /// to school and absence for the single child, 3 and 4 are the same two actions for a pager
        /// page, and 5 is returning from child management. Results other than OK are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case 0:
                    if (resultCode == Result.Ok)
                    {
                        // Opens the login screen with the IsLogout flag and closes this activity,
                        // so Back does not return to the parent screen.
                        Intent intent = new Intent(this, typeof(CommonActivity.LoginActivity));
                        intent.PutExtra("IsLogout", true);
                        StartActivity(intent);
                        Finish();
                        IManagerApplication.RootApplication.FinishAnimation(this);
                    }
                    break;
                case 1:
                    if (resultCode == Result.Ok)
                    {
                        // Only the local state changes here, and IsChecked stays false, so
                        // UpdateSoloLayout shows the waiting-bus view.
                        ListChildData[0].ChildData.TodayState = ChildCheckState.GotoSchool;
                        //차량 등원을 먼저 누르고
                        //버스 확인 후 아이 확인
                        UpdateSoloLayout();
                    }
                    break;
                case 2:
                    if (resultCode == Result.Ok)
                    {
                        ListChildData[0].ChildData.TodayState = ChildCheckState.Absence;
                        // The absence is stored locally and reported to the server before the card
                        // is redrawn.
                        PacketManager.UpdateChildState(ListChildData[0].ChildData.ChildUid, ChildCheckState.Absence);
                        UpdateSoloLayout();
                    }
                    break;
                case 3:
                    if (resultCode == Result.Ok)
                    {
                        // The page index comes back in the ViewPagerPosition extra and defaults to
                        // 0 when missing.
                        int position = data.GetIntExtra("ViewPagerPosition", 0);
                        // IsChecked marks that a choice was made for this child.
                        ListChildData[position].IsChecked = true;

                        ListChildData[position].ChildData.TodayState = ChildCheckState.GotoSchool;
                        PacketManager.UpdateChildState(ListChildData[position].ChildData.ChildUid, ChildCheckState.GotoSchool);
                        UpdateViewPager(position);
                    }
                    break;
                case 4:
                    if (resultCode == Result.Ok)
                    {
                        // Same handling as code 3, except the state is Absence.
                        int position = data.GetIntExtra("ViewPagerPosition", 0);
                        ListChildData[position].IsChecked = true;

                        ListChildData[position].ChildData.TodayState = ChildCheckState.Absence;
                        PacketManager.UpdateChildState(ListChildData[position].ChildData.ChildUid, ChildCheckState.Absence);
                        UpdateViewPager(position);
                    }
                    break;
                case 5:
                    if (resultCode == Result.Ok)
                    {
                        // Refetches only when the management screen reports a change.
                        bool isUpdate = data.GetBooleanExtra("UpdateList", false);
                        if (isUpdate)
                        {
                            UpdateChildDataList();
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Refetches after child management. Unlike UpdateServerData, it rebuilds and redraws only
        /// on success; a failure leaves the current list and view as they are.
        /// </summary>
        private async void UpdateChildDataList()
        {
            ParentACK = await Task.Run(() => ParentMainDataCheckTask());

            ErrorType result = ParentACK == null ? ErrorType.Unknown : ParentACK.Result;
            if (result == ErrorType.Success)
            {
                ListChildData = new List<MobileChildData>();
                foreach (var data in ParentACK.ListChild)
                {
                    MobileChildData mobileChild = new MobileChildData();
                    mobileChild.ChildData.TodayState = ChildCheckState.None;
                    mobileChild.IsChecked = false;

                    //전화번호 기호 삽입
                    data.Academy.Phone = ConvertPhoneNumberFormat.ConvertFormat(data.Academy.Phone);
                    data.DriverPhone = ConvertPhoneNumberFormat.ConvertFormat(data.DriverPhone);
                    data.FatherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.FatherPhone);
                    data.MotherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.MotherPhone);
                    data.ClassInfo.TeacherPhone = ConvertPhoneNumberFormat.ConvertFormat(data.ClassInfo.TeacherPhone);

                    mobileChild.ChildData = data;
                    ListChildData.Add(mobileChild);
                }

                UpdateViewPager(0);
            }
        }


        /// <summary>
        /// Redraws the single-child card for its current state. None shows the choice buttons;
        /// GotoSchool shows the green panel, with the bus animation until IsChecked is true and the
        /// arrived view after; Absence shows the red panel and absent animation. Other states leave
        /// the views unchanged.
        /// </summary>
        private void UpdateSoloLayout()
        {
            ChildCheckState todayState = ListChildData[0].ChildData.TodayState;
            switch (todayState)
            {
                case ChildCheckState.None:
                    RelativeLayoutSoloChangeStateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Gone;
                    TextViewSoloChildStateMessage.Text = "오늘 우리 아이를 등원 시킬까요?";
                    Glide.With(this).Load(Resource.Drawable.GotoSchool).Into(LottieViewSoloChildState);
                    break;
                case ChildCheckState.GotoSchool:
                    RelativeLayoutSoloChangeStateParent.Visibility = ViewStates.Gone;
                    RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutSoloUpdateParent.SetBackgroundResource(Resource.Drawable.Rectangle_Green_Round);
                    // IsChecked separates a child still on the way from one already confirmed;
                    // code 1 leaves it false, so the waiting view is shown.
                    if (ListChildData[0].IsChecked)
                    {
                        TextViewSoloChildStateMessage.Text = "아이가 어린이집에 도착하였습니다";
                        TextViewSoloUpdate.Text = "등원 확인";
                        Glide.With(this).Load(Resource.Drawable.NormalSchool).Into(LottieViewSoloChildState);
                    }
                    else
                    {
                        TextViewSoloChildStateMessage.Text = string.Format("등원 확인을 기다려 주세요");
                        TextViewSoloUpdate.Text = "등원 중..";
                        // Lottie loops the JSON animation from the assets until another animation
                        // or image replaces it.
                        LottieViewSoloChildState.Loop(true);
                        LottieViewSoloChildState.SetAnimation("Bus.json");
                        LottieViewSoloChildState.PlayAnimation();
                    }
             
                    break;
                case ChildCheckState.Absence:
                    RelativeLayoutSoloChangeStateParent.Visibility = ViewStates.Gone;
                    RelativeLayoutSoloUpdateParent.Visibility = ViewStates.Visible;
                    RelativeLayoutSoloUpdateParent.SetBackgroundResource(Resource.Drawable.Rectangle_Red_Round);
                    TextViewSoloChildStateMessage.Text = "아이를 결석처리 하였습니다";
                    TextViewSoloUpdate.Text = "결석";
                    LottieViewSoloChildState.Loop(true);
                    LottieViewSoloChildState.SetAnimation("NothereChild.json");
                    LottieViewSoloChildState.PlayAnimation();
                    break;
            }
        }

        /// <summary>
        /// Applies a "\r\n"-separated message to the child states. If no line contains the error
        /// keyword, every child whose name appears in any line becomes TeacherOK. The view is
        /// redrawn from page 0 in either case.
        /// </summary>
        public void UpdateChildData(string pushMessage)
        {
            List<string> messageLines = pushMessage.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();

            if (messageLines.Count != 0)
            {
                // A single line containing the keyword blocks all state changes for the message.
                string data = messageLines.Find(t => t.Contains("오류"));
                if (string.IsNullOrEmpty(data))
                {
                    foreach (var target in ListChildData)
                    {
                        for (int i = 0; i < messageLines.Count; i++)
                        {
                            // Contains is used, so a child matches when its name appears anywhere
                            // in a line, including inside a longer name.
                            if (messageLines[i].Contains(target.ChildData.Name))
                            {
                                target.ChildData.TodayState = ChildCheckState.TeacherOK;
                            }
                        }

                    }
                }

                UpdateViewPager(0);
            }
        }

        /// <summary>
        /// Exits only on a second back press within 2000 ms. For example, a press at t=10000 shows
        /// the toast; a press at 11500 is within the window and exits, while a press at 12500 shows
        /// the toast again and starts a new window.
        /// </summary>
        public override void OnBackPressed()
        {
            if(JavaSystem.CurrentTimeMillis() > BackKeyPressedTime + 2000)
            {
                BackKeyPressedTime = JavaSystem.CurrentTimeMillis();
                IManagerApplication.RootApplication.ShowToast(this, "한번 더 누르시면 종료합니다.");

                return;
            }
            if (JavaSystem.CurrentTimeMillis() <= BackKeyPressedTime + 2000)
            {
                // Finishes every activity in this task, then kills the process so nothing of the
                // app stays running.
                FinishAffinity();
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }
        }

        /// <summary>
        /// Clears the static Parent so it does not keep pointing at this destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if(Parent != null)
            {
                Parent = null;
            }
        }
    }
}
