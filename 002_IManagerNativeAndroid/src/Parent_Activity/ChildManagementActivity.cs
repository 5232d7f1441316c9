/*
 * Shows the parent's children in a RecyclerView and lets the parent add a child or replace a
 * child's photo. The list starts from a JSON extra and is the same List instance held by
 * ChildManagementAdapter, so a reload clears and refills it in place before notifying the adapter.
 * Adding goes through AddChildActivity with request code 1, and an Ok return reloads the list from
 * the server. A photo change starts in ChangeChildPhoto, which records the row position and image
 * view, picks an image with code 1000 and loads it through Glide. UpdateString then sends the
 * converted photo and keeps or restores the row's PictureUri depending on the reply.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using CommonData.Data;
using CommonData.Packet;
using IManager_Native.Data;
using IManager_Native.Droid.Parent_Activity.ChildManagementActivityResource;
using IManager_Native.Droid.Utill;
using IManager_Native.Manager;
using IManager_Native.Utill;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace IManager_Native.Droid.Parent_Activity
{
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize), ScreenOrientation = ScreenOrientation.Portrait)]

    public class ChildManagementActivity : AppCompatActivity
    {
        View IncludeCommonMain;
        ImageView ImageViewCommonTitle,ImageViewLeft,ImageViewRight;
        Button ButtonLeft,ButtonRight;
        TextView TextViewCommonTitle;

        RecyclerView RecyclerViewChild;
        RecyclerView.LayoutManager RecyclerViewLayoutManager;
        ChildManagementAdapter RecyclerViewChildAdapter;
        /// <summary>
        /// Shared with the adapter by reference: change its contents rather than replacing the
        /// list, or the adapter keeps showing the old one.
        /// </summary>
        List<MobileChildData> ListChildData;

        RequestManager GlideLoadManager;

        /// <summary>
        /// Row image view saved by ChangeChildPhoto so the picked image can be loaded into it when
        /// the gallery result returns.
        /// </summary>
        ImageView ImageViewChildPhotoDummy;

        /// <summary>
        /// Becomes true after a successful reload or photo update; OnBackPressed then reports it to
        /// the caller.
        /// </summary>
        bool IsUpdateMainData = false;

        /// <summary>
        /// Row index chosen in ChangeChildPhoto and used by UpdateString and UpdateChildInfo; while
        /// it is still -1, those list accesses throw.
        /// </summary>
        int GetRecyclerViewPosition = -1;
        string ExtraSuffix = "";


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.ActivityChildManagementLayout);

            // InitSetting must run before SetRecyclerViewAdapter, which hands ListChildData to the
            // adapter. InitView must also run first, since it finds RecyclerViewChild.
            InitSetting();
            InitView();
            SetRecyclerViewAdapter();
        }

        private void InitSetting()
        {
            GlideLoadManager = Glide.With(this);
            ListChildData = new List<MobileChildData>();

            // Without the extra the list stays empty; with it, the deserialized JSON replaces the
            // empty list before the adapter is created.
            string StringDummyData = this.Intent.GetStringExtra("DummyData");
            if (string.IsNullOrEmpty(StringDummyData) == false)
            {                
                ListChildData = JsonConvert.DeserializeObject<List<MobileChildData>>(StringDummyData); 
            }
        }

        void InitView()
        {
            InitCommonTop();
            RecyclerViewChild = FindViewById<RecyclerView>(Resource.Id.ChildManagementRecyclerViewChild);
            RecyclerViewLayoutManager = new LinearLayoutManager(this);
            RecyclerViewChild.SetLayoutManager(RecyclerViewLayoutManager);
        }

        void InitCommonTop()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.ChildManagementIncludeCommonTop);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ButtonRight = InitCommonView.ButtonRight(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            ImageViewRight = InitCommonView.ImageViewRight(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            ImageViewCommonTitle.Visibility = ViewStates.Gone;
            TextViewCommonTitle.Text = "아이관리";

            Glide.With(this).Load(Resource.Drawable.Btn_Add).Into(ImageViewRight);
            Glide.With(this).Load(Resource.Drawable.BackBtn).Into(ImageViewLeft);

            // The string tag selects the branch taken in ButtonTop_Click.
            ButtonLeft.Click += (sender, e) => { ButtonTop_Click(sender, e, "Back"); };
            ButtonRight.Click += (sender, e) => { ButtonTop_Click(sender, e, "Plus"); };
        }

        void SetRecyclerViewAdapter()
        {
            RecyclerViewChildAdapter = new ChildManagementAdapter(this, ListChildData, GlideLoadManager);
            RecyclerViewChild.SetAdapter(RecyclerViewChildAdapter);
        }

        void ButtonTop_Click(object sender, EventArgs e, string path)
        {
            switch (path)
            {
                case "Back":
                    OnBackPressed();                    
                    break;

                case "Plus":
                    Intent PlusActivity = new Intent(this, typeof(AddChildActivity));
                    // Request code 1 brings AddChildActivity's Result.Ok back into
                    // OnActivityResult, which then reloads the list.
                    StartActivityForResult(PlusActivity, 1);

                    IManagerApplication.RootApplication.StartIntentAnimation(this);
                    break;
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                Intent DummyData = new Intent();
                // The UpdateList extra is put only when something changed, so callers find it
                // absent otherwise; the result code is Ok in both cases.
                if (IsUpdateMainData == true)
                {
                    DummyData.PutExtra("UpdateList", IsUpdateMainData);
                }

                SetResult(Result.Ok, DummyData);
                Finish();

                IManagerApplication.RootApplication.FinishAnimation(this);
            }
            catch (Exception ex)
            {
                Log.Debug("", $"Error Message : {ex.Message}");
            }            
        }

        /// <summary>
        /// Called with a row's position and photo view, and needs read-storage permission. If the
        /// permission is missing, it is requested and the call returns before recording the
        /// position, so no picker opens.
        /// </summary>
        public void ChangeChildPhoto(int position , ImageView imageViewChildPhoto)
        {
            ImageViewChildPhotoDummy = imageViewChildPhoto;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var read = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage);

                if (read != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadExternalStorage }, 0);
                    return;
                }

                GetRecyclerViewPosition = position;

                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionOpenDocument);
                // Uses ActionOpenDocument here, where AddChildActivity uses ActionGetContent; the
                // result arrives with request code 1000.
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
            }
            else
            {
                GetRecyclerViewPosition = position;

                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionOpenDocument);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
            }                
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case 1:
                    if (resultCode == Result.Ok)
                    {
                        UpdateMainChildData();
                    }
                    break;

                // Code 2 is handled exactly like code 1: an Ok result reloads the list.
                case 2:
                    if (resultCode == Result.Ok)
                    {
                        UpdateMainChildData();
                    }
                    break;

                case 1000:     //갤러리
                    if (resultCode == Result.Ok)
                    {
                        // Clears any pending Glide load on the saved row view before the new image
                        // is loaded into it.
                        GlideLoadManager.Clear(ImageViewChildPhotoDummy);
                        string PhotoPath = data.Data.ToString();
                        var PhotoUri = Android.Net.Uri.Parse(PhotoPath);
                        string RealFilePath = GetRealFilePathUtill.getPath(this, PhotoUri);

                        ExtraSuffix = System.IO.Path.GetExtension(RealFilePath).Replace(".", "");
                        // Target size in pixels for 250 density-independent units, e.g. 500 at
                        // density 2.0.
                        int Size = (int)(250 * this.Resources.DisplayMetrics.Density);
                                                                        
                        // ChildManager mode, this activity and the real path are handed to the
                        // listener, and memory caching is skipped so the row image is decoded
                        // again.
                        Glide.With(this).Load(PhotoUri)
                                    .Listener(new GlideImageLoadManager() { ImageViewTarget = ImageViewChildPhotoDummy, Mode = Mode.ChildManager, childManagementActivity = this, RealImagePath = RealFilePath })
                                    .Apply(RequestOptions.OverrideOf(Size, Size).SkipMemoryCache(true))
                                    .Apply(RequestOptions.SkipMemoryCacheOf(true))
                                    .Into(ImageViewChildPhotoDummy);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows a progress indicator, fetches the children on a worker thread, then rebuilds
        /// ListChildData in place on success. On any other result the list is left as it was, but
        /// the indicator is still turned off.
        /// </summary>
        async void UpdateMainChildData()
        {
            IManagerApplication.RootApplication.ProgressStart(this, "아이 정보를 가져오고 있어요");
            PAS_GET_USER_CHILD_ACK taskResult = await Task.Run(() => ParentMainDataCheckTask());  //부모 정보 가져오는 테스크

            if (taskResult.Result == CommonData.ErrorType.SUCCESS)
            {
                IsUpdateMainData = true;
                ListChildData.Clear();

                foreach (Child tempChild in taskResult.ListChild)
                {
                    //자녀 정보
                    MobileChildData StateChild = new MobileChildData();     //MobileChildData라는 모바일 전용 자녀 정보를 다시 만들어줌
                    StateChild.ChildData.TodayState = CommonData.ChildCheckState.NONE;
                    StateChild.IsChecked = false;

                    // Phone numbers are reformatted once here, on the server data, before the
                    // child is stored for display.
                    tempChild.Academy.Phone = ConvertPhoneNumberFormat.ConvertFormat(tempChild.Academy.Phone);
                    tempChild.DriverPhone = ConvertPhoneNumberFormat.ConvertFormat(tempChild.DriverPhone);
                    tempChild.FatherPhone = ConvertPhoneNumberFormat.ConvertFormat(tempChild.FatherPhone);
                    tempChild.MotherPhone = ConvertPhoneNumberFormat.ConvertFormat(tempChild.MotherPhone);
                    tempChild.ClassInfo.TeacherPhone = ConvertPhoneNumberFormat.ConvertFormat(tempChild.ClassInfo.TeacherPhone);

                    StateChild.ChildData = tempChild;
                    ListChildData.Add(StateChild);
                }
                // A single full refresh follows the rebuild, since rows may have been added or
                // removed.
                RecyclerViewChildAdapter.NotifyDataSetChanged();
            }
            IManagerApplication.RootApplication.progressOFF();
        }
        PAS_GET_USER_CHILD_ACK ParentMainDataCheckTask()
        {
            return PacketManager.ParentChildInfo();
        }

        /// <summary>
        /// Temporarily puts the converted photo into the row's PictureUri, because UpdateChildInfo
        /// reads the picture from that field. On success the field takes the server's PictureUri
        /// and the real path is kept; on failure the earlier value is restored. The row is redrawn
        /// either way.
        /// </summary>
        public async void UpdateString(string convertPhoto , string realImagePath)
        {
            IManagerApplication.RootApplication.ProgressStart(this, "정보를 업데이트 하고있어요");
            string pictureUri = ListChildData[GetRecyclerViewPosition].ChildData.PictureUri;
            ListChildData[GetRecyclerViewPosition].ChildData.PictureUri = convertPhoto;
            PAS_UPDATE_CHILD_ACK taskResult = await Task.Run(() => UpdateChildInfo());

            if (taskResult.Result == CommonData.ErrorType.SUCCESS)
            {
                ListChildData[GetRecyclerViewPosition].ChildData.PictureUri = taskResult.PictureUri;
                ListChildData[GetRecyclerViewPosition].ImageRealPath = realImagePath;                               
                IsUpdateMainData = true;
            }
            else
            {
                ListChildData[GetRecyclerViewPosition].ChildData.PictureUri = pictureUri;
            }

            RecyclerViewChildAdapter.NotifyItemChanged(GetRecyclerViewPosition);

            IManagerApplication.RootApplication.progressOFF();
        }

        /// <summary>
        /// Sends the selected row's uid, name and birth with the picture marked Binary. At this
        /// point PictureUri holds the converted photo set by UpdateString, and ExtraSuffix comes
        /// from the last gallery pick.
        /// </summary>
        PAS_UPDATE_CHILD_ACK UpdateChildInfo()
        {
            return PacketManager.UpdateChildInfo(ListChildData[GetRecyclerViewPosition].ChildData.ChildUid, ListChildData[GetRecyclerViewPosition].ChildData.Name, ListChildData[GetRecyclerViewPosition].ChildData.Birth, true, CommonData.PictureType.Binary, ListChildData[GetRecyclerViewPosition].ChildData.PictureUri, ExtraSuffix, "");
        }

        /// <summary>
        /// Returns a bitmap turned to match an EXIF orientation code. Normal and unrecognized codes
        /// return the input bitmap itself, and null is returned if the new bitmap cannot be
        /// allocated.
        /// </summary>
        public static Bitmap RotateBitmap(Bitmap bitmap, int orientation)
        {
            Matrix matrix = new Matrix();

            switch ((Android.Media.Orientation)orientation)
            {
                case Android.Media.Orientation.Normal:
                    return bitmap;
                case Android.Media.Orientation.FlipHorizontal:
                    matrix.SetScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate180:
                    matrix.SetRotate(180);
                    break;
                case Android.Media.Orientation.FlipVertical:
                    // FlipVertical is done as a half turn followed by a horizontal mirror.
                    matrix.SetRotate(180);
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Transpose:
                    // Transpose is a quarter turn followed by a horizontal mirror; Transverse
                    // below uses the opposite quarter turn with the same mirror.
                    matrix.SetRotate(90);
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate90:
                    matrix.SetRotate(90);
                    break;
                case Android.Media.Orientation.Transverse:
                    matrix.SetRotate(-90);
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate270:
                    matrix.SetRotate(-90);
                    break;
                default:
                    return bitmap;
            }
            try
            {
                // Creates a new filtered bitmap over the full source area; a 90-degree turn of a
                // 4000×3000 image gives 3000×4000.
                Bitmap bmRotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                return bmRotated;
            }
            catch (Java.Lang.OutOfMemoryError)
            {
                return null;
            }
        }
    }
}
