/*
 * Collects a child's name and birthday, both parents' names and phone numbers and an optional
 * photo, then submits them to the server. The academy picked on the search screen arrives as a
 * JSON extra. The submit button appears only once all six fields have text. Submitting checks the
 * birthday and opens a confirmation dialog. When the dialog returns Ok, three server calls run in
 * a fixed order: academy, then parent, then child, each starting only if the one before succeeded.
 * A picked photo is shown through Glide, and UpdateString records its converted data for the child
 * upload.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using CommonData;
using CommonData.Data;
using Java.IO;
using System;
using System.Globalization;
using Android;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Net;
using Android.Provider;
using CommonData.Packet;
using IManager_Native.Manager;
using Android.Text.Format;
using IManager_Native.Droid.DialogActivity;
using Android.Support.V7.Widget;
using System.Threading.Tasks;
using IManager_Native.Droid.Utill;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Newtonsoft.Json;
using Android.Webkit;

namespace IManager_Native.Droid.Parent_Activity
{
    [Activity(Label = "아이 매니저", Icon = "@drawable/icon", Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class InsertChildInfoActivity : AppCompatActivity
    {
        /// <summary>
        /// Rebuilt from the JSON "Academy" extra; it stays null when that extra is missing or
        /// empty, and UpdateSchool sends it unchanged.
        /// </summary>
        Academy AcademyData;
        string GetActivityName = "";

        Button ButtonPhoto;
        ImageView ImageViewSoloChildPhoto, ImageViewChildPhoto;
        EditText EditTextChildName, EditTextBirthday, EditTextMomName, EditTextMomPhoneNumber, EditTextFatherName, EditTextFatherPhoneNumber;
        Button ButtonAddChildParent;

        View IncludeCommonMain;
        ImageView ImageViewCommonTitle, ImageViewLeft;
        Button ButtonLeft;
        TextView TextViewCommonTitle;
        /// <summary>
        /// Photo state shared between the picker flow and UpdateChild: only UpdateString sets
        /// IsChildPhoto and ConvertChildPhoto, a picked file sets ExtraSuffix, and UpdateChild
        /// clears ConvertChildPhoto when no photo was accepted.
        /// </summary>
        bool IsChildPhoto = false;
        string ConvertChildPhoto = "", ExtraSuffix = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_insert_child_info);
            InitSetting();
            InitView();
        }

        void InitSetting()
        {
            GetActivityName = Intent.GetStringExtra("Activity");
            string academy = Intent.GetStringExtra("Academy");

            if (!string.IsNullOrEmpty(academy))
            {
                AcademyData = Newtonsoft.Json.JsonConvert.DeserializeObject<Academy>(academy);
            }
        }

        void InitView()
        {
            // InitTopLayout must run first because it assigns ImageViewLeft, which this method
            // later makes focusable; reversing the order would dereference a null field.
            InitTopLayout();

            ButtonPhoto = FindViewById<Button>(Resource.Id.buttonPhoto);
            ImageViewSoloChildPhoto = FindViewById<ImageView>(Resource.Id.imageViewSoloChildPhoto);
            ImageViewChildPhoto = FindViewById<ImageView>(Resource.Id.imageViewChildPhoto);

            EditTextChildName = FindViewById<EditText>(Resource.Id.editTextChildName);
            EditTextBirthday = FindViewById<EditText>(Resource.Id.editTextBirthDay);
            EditTextMomName = FindViewById<EditText>(Resource.Id.editTextMomName);
            EditTextMomPhoneNumber = FindViewById<EditText>(Resource.Id.editTextMomPhoneNumber);
            EditTextFatherName = FindViewById<EditText>(Resource.Id.editTextFatherName);
            EditTextFatherPhoneNumber = FindViewById<EditText>(Resource.Id.editTextFatherPhoneNumber);

            ButtonAddChildParent = FindViewById<Button>(Resource.Id.buttonAddChildParent);
            // The submit button starts hidden; TextChangeCheck shows it only when every field has
            // text.
            ButtonAddChildParent.Visibility = ViewStates.Gone;

            ImageViewChildPhoto.Visibility = ViewStates.Gone;

            ImageViewLeft.Focusable = true;
            ImageViewLeft.FocusableInTouchMode = true;

            ButtonPhoto.Click += ButtonPhoto_Click;
            // All six fields share one handler, so any edit rechecks the whole form rather than
            // only the field that changed.
            EditTextChildName.TextChanged += TextChangeCheck;
            EditTextBirthday.TextChanged += TextChangeCheck;
            EditTextMomName.TextChanged += TextChangeCheck;
            EditTextMomPhoneNumber.TextChanged += TextChangeCheck;
            EditTextFatherName.TextChanged += TextChangeCheck;
            EditTextFatherPhoneNumber.TextChanged += TextChangeCheck;

            // Phone-class input brings up a numeric phone keypad for both parent numbers.
            EditTextMomPhoneNumber.InputType = InputTypes.ClassPhone;
            EditTextFatherPhoneNumber.InputType = InputTypes.ClassPhone;

            ButtonAddChildParent.Click += ButtonAddChildParent_Click;
        }

        void InitTopLayout()
        {
            IncludeCommonMain = FindViewById<View>(Resource.Id.includeCommonMain);
            ImageViewCommonTitle = InitCommonView.ImageViewMain(IncludeCommonMain);
            ButtonLeft = InitCommonView.ButtonLeft(IncludeCommonMain);
            ImageViewLeft = InitCommonView.ImageViewLeft(IncludeCommonMain);
            TextViewCommonTitle = InitCommonView.TextView(IncludeCommonMain);

            ImageViewCommonTitle.Visibility = ViewStates.Gone;
            TextViewCommonTitle.Text = "아이정보 입력";
            Glide.With(this).Load(Resource.Drawable.back).Into(ImageViewLeft);
            ButtonLeft.Click += ButtonLeft_Click;
        }

        void ButtonLeft_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Closes without setting a result and plays the app's finish transition; the header back
        /// button also ends up here.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            IManagerApplication.RootApplication.FinishAnimation(this);
        }

        void ButtonAddChildParent_Click(object sender, EventArgs e)
        {
            // Accepts only eight characters that parse as yyyyMMdd: 20190305 passes, 2019035 fails
            // the length test, and 20191305 fails the parse because month 13 does not exist.
            if (EditTextBirthday.Text.Length != 8 || !DateTime.TryParseExact(EditTextBirthday.Text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                IManagerApplication.RootApplication.ShowToast(this, "생일을 정확히 입력해주세요");
                return;
            }

            // The confirmation dialog gets each parent as one "name | phone" string; the server
            // calls later read the raw fields, not these strings.
            string momInfo = string.Format("{0} | {1}", EditTextMomName.Text, EditTextMomPhoneNumber.Text);
            string fatherInfo = string.Format("{0} | {1}", EditTextFatherName.Text, EditTextFatherPhoneNumber.Text);

            Intent intent = new Intent(this, typeof(CheckChildInfoDialogActivity));
            intent.PutExtra("ChildName", EditTextChildName.Text);
            intent.PutExtra("ChildBirthday", EditTextBirthday.Text);
            intent.PutExtra("MomInfo", momInfo);
            intent.PutExtra("FatherInfo", fatherInfo);
            // Request code 1 returns through OnActivityResult, where an Ok result starts the
            // academy, parent and child updates.
            StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Rechecks the whole form on every keystroke; clearing any single field hides the submit
        /// button again.
        /// </summary>
        void TextChangeCheck(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(EditTextChildName.Text) &&
                !string.IsNullOrEmpty(EditTextBirthday.Text) &&
                !string.IsNullOrEmpty(EditTextMomName.Text) &&
                !string.IsNullOrEmpty(EditTextMomPhoneNumber.Text) &&
                !string.IsNullOrEmpty(EditTextFatherName.Text) &&
                !string.IsNullOrEmpty(EditTextFatherPhoneNumber.Text))
            {
                ButtonAddChildParent.Visibility = ViewStates.Visible;
            }
            else
            {
                ButtonAddChildParent.Visibility = ViewStates.Gone;
            }
        }

        void ButtonPhoto_Click(object sender, EventArgs e)
        {
            CheckPermission();
        }

        #region PermissionMethod
        /// <summary>
        /// Checks write storage first, then read storage. A missing permission is requested on its
        /// own and the tap ends there, so the picker opens only on a tap where both are already
        /// granted. Devices below Lollipop go straight to the picker.
        /// </summary>
        void CheckPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.WriteExternalStorage }, 0);
                }
                else if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.ReadExternalStorage }, 0);
                }
                else
                {
                    Intent intent = new Intent();
                    intent.SetType("image/*");
                    intent.SetAction(Intent.ActionGetContent);
                    // Opens a chooser for any image type; the pick comes back to OnActivityResult
                    // under request code 1000.
                    StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
                }
            }
            else
            {
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), 1000);
            }
        }
        #endregion

        #region OnActivityResult
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 1 is the confirmation dialog and code 1000 is the image picker; any other code,
            // or a result other than Ok, does nothing here.
            switch (requestCode)
            {
                case 1:
                    if (resultCode == Result.Ok)
                    {
                        IManagerApplication.RootApplication.ProgressStart(this, "아이 정보를 업데이트 중 입니다");
                        UpdateSchoolInfoTask();
                    }
                    break;
                case 1000:
                    if (resultCode == Result.Ok)
                    {
                        // Clears any previous Glide load on the photo view before a new picture is
                        // loaded into it.
                        Glide.With(this).Clear(ImageViewChildPhoto);
                        IManagerApplication.RootApplication.ProgressStart(this, "사진을 가져오는 중입니다 :)");

                        string uriPath = data.Data.ToString();
                        var uri = Android.Net.Uri.Parse(uriPath);

                        // Turns the content URI into a file path. Its extension without the dot
                        // becomes ExtraSuffix, so a path ending in photo.jpg gives "jpg".
                        string RealImagePath = GetRealFilePathUtill.getPath(this, uri);

                        ExtraSuffix = System.IO.Path.GetExtension(RealImagePath).Replace(".", "");

                        // Converts 250 density-independent pixels to pixels: density 2.0 gives 500
                        // and 3.0 gives 750. The picture is decoded at that square size.
                        int size = (int)(250 * Resources.DisplayMetrics.Density);

                        ImageViewSoloChildPhoto.Visibility = ViewStates.Gone;
                        ImageViewChildPhoto.Visibility = ViewStates.Visible;

                        // Skipping the memory cache means a newly picked picture is decoded fresh
                        // rather than taken from an earlier decode. The listener receives this
                        // activity and the real file path.
                        Glide.With(this)
                            .Load(uri)
                            .Listener(new GlideImageLoadManager()
                            {
                                ImageViewTarget = ImageViewChildPhoto,
                                Mode = Mode.InsertChild,
                                insertChildInfoActivity = this,
                                RealImagePath = RealImagePath
                            })
                            .Apply(RequestOptions.OverrideOf(size, size)
                                .SkipMemoryCache(true))
                            .Apply(RequestOptions
                                .SkipMemoryCacheOf(true))
                            .Into(ImageViewChildPhoto);

                        // Glide's Into queues the load and returns, so the progress dialog closes
                        // straight away rather than when the image finishes loading.
                        IManagerApplication.RootApplication.progressOFF();
                    }
                    break;
            }
        }

        /// <summary>
        /// Public so other code can report a converted photo. It marks the photo as accepted, keeps
        /// the converted data for UpdateChild, and redraws the view circle-cropped from the file
        /// path.
        /// </summary>
        public void UpdateString(string convertPhoto, string realPath)
        {
            IsChildPhoto = true;
            ConvertChildPhoto = convertPhoto;

            Glide.With(this).Load(realPath)
                .Apply(RequestOptions.CircleCropTransform()).Into(ImageViewChildPhoto);
        }
        #endregion

        #region UpdateTask
        /// <summary>
        /// First of three chained steps. Each runs its network call on a thread-pool thread through
        /// Task.Run and resumes here on the UI thread. A null packet or any result other than None
        /// stops the chain, closes the progress dialog and shows a retry toast.
        /// </summary>
        async void UpdateSchoolInfoTask()
        {
            var packet = await Task.Run(() => UpdateSchool());

            if (packet?.Result == ErrorType.None)
            {
                UpdateParentInfoTask();
            }
            else
            {
                IManagerApplication.RootApplication.progressOFF();
                IManagerApplication.RootApplication.ShowToast(this, "아이 정보를 업데이트 하지 못 했어요\n다시 시도해주세요");
            }
        }

        PAS_UPDATE_PARENT_ACADMEY_ACK UpdateSchool()
        {
            return PacketManager.UpdateSchool(AcademyData);
        }

        async void UpdateParentInfoTask()
        {
            var packet = await Task.Run(() => UpdateParent());

            if (packet?.Result == ErrorType.None)
            {
                UpdateChildInfoTask();
            }
            else
            {
                IManagerApplication.RootApplication.progressOFF();
                IManagerApplication.RootApplication.ShowToast(this, "아이 정보를 업데이트 하지 못 했어요\n다시 시도해주세요");
            }
        }

        /// <summary>
        /// Closes the progress dialog before checking the result. A None result or a null packet
        /// opens ParentMainActivity and finishes this screen; a non-null packet with any other
        /// result leaves the user on this screen.
        /// </summary>
        async void UpdateChildInfoTask()
        {
            PAS_UPDATE_CHILD_ACK packet = await Task.Run(() => UpdateChild());
            IManagerApplication.RootApplication.progressOFF();
            if (packet != null)
            {
                if (packet.Result == ErrorType.None)
                {
                    Intent intent_parent = new Intent(this, typeof(ParentMainActivity));
                    StartActivity(intent_parent);
                    Finish();
                    IManagerApplication.RootApplication.StartIntentAnimation(this);
                }
            }
            else
            {
                Intent intent_parent = new Intent(this, typeof(ParentMainActivity));
                StartActivity(intent_parent);
                Finish();
                IManagerApplication.RootApplication.StartIntentAnimation(this);
            }
        }

        PAS_UPDATE_CHILD_ACK UpdateChild()
        {
            PictureType pictureType = PictureType.Unknown;

            // A picture is marked Binary only after UpdateString has run. Otherwise the type is
            // Unknown and the converted data is cleared, so no stale photo string is uploaded.
            if (IsChildPhoto)
            {
                pictureType = PictureType.Binary;
            }
            else
            {
                pictureType = PictureType.Unknown;
                ConvertChildPhoto = "";
            }

            DateTime convertBirthDay = new DateTime();

            // Rebuilds the date from fixed positions: "20190305" becomes "2019.03.05" before
            // Convert.ToDateTime. An empty field leaves the default DateTime (DateTime.MinValue).
            if (!string.IsNullOrEmpty(EditTextBirthday.Text))
            {
                string year = EditTextBirthday.Text.Substring(0, 4);
                string month = EditTextBirthday.Text.Substring(4, 2);
                string date = EditTextBirthday.Text.Substring(6, 2);
                convertBirthDay = Convert.ToDateTime(string.Format("{0}.{1}.{2}", year, month, date));
            }

            return PacketManager.UpdateChildInfo(-1, EditTextChildName.Text, convertBirthDay,
                IsChildPhoto, pictureType, ConvertChildPhoto, ExtraSuffix, "");
        }

        /// <summary>
        /// Sends the four raw parent fields, not the "name | phone" strings built for the dialog.
        /// </summary>
        PAS_UPDATE_PARENT_INFO_ACK UpdateParent()
        {
            return PacketManager.UpdateParentInfo(EditTextMomName.Text, EditTextMomPhoneNumber.Text,
                EditTextFatherName.Text, EditTextFatherPhoneNumber.Text);
        }
        #endregion

        /// <summary>
        /// Delegates to Android's Formatter, which turns a byte count into a short readable size
        /// string for this context.
        /// </summary>
        string FormatFileSize(long fileLength)
        {
            return Formatter.FormatFileSize(this, fileLength);
        }
    }
}
