/*
 * Searches academies by name and lists the matches, then passes the chosen academy on to the next
 * screen. A search starts from the button or from the Enter key in the search field; empty text is
 * ignored. The query runs on a background thread, and each successful, non-empty result replaces
 * the whole list. The "Activity" extra decides where a chosen academy goes:
 * InsertChildInfoActivity for "Login", AddChildActivity for "ChildManager". An Ok result coming
 * back from AddChildActivity closes this screen with Ok as well.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CommonData;
using CommonData.Data;
using CommonData.Packet;
using IManager_Native.Droid.Utill;
using IManager_Native.Droid.Parent_Activity.ParentAddChildActivityResources;
using IManager_Native.Manager;
using Newtonsoft.Json;

namespace IManager_Native.Droid.Parent_Activity
{
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SearchSchoolActivity : AppCompatActivity, View.IOnKeyListener
    {
        /// <summary>
        /// Set from the "Activity" extra. UpdateChildInfo switches on it, and only "Login" and
        /// "ChildManager" lead anywhere.
        /// </summary>
        string GetActivityName = "";

        RecyclerView RecyclerViewSchoolList;
        RecyclerView.LayoutManager RecyclerViewLayoutManager;
        ParentAddChildActivityAdapter RecyclerViewSchoolListAdapter;
        TextView TextViewSearchTitle;

        InputMethodManager EditTextInputManager;
        EditText EditTextSchoolName;
        Button ButtonSearch;

        View IncludeCommonMain;
        ImageView ImageViewCommonTitle, ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_search_school);
            InitSetting();
            InitView();
        }

        void InitSetting()
        {
            GetActivityName = Intent.GetStringExtra("Activity");
        }

        /// <summary>
        /// Builds a new layout manager and adapter on every search, so earlier results are replaced
        /// rather than appended. The title shows the count, e.g. three matches give "검색 결과(3)".
        /// </summary>
        void SetRecyclerView(List<Academy> listAcademy)
        {
            RecyclerViewLayoutManager = new LinearLayoutManager(this);
            RecyclerViewSchoolList.SetLayoutManager(RecyclerViewLayoutManager);

            RecyclerViewSchoolListAdapter = new ParentAddChildActivityAdapter(this, listAcademy);
            RecyclerViewSchoolList.SetAdapter(RecyclerViewSchoolListAdapter);

            TextViewSearchTitle.Text = string.Format("검색 결과({0})", RecyclerViewSchoolListAdapter.ItemCount);
        }

        void InitView()
        {
            InitTopLayout();
            RecyclerViewSchoolList = FindViewById<RecyclerView>(Resource.Id.recyclerViewSearchList);
            TextViewSearchTitle = FindViewById<TextView>(Resource.Id.textViewSearchTitle);

            // Reassigns ImageViewLeft, first set from the header in InitTopLayout, to the
            // search-field image; the lines below act on this view, not on the header's back
            // image.
            ImageViewLeft = FindViewById<ImageView>(Resource.Id.imageViewSearchSchool);
            EditTextSchoolName = FindViewById<EditText>(Resource.Id.editTextSearchSchool);
            EditTextSchoolName.SetOnKeyListener(this);
            ButtonSearch = FindViewById<Button>(Resource.Id.buttonSearch);

            ImageViewLeft.SetBackgroundResource(Resource.Drawable.back);
            EditTextInputManager = (InputMethodManager)GetSystemService(InputMethodService);
            // Hides the soft keyboard for the search field as the screen opens.
            EditTextInputManager.HideSoftInputFromWindow(EditTextSchoolName.WindowToken, HideSoftInputFlags.None);

            ImageViewLeft.Focusable = true;
            ImageViewLeft.FocusableInTouchMode = true;

            RecyclerViewSchoolList.OverScrollMode = OverScrollMode.Never; // 스크롤 바운스 제거
            RecyclerViewSchoolList.VerticalScrollBarEnabled = false; //  스크롤바 제거

            ButtonSearch.Click += ButtonSearch_Click;
        }

        void InitTopLayout()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.includeCommonMain);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            ImageViewCommonTitle.Visibility = ViewStates.Gone;
            TextViewCommonTitle.Text = "어린이집 검색";
            ButtonLeft.Click += ButtonLeft_Click;
        }

        void ButtonLeft_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public override void OnBackPressed()
        {
            Finish();
            IManagerApplication.RootApplication.FinishAnimation(this);
        }

        /// <summary>
        /// Empty text is ignored; otherwise the keyboard is hidden before the search starts.
        /// </summary>
        void ButtonSearch_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(EditTextSchoolName.Text))
            {
                EditTextInputManager.HideSoftInputFromWindow(EditTextSchoolName.WindowToken, HideSoftInputFlags.None);
                GetSchoolListTask();
            }
        }

        /// <summary>
        /// Shows a progress dialog, runs the search off the UI thread and closes the dialog before
        /// reading the packet.
        /// </summary>
        async void GetSchoolListTask()
        {
            IManagerApplication.RootApplication.ProgressStart(this ,"잠시만 기다려주세요");
            PAS_SEARCH_ACADEMY_ACK packet = await System.Threading.Tasks.Task.Run(() => Search());
            IManagerApplication.RootApplication.progressOFF();

            // An empty list and a failed result show the same toast. Neither touches the adapter,
            // so results from an earlier search stay on screen.
            if (packet.Result == ErrorType.None)
            {
                if(packet.ListAcademy.Count == 0)
                {
                    IManagerApplication.RootApplication.ShowToast(this, "검색된 결과가 없습니다");
                }
                else
                {
                    SetRecyclerView(packet.ListAcademy);
                }
            }
            else
            {
                IManagerApplication.RootApplication.ShowToast(this, "검색된 결과가 없습니다");
            }
        }

        /// <summary>
        /// Sends the field's current text as the search term.
        /// </summary>
        PAS_SEARCH_ACADEMY_ACK Search()
        {
            return PacketManager.SearchAcademy(EditTextSchoolName.Text);
        }

        /// <summary>
        /// Only a key-down Enter in the search field with text starts a search, so one Enter press
        /// triggers one search and not one each for down and up.
        /// </summary>
        public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            switch (v.Id)
            {
                case Resource.Id.editTextSearchSchool:
                    if (keyCode == Keycode.Enter && e.Action == KeyEventActions.Down && !string.IsNullOrEmpty(EditTextSchoolName.Text))
                    {
                        EditTextInputManager.HideSoftInputFromWindow(EditTextSchoolName.WindowToken,
                           HideSoftInputFlags.None);

                        GetSchoolListTask();
                    }
                    break;
            }

            // Returning false leaves every key event, Enter included, to the EditText's normal
            // handling.
            return false;
        }

        /// <summary>
        /// Serializes the academy to JSON under the "Academy" extra, the same key
        /// InsertChildInfoActivity deserializes. Any other GetActivityName value does nothing.
        /// </summary>
        public void UpdateChildInfo(Academy academy)
        {
            string academyString = JsonConvert.SerializeObject(academy);
            switch (GetActivityName)
            {
                // Opened without a result request, so this search screen stays on the back stack
                // under the new screen.
                case "Login":
                    Intent intent_Insert = new Intent(this, typeof(InsertChildInfoActivity));
                    intent_Insert.PutExtra("Academy", academyString);
                    StartActivity(intent_Insert);
                    IManagerApplication.RootApplication.StartIntentAnimation(this);
                    break;
                // Opened for a result under code 1, so OnActivityResult can learn whether the
                // child was added.
                case "ChildManager":
                    Intent intent_Child = new Intent(this, typeof(AddChildActivity));
                    intent_Child.PutExtra("Academy", academyString);
                    StartActivityForResult(intent_Child, 1);
                    IManagerApplication.RootApplication.StartIntentAnimation(this);
                    break;
            }
        }

        /// <summary>
        /// An Ok result from AddChildActivity is passed back to this screen's caller and this
        /// screen closes with the finish transition; other results leave it open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if(requestCode == 1)
            {
                if (resultCode == Result.Ok)
                {
                    SetResult(Result.Ok);
                    Finish();
                    IManagerApplication.RootApplication.FinishAnimation(this);
                }
            }
        }
    }
}
