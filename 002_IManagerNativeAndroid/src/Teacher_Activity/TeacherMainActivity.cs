/*
 * Drives the teacher's attendance screen: it fetches the class's children from the server, lists
 * them with present and absent marks handled by TeacherMainAdapter, and submits the marked rows.
 * OnCreate runs InitSetting, InitView, UpdateUI and SetRecyclerViewAdapter in that order, because
 * the later steps read the fetched ListChildData and the views found earlier. The adapter reports
 * every mark back through CheckChild, which switches the submit button's look. Submitting chains a
 * confirm dialog, a background update call and a success dialog through request codes in
 * OnActivityResult, after which only unmarked children stay listed. A slide-in menu, name search,
 * logo-tap refresh and double-back exit complete the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Bumptech.Glide;
using CommonData;
using CommonData.Data;
using CommonData.Packet;
using Com.Airbnb.Lottie;
using IManager_Native.Data;
using IManager_Native.Droid.DialogActivity;
using IManager_Native.Droid.CommonActivity;
using IManager_Native.Droid.Teacher_Activity.TeacherMainActivityResource;
using IManager_Native.Droid.Utill;
using IManager_Native.Manager;
using IManager_Native.Utill;
using Newtonsoft.Json;

namespace IManager_Native.Droid.Teacher_Activity
{
    /// <summary>
    /// Locked to portrait, and declaring the orientation, screen-size and keyboard changes keeps
    /// Android from recreating the activity on them, so the fetched list and the marks survive such
    /// changes.
    /// </summary>
    [Activity(Label = "아이 매니저",
        Theme = "@style/MainTheme",
        Icon = "@drawable/icon",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class TeacherMainActivity : AppCompatActivity
    {
        //--------------------------------------------
        //MainLayout
        //--------------------------------------------

        View IncludeCommonMain;
        ImageView ImageViewCommonTitle;
        ImageView ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;

        View IncludeMenu;
        Button ButtonMenuClose;
        RelativeLayout RelativeLayoutMenuParent;
        RelativeLayout RelativeLayoutChildManager;
        TextView TextViewChildManager;
        RelativeLayout RelativeLayoutLogout;
        TextView TextViewLogout;

        Button ButtonSearch;
        EditText EditTextChildName;
        TextView TextViewSchoolClass;
        TextView TextViewTeacher;
        TextView TextViewTotalChildCount;

        RecyclerView RecyclerViewChildList;
        RecyclerView.LayoutManager RecyclerViewLayoutManager;
        TeacherMainAdapter RecyclerViewChildListAdapter;

        Button ButtonCheckAllCheck;

        /// <summary>
        /// Last class-info reply from the server; its ListChild feeds ListChildData, and a null or
        /// failed reply leaves ListChildData as it was.
        /// </summary>
        PAS_GET_CLASS_CHILD_ACK ClassPacket;
        /// <summary>
        /// Rows shown when not searching, and the source for the submit counts and the update
        /// request; it starts empty, so UpdateUI and SetRecyclerViewAdapter take their empty
        /// branches if the first fetch fails.
        /// </summary>
        List<MobileChildData> ListChildData = new List<MobileChildData>();

        //----뒤로가기 2번누르면 종료--------
        long BackKeyPressedTime;

        /// <summary>
        /// Set once a successful submit leaves no unmarked child; while it is set the check-all
        /// button does nothing. Cleared by a refresh or by a submit that leaves rows.
        /// </summary>
        bool IsChecked;
        /// <summary>
        /// Set while the list shows search results; CheckChild then leaves ListChildData alone, and
        /// the back key restores the full list instead of starting the exit countdown.
        /// </summary>
        bool IsSearch;
        InputMethodManager EditTextInputManager;

        RelativeLayout RelativeLayoutChildEmptyParent;
        LottieAnimationView LottieViewEmptyList;

        /// <summary>
        /// Glide request manager bound to this activity and handed to every adapter built here.
        /// </summary>
        Bumptech.Glide.RequestManager ImageLoadManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.layout_teacher_main);

            // The progress dialog opened here is closed at the end of SetRecyclerViewAdapter, so
            // the four calls below all run while it shows.
            IManagerApplication.RootApplication.ProgressStart(this, "어린이집 정보를 가져오는 중 입니다");

            // InitSetting fills ListChildData synchronously, and InitView finds the views that
            // UpdateUI and SetRecyclerViewAdapter then write to, so this order cannot be changed.
            InitSetting();
            InitView();
            UpdateUI();
            SetRecyclerViewAdapter();
        }

        /// <summary>
        /// Init Server Setting
        /// </summary>
        void InitSetting()
        {
            ImageLoadManager = Glide.With(this);

            // The token is sent before the class request below.
            PacketManager.SendToken(0);
            UpdateServerData();
        }

        /// <summary>
        /// Update from server
        /// </summary>
        void UpdateServerData()
        {
            // Academy id comes from the starting intent; it is -1 if the extra is missing and is
            // passed to the server unchanged.
            int academyUid = Intent.GetIntExtra("AcademyUid", -1);
            ClassPacket = PacketManager.TeacherClassInfo(academyUid);

            // A null reply or any non-success result skips the rebuild and keeps the previous
            // list.
            if (ClassPacket?.Result == ErrorType.Success)
            {
                // A fresh list, so a refresh replaces the rows rather than appending to them.
                ListChildData = new List<MobileChildData>();

                foreach (var child in ClassPacket.ListChild)
                {
                    MobileChildData item = new MobileChildData();
                    item.IsChecked = false;
                    // Phone numbers are reformatted in place on the server objects, so the
                    // formatted form is what the rows and the serialized child data carry.
                    child.Academy.Phone = ConvertPhoneNumberFormat.ConvertFormat(child.Academy.Phone);
                    child.DriverPhone = ConvertPhoneNumberFormat.ConvertFormat(child.DriverPhone);
                    child.FatherPhone = ConvertPhoneNumberFormat.ConvertFormat(child.FatherPhone);
                    child.MotherPhone = ConvertPhoneNumberFormat.ConvertFormat(child.MotherPhone);
                    child.ClassInfo.TeacherPhone = ConvertPhoneNumberFormat.ConvertFormat(child.ClassInfo.TeacherPhone);
                    // Every fetched child starts unmarked, whatever state the server sent, and
                    // with IsChecked false, so nothing is pending until the teacher taps.
                    child.TodayState = ChildCheckState.UnChecked;
                    item.ChildData = child;

                    ListChildData.Add(item);
                }
            }
        }

        /// <summary>
        /// Init View
        /// </summary>
        void InitView()
        {
            InitCommonTopLayout();
            InitMenu();

            TextViewTotalChildCount = FindViewById<TextView>(Resource.Id.TextViewTotalChildCount);
            ButtonSearch = FindViewById<Button>(Resource.Id.ButtonSearch);
            EditTextChildName = FindViewById<EditText>(Resource.Id.EditTextChildName);
            TextViewSchoolClass = FindViewById<TextView>(Resource.Id.TextViewSchoolClass);
            TextViewTeacher = FindViewById<TextView>(Resource.Id.TextViewTeacher);

            ButtonCheckAllCheck = FindViewById<Button>(Resource.Id.ButtonCheckAllCheck);

            RelativeLayoutChildEmptyParent = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChildEmptyParent);
            LottieViewEmptyList = FindViewById<LottieAnimationView>(Resource.Id.LottieViewEmptyList);

            RecyclerViewChildList = FindViewById<RecyclerView>(Resource.Id.RecyclerViewChildList);
            RecyclerViewLayoutManager = new LinearLayoutManager(this);
            RecyclerViewChildList.SetLayoutManager(RecyclerViewLayoutManager);

            RecyclerViewChildList.VerticalScrollBarEnabled = false;
            RecyclerViewChildList.OverScrollMode = OverScrollMode.Never;

            EditTextInputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // Keeps the soft keyboard closed when the screen opens.
            EditTextInputManager.HideSoftInputFromWindow(EditTextChildName.WindowToken, 0);

            //Focus out
            TextViewTotalChildCount.Focusable = true;
            // Making the count label focusable and giving it focus keeps the name field from
            // taking focus at start.
            TextViewTotalChildCount.FocusableInTouchMode = true;
            TextViewTotalChildCount.RequestFocus();

            ButtonCheckAllCheck.Click += ButtonCheckAllCheck_Click;
            ButtonSearch.Click += ButtonSearch_Click;
        }

        private void ButtonSearch_Click(object sender, EventArgs e)
        {
            EditTextInputManager.HideSoftInputFromWindow(EditTextChildName.WindowToken, 0);

            // Matching uses string.Contains, so it is case-sensitive and an empty field matches
            // every child; the filtered rows get a new adapter while ListChildData keeps the full
            // set.
            List<MobileChildData> tempData = ListChildData.FindAll(t => t.ChildData.Name.Contains(EditTextChildName.Text)).ToList();

            // With no match, the current list and IsSearch stay as they were, so the screen does
            // not change.
            if (tempData.Count != 0)
            {
                IsSearch = true;
                RecyclerViewChildListAdapter = new TeacherMainAdapter(this, tempData, ImageLoadManager);
                RecyclerViewChildList.SetAdapter(RecyclerViewChildListAdapter);
            }
        }

        /// <summary>
        /// Init Menu View
        /// </summary>
        void InitMenu()
        {
            IncludeMenu = FindViewById<View>(Resource.Id.IncludeMenu);
            // The menu starts hidden and shifted left by the full screen width; UpdateMenu later
            // slides it in and out.
            IncludeMenu.Visibility = ViewStates.Gone;
            ButtonMenuClose = IncludeMenu.FindViewById<Button>(Resource.Id.ButtonMenuClose);
            RelativeLayoutMenuParent = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutMenuParent);

            //Animation
            IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();

            RelativeLayoutChildManager = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutChildManager);
            TextViewChildManager = IncludeMenu.FindViewById<TextView>(Resource.Id.TextViewChildManager);

            RelativeLayoutLogout = IncludeMenu.FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutLogout);
            TextViewLogout = IncludeMenu.FindViewById<TextView>(Resource.Id.TextViewLogout);

            //Set Text
            TextViewChildManager.Text = "아이관리";
            TextViewLogout.Text = "로그아웃";

            // Both the close button and a tap on the menu's background slide the menu away.
            ButtonMenuClose.Click += (sender, e) =>
            {
                UpdateMenu(sender, e, false);
            };

            RelativeLayoutMenuParent.Click += (sender, e) =>
            {
                UpdateMenu(sender, e, false);
            };

            RelativeLayoutChildManager.Click += RelativeLayoutChildManager_Click;
            RelativeLayoutLogout.Click += RelativeLayoutLogout_Click;
        }

        /// <summary>
        /// Update UI
        /// </summary>
        void UpdateUI()
        {
            // The header shows the academy, class and teacher of the first child only.
            if (ListChildData.Count != 0)
            {
                RelativeLayoutChildEmptyParent.Visibility = ViewStates.Gone;
                RecyclerViewChildList.Visibility = ViewStates.Visible;

                TextViewSchoolClass.Text = string.Format("{0} | {1}", ListChildData[0].ChildData.Academy.Name, ListChildData[0].ChildData.ClassInfo.Name);
                TextViewTeacher.Text = string.Format("{0} 선생님", ListChildData[0].ChildData.ClassInfo.TeacherName);
            }
            else
            {
                // Empty list: hide the list and play the looping empty animation from the bundled
                // asset.
                RelativeLayoutChildEmptyParent.Visibility = ViewStates.Visible;
                RecyclerViewChildList.Visibility = ViewStates.Gone;

                LottieViewEmptyList.Loop(true);
                LottieViewEmptyList.SetAnimation("empty_list.json");
                LottieViewEmptyList.PlayAnimation();
            }

            // Resets the submit button to its idle look, matching the freshly unmarked children.
            ButtonCheckAllCheck.SetBackgroundResource(Resource.Drawable.teacher_check_btn_1);
        }

        /// <summary>
        /// Set Data
        /// </summary>
        void SetRecyclerViewAdapter()
        {
            // Always binds the full ListChildData, so the count line reads the adapter's item
            // count, e.g. 12 for 12 children.
            if (ListChildData.Count != 0)
            {
                RecyclerViewChildListAdapter = new TeacherMainAdapter(this, ListChildData, ImageLoadManager);
                RecyclerViewChildList.SetAdapter(RecyclerViewChildListAdapter);

                TextViewTotalChildCount.Text = string.Format("재원생 리스트 {0}명", RecyclerViewChildListAdapter.ItemCount);
            }
            else
            {
                TextViewTotalChildCount.Text = string.Format("재원생 리스트 0명");
            }

            // Closes the progress dialog opened in OnCreate or ResetChildDataTaskStart.
            IManagerApplication.RootApplication.progressOFF();
        }

        private void ButtonCheckAllCheck_Click(object sender, EventArgs e)
        {
            // Skipped once IsChecked is set after every child has been submitted.
            if(!IsChecked)
            {
                Intent i = new Intent(this, typeof(TeacherCheckChildResultDialogActivity));
                // Counts cover the full list: e.g. 5 children marked present and 2 marked absent
                // give OKCount 5 and NotHereCount 2. A confirm comes back as
                // TeacherMainCheckDialog.
                i.PutExtra("OKCount", ListChildData.Where(t => t.ChildData.TodayState == ChildCheckState.Checked).Count());
                i.PutExtra("NotHereCount", ListChildData.Where(t => t.ChildData.TodayState == ChildCheckState.NotHere).Count());
                StartActivityForResult(i, (int)IntentResultType.TeacherMainCheckDialog);
            }
        }

        private void RelativeLayoutLogout_Click(object sender, EventArgs e)
        {
            // Slides the menu away before the confirm dialog opens; the answer is handled under
            // TeacherMainLogoutDialog.
            IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();

            Intent i = new Intent(this, typeof(CommonDialogActivity));
            i.PutExtra("Title", "로그아웃");
            i.PutExtra("Message", "정말 로그아웃 하시겠어요?");
            StartActivityForResult(i, (int)IntentResultType.TeacherMainLogoutDialog);
        }

        private void RelativeLayoutChildManager_Click(object sender, EventArgs e)
        {
        }

        void InitCommonTopLayout()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.IncludeCommonMain);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            // The text title is hidden because the logo image is shown in its place.
            TextViewCommonTitle.Visibility = ViewStates.Gone;

            // The left menu button slides the menu in.
            ButtonLeft.Click += (sender, e) =>
            {
                UpdateMenu(sender, e, true);
            };

            Glide.With(this).Load(Resource.Drawable.login_logo).Into(ImageViewCommonTitle);
            Glide.With(this).Load(Resource.Drawable.common_menu_icon).Into(ImageViewLeft);

            // Tapping the logo reloads the class from the server.
            ImageViewCommonTitle.Click += ImageViewCommonTitle_Click;
        }

        private void ImageViewCommonTitle_Click(object sender, EventArgs e)
        {
            ResetChildDataTaskStart();
        }

        /// <summary>
        /// After the await, execution resumes on the UI context, so ResetChildState can touch views
        /// once the fetch is done. If the fetch throws, the progress dialog is closed and a retry
        /// toast is shown instead.
        /// </summary>
        private async void ResetChildDataTaskStart()
        {
            try
            {
                IManagerApplication.RootApplication.ProgressStart(this, "어린이집 정보를 가져오는 중 입니다");
                // InitSetting runs on a worker thread here and rebuilds ListChildData with every
                // child unmarked.
                await System.Threading.Tasks.Task.Run(() => InitSetting());
                ResetChildState();
            }
            catch (Exception)
            {
                IManagerApplication.RootApplication.progressOFF();
                IManagerApplication.RootApplication.ShowToast(this, "어린이집 정보를 가져오지 못 했어요\n다시 시도해주세요");
            }
        }

        private void ResetChildState()
        {
            // Shown again because a submit that cleared every child hides it.
            RecyclerViewChildList.Visibility = ViewStates.Visible;

            // Lets the submit button work again after a full submit.
            IsChecked = false;
            UpdateUI();
            SetRecyclerViewAdapter();
        }

        /// <summary>
        /// Update Menu
        /// </summary>
        void UpdateMenu(object sender, EventArgs e, bool isOpen)
        {
            // Closing only moves the menu off-screen; its visibility stays Visible after the first
            // open.
            if (!isOpen)
            {
                IncludeMenu.Animate().TranslationX(-Resources.DisplayMetrics.WidthPixels).WithLayer();
            }
            else if (isOpen)
            {
                IncludeMenu.Animate().TranslationX(0).WithLayer();
                IncludeMenu.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Called by the adapter after each mark, with the adapter's own list. Outside search that
        /// list becomes ListChildData; during search it only decides the button look. Any row with
        /// IsChecked switches the submit button to its commit image.
        /// </summary>
        public void CheckChild(List<MobileChildData> listData)
        {
            if (!IsSearch)
            {
                ListChildData = listData;
            }

            if (listData.Where(t => t.IsChecked).Count() > 0)
            {
                ButtonCheckAllCheck.SetBackgroundResource(Resource.Drawable.teacher_check_commit_btn);
            }
            else
            {
                ButtonCheckAllCheck.SetBackgroundResource(Resource.Drawable.teacher_check_btn_1);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                //로그아웃
                case (int)IntentResultType.TeacherMainLogoutDialog:
                    {
                        // Only an OK result opens the login screen with IsLogout set; this
                        // activity then finishes.
                        if (resultCode == Result.Ok)
                        {
                            Intent i = new Intent(this, typeof(LoginActivity));
                            i.PutExtra("IsLogout", true);
                            StartActivity(i);
                            Finish();

                            IManagerApplication.RootApplication.FinishAnimation(this);
                        }
                    }
                    break;
                //확인창
                case (int)IntentResultType.TeacherMainCheckDialog:
                    {
                        // Confirmed: send the marks.
                        if (resultCode == Result.Ok)
                        {
                            ReadyPushData();
                        }
                    }
                    break;

                case (int)IntentResultType.TeacherMainSuccessDialog:
                    {
                        // Only rows still UnChecked are kept, so submitted children leave the
                        // list: e.g. 10 children with 7 present and 1 absent leave 2. This case
                        // runs whatever result code the dialog returns.
                        ListChildData = ListChildData.FindAll(t => t.ChildData.TodayState == ChildCheckState.UnChecked).ToList();

                        // Rows remain: rebind them and re-enable the submit button.
                        if (ListChildData.Count != 0)
                        {
                            IsChecked = false;

                            SetRecyclerViewAdapter();
                        }
                        else if (ListChildData.Count == 0)
                        {
                            // Nobody is left: hide the list, show 0 and set IsChecked so the
                            // submit button stays inactive until a refresh.
                            RecyclerViewChildList.Visibility = ViewStates.Gone;
                            TextViewTotalChildCount.Text = string.Format("재원생 리스트 0명");

                            IsChecked = true;
                            ButtonCheckAllCheck.SetBackgroundResource(Resource.Drawable.teacher_check_btn_1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 데이터를 보낼 준비
        /// </summary>
        async void ReadyPushData()
        {
            // The progress dialog shows while UpdateChildState runs on a worker thread and closes
            // once it returns, whatever the server answered.
            IManagerApplication.RootApplication.ProgressStart(this, "정보를 전송 중 입니다");

            await System.Threading.Tasks.Task.Run(() => UpdateChildState());

            IManagerApplication.RootApplication.progressOFF();
        }

        /// <summary>
        /// 등원처리 하기
        /// </summary>
        void UpdateChildState()
        {
            // Only rows with IsChecked are sent, each as a child id plus a state. TeacherChecked
            // and Checked both send Checked, TeacherNotHere and NotHere both send NotHere, and any
            // other state keeps the ChildCheck's default.
            List<ChildCheck> updateChildState = new List<ChildCheck>();

            //등원처리 업데이트
            foreach (MobileChildData child in ListChildData)
            {
                if (child.IsChecked)
                {
                    CommonData.Data.ChildCheck state = new CommonData.Data.ChildCheck();

                    if (child.ChildData.TodayState == ChildCheckState.TeacherChecked || child.ChildData.TodayState == ChildCheckState.Checked)
                    {
                        state.ChildCheckState = ChildCheckState.Checked;
                    }
                    else if (child.ChildData.TodayState == (ChildCheckState.TeacherNotHere) || child.ChildData.TodayState == ChildCheckState.NotHere)
                    {
                        state.ChildCheckState = ChildCheckState.NotHere;
                    }

                    state.ChildUid = child.ChildData.ChildUid;
                    updateChildState.Add(state);
                }
            }

            PAS_UPDATE_CHILD_CHECK_ACK ackUpdateState = PacketManager.UpdateChildState(updateChildState);

            // Success opens a dialog showing today's date, and closing it is handled as
            // TeacherMainSuccessDialog. Failure opens a plain dialog with no result handling, so
            // the list and marks stay for another try.
            if (ackUpdateState?.Result == ErrorType.Success)
            {
                Intent i = new Intent(this, typeof(CommonDialogActivity));
                i.PutExtra("Title", "등원처리");
                i.PutExtra("Message", string.Format("{0}\n등원처리가 완료되었습니다", DateTime.Now.ToString("yyyy년 MM월 dd일")));
                StartActivityForResult(i, (int)IntentResultType.TeacherMainSuccessDialog);
            }
            else
            {
                Intent i = new Intent(this, typeof(CommonDialogActivity));
                i.PutExtra("Title", "등원처리");
                i.PutExtra("Message", string.Format("등원처리를 다시 진행하여 주세요"));
                StartActivity(i);
            }
        }

        //--------------뒤로가기 누르면 종료----------------------------
        public override void OnBackPressed()
        {
            // While search results are shown, back restores the full list instead of exiting.
            if(IsSearch)
            {
                IsSearch = false;
                RecyclerViewChildListAdapter = new TeacherMainAdapter(this, ListChildData, ImageLoadManager);
                RecyclerViewChildList.SetAdapter(RecyclerViewChildListAdapter);
            }
            else
            {
                // Double-back exit: a first press, or a press more than 2000 ms after the recorded
                // one, records the time and shows a hint. E.g. a press at 10,000 ms arms it, one
                // at 11,500 ms exits, and one at 12,500 ms arms it again.
                if (Java.Lang.JavaSystem.CurrentTimeMillis() > BackKeyPressedTime + 2000)
                {
                    BackKeyPressedTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                    IManagerApplication.RootApplication.ShowToast(this, "한번 더 누르시면 종료합니다.");
                    return;
                }
                if (Java.Lang.JavaSystem.CurrentTimeMillis() <= BackKeyPressedTime + 2000)
                {
                    // Exiting closes every activity of this task and then kills the process.
                    FinishAffinity();
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                }
            }
        }
    }
}
