/*
 * Lets a parent add a new child: the screen collects a name, an eight-digit birthday and an
 * optional gallery photo, then sends them to the server on a worker task. Picking a photo opens
 * the system picker with request code 1000. The result is shown through Glide with a
 * GlideImageLoadManager listener that is given this activity. UpdateString is the public entry
 * that stores a converted photo string. IsChildPhoto, ConvertChildPhoto and ExtraSuffix carry the
 * photo state until UpdateChild reads them when the request button is pressed. On success a dialog
 * is opened with request code 0, and when it returns this activity finishes with Result.Ok.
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
using Android.Text.Format;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using CommonData;
using CommonData.Data;
using CommonData.Packet;
using IManager_Native.Droid.DialogActivity;
using IManager_Native.Droid.Utill;
using IManager_Native.Manager;
using IManager_Native.Utill;
using Java.Lang;
using Square.OkHttp3;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace IManager_Native.Droid.Parent_Activity
{
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize), ScreenOrientation = ScreenOrientation.Portrait)]

    public class AddChildActivity : AppCompatActivity
    {
        View IncludeCommonMain;
        ImageView ImageViewCommonTitle, ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;

        ImageView ImageViewChildPhoto, ImageViewSoloChildPhoto;
        Button ButtonPhoto;
        EditText EditTextChildName, EditTextBirthday;
        Button ButtonRequest;

        /// <summary>
        /// Set to true once a gallery photo is returned; while false, UpdateChild sends no picture
        /// and clears ConvertChildPhoto.
        /// </summary>
        bool IsChildPhoto;

        /// <summary>
        /// Photo data in string form, stored by UpdateString and sent as the picture payload with
        /// PictureType.Binary.
        /// </summary>
        string ConvertChildPhoto = "";
        PictureType PictureType = PictureType.Unknown;
        /// <summary>
        /// File extension of the picked image without the dot, e.g. "/sdcard/a.jpg" gives "jpg"; it
        /// is sent along with the photo.
        /// </summary>
        string ExtraSuffix = "";

        CommonData.Data.Academy AcademyData;
        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.ActivityAddChildLayout);
           
            InitSetting();
            InitView();
        }

        void InitSetting()
        {
           
        }

        private void InitView()
        {
            InitCommonTop();

            //아이사진
            ImageViewChildPhoto = FindViewById<ImageView>(Resource.Id.AddChildImageViewChildPhoto);
            ImageViewSoloChildPhoto = FindViewById<ImageView>(Resource.Id.AddChildImageViewSoloChildPhoto);
            ButtonPhoto = FindViewById<Button>(Resource.Id.AddChildImageViewPhoto);
            //아이이름
            EditTextChildName = FindViewById<EditText>(Resource.Id.AddChildEditTextChildName);
            //생일
            EditTextBirthday = FindViewById<EditText>(Resource.Id.AddChildEditTextBirthday);
            //아이추가 완료
            ButtonRequest = FindViewById<Button>(Resource.Id.AddChildButtonRequest);

            ButtonPhoto.Click += ButtonPhoto_Click;
            ButtonRequest.Click += ButtonRequest_Click;

            // Both fields share one handler, so the request button's look is rechecked whenever
            // either text changes.
            EditTextChildName.TextChanged += CheckChildData;
            EditTextBirthday.TextChanged += CheckChildData;
        }

        

        /// <summary>
        /// Does nothing unless both fields hold text. A birthday shorter than eight characters is
        /// stopped here with a toast, and the stricter date check happens later in UpdateChild.
        /// </summary>
        private void ButtonRequest_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EditTextChildName.Text) == false && string.IsNullOrEmpty(EditTextBirthday.Text) == false)
            {
                if (EditTextBirthday.Text.Length < 8)
                {
                    IManagerApplication.RootApplication.ShowToast(this, "생일을 정확히 입력해주세요");
                    return;
                }

                InsertChildDataTask();
            }
        }

        /// <summary>
        /// Runs UpdateChild on a worker thread and handles the reply when the await resumes. A null
        /// reply means UpdateChild rejected the birthday and already opened its own dialog, so
        /// nothing more is done.
        /// </summary>
        async void InsertChildDataTask()
        {
            PAS_UPDATE_CHILD_ACK taskResult = await Task.Run(() => UpdateChild());

            if (taskResult != null)
            {
                if (taskResult.Result == ErrorType.SUCCESS)
                {
                    Intent intent = new Intent(this, typeof(CommonDialogActivity));
                    intent.PutExtra("Title", "아이 추가 완료");
                    intent.PutExtra("Message", "관리자 승인 후 아이가 추가됩니다");

                    // Request code 0 makes OnActivityResult finish this screen with Result.Ok once
                    // the dialog returns, and ChildManagementActivity reloads its list on that Ok.
                    StartActivityForResult(intent, 0);
                }
                else
                {
                    IManagerApplication.RootApplication.ShowToast(this, SEnum.ErrorTypeToString(taskResult.Result));
                }
            }
        }

        /// <summary>
        /// Builds and sends the add request. The birthday must be exactly eight characters forming
        /// a valid yyyyMMdd date. For example, "20181225" is split into "2018", "12" and "25" and
        /// converted from "2018.12.25". By contrast, "20181345" fails the parse, opens a retry
        /// dialog and returns null.
        /// </summary>
        PAS_UPDATE_CHILD_ACK UpdateChild()
        {
            // Without a chosen photo, any leftover photo string is dropped so that no picture is
            // sent.
            if (IsChildPhoto == true)
                PictureType = PictureType.Binary;
            else
            {
                PictureType = PictureType.Unknown;
                ConvertChildPhoto = "";
            }

            DateTime ValueDateTime = new DateTime();

            if (EditTextBirthday.Text.Length != 8 || !DateTime.TryParseExact(EditTextBirthday.Text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                Intent intent = new Intent(this, typeof(CommonDialogActivity));
                intent.PutExtra("Title", "생일 입력");
                intent.PutExtra("Message", "생일을 다시 입력해주세요 (ex.20181225)");

                StartActivity(intent);
                return null;
            }
            else
            {
                if (string.IsNullOrEmpty(EditTextBirthday.Text) == false)
                {
                    string year = EditTextBirthday.Text.Substring(0, 4);
                    string month = EditTextBirthday.Text.Substring(4, 2);
                    string day = EditTextBirthday.Text.Substring(6, 2);

                    ValueDateTime = Convert.ToDateTime($"{year}.{month}.{day}");
                }
            }            

            // -1 stands where ChildManagementActivity passes an existing ChildUid, so this request
            // names no existing child.
            return PacketManager.UpdateChildInfo(-1, EditTextChildName.Text, ValueDateTime, IsChildPhoto, PictureType, ConvertChildPhoto, ExtraSuffix, "");
        }
        
        

        /// <summary>
        /// Gives the request button its rounded style once both fields hold text.
        /// </summary>
        void CheckChildData(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(EditTextChildName.Text) == false && string.IsNullOrEmpty(EditTextBirthday.Text) == false)
            {
                ButtonRequest.SetBackgroundResource(Resource.Drawable.RoundcornerBtn);
            }
        }

        private void ButtonPhoto_Click(object sender, EventArgs e)
        {
            CheckPermission();
        }
        /// <summary>
        /// Both storage permissions must be granted before the picker opens. If either is missing,
        /// one permission is requested and the call returns without opening the picker, so the
        /// picker opens only on a tap that finds both already granted.
        /// </summary>
        void CheckPermission()
        {

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var write = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage);
                var read = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage);
                if (write != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 0);
                    return;
                }
                if (read != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadExternalStorage }, 0);
                    return;
                }

                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                // Request code 1000 routes the chosen image to the gallery branch of
                // OnActivityResult.
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
            }
            else
            {
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
            }
        }
        void InitCommonTop()
        {
            //상단바
            IncludeCommonMain = FindViewById<View>(Resource.Id.AddChildIncludeCommonTop);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            ImageViewCommonTitle.Visibility = ViewStates.Gone;
            TextViewCommonTitle.Text = "아이추가";

            Glide.With(this).Load(Resource.Drawable.BackBtn).Into(ImageViewLeft);

            ButtonLeft.Click += (sender, e) => { Back(sender, e); };
        }

        

        void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public override void OnBackPressed()
        {
            Finish();
            IManagerApplication.RootApplication.FinishAnimation(this);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 0 is the completion dialog, 1 leads on to ParentMainActivity, and 1000 is the
            // gallery picker.
            switch (requestCode)
            {
                case 0:
                    // The dialog's own result code is not checked, so any return from it closes
                    // this screen with Result.Ok.
                    SetResult(Result.Ok);
                    Finish();

                    IManagerApplication.RootApplication.FinishAnimation(this);
                    break;

                case 1:
                    Intent ParentUpdate = new Intent(this, typeof(ParentMainActivity));
                    StartActivity(ParentUpdate);
                    Finish();

                    IManagerApplication.RootApplication.StartIntentAnimation(this);
                    break;

                case 1000:   //갤러리
                    if (resultCode == Result.Ok)
                    {
                        IsChildPhoto = true;

                        string PhotoPath = data.Data.ToString();
                        var PhotoUri = Android.Net.Uri.Parse(PhotoPath);
                        string RealFilePath = GetRealFilePathUtill.getPath(this, PhotoUri);

                        ExtraSuffix = System.IO.Path.GetExtension(RealFilePath).Replace(".", "");
                        // Load size in pixels for 250 density-independent units; at density 3.0
                        // this is 750, so Glide targets a 750×750 image.
                        int Size = (int)(250 * this.Resources.DisplayMetrics.Density);

                        ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                        ImageViewChildPhoto.Visibility = ViewStates.Visible;

                        // The listener receives the target view, AddChild mode, this activity and
                        // the real file path. Memory caching is turned off in both Apply calls, so
                        // the picked image is decoded rather than taken from memory.
                        Glide.With(this).Load(PhotoUri)
                            .Listener(new GlideImageLoadManager() { ImageViewTarget = ImageViewChildPhoto, Mode = Mode.AddChild, addChildActivity = this, RealImagePath = RealFilePath })
                            .Apply(RequestOptions.OverrideOf(Size, Size).SkipMemoryCache(true))
                            .Apply(RequestOptions.SkipMemoryCacheOf(true))
                            .Into(ImageViewChildPhoto);
                    }
                    break;
            }
        }

        /// <summary>
        /// Marks a photo as chosen and keeps the converted string for UpdateChild, then redraws the
        /// preview from the real file path with a circle crop.
        /// </summary>
        public void UpdateString(string convertPhoto, string realImagePath)
        {
            IsChildPhoto = true;
            ConvertChildPhoto = convertPhoto;

            Glide.With(this).Load(realImagePath).Apply(RequestOptions.CircleCropTransform()).Apply(RequestOptions.SkipMemoryCacheOf(true)).Into(ImageViewChildPhoto);
        }

        string FormatFileSize(long fileLength)
        {
            return Android.Text.Format.Formatter.FormatFileSize(this, fileLength);
        }
    }
}
