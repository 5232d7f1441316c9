/*
 * Application subclass that holds app-wide UI helpers. OnCreate stores the instance in
 * RootApplication, so screens can reach the helpers statically, and registers the notification
 * channel. One progress dialog at a time is tracked in a field. Both notification methods build an
 * optional style and hand it to Notify. Notify posts every notification on that channel with a tap
 * intent to IntroActivity, and each gets the next notificationId.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using CommonData.Packet;
using Java.Net;

namespace IManager_Native.Droid
{
    /// <summary>
    /// 앱 전체에서 쓰는 공통 기능 (진행창, 토스트, 화면 전환 애니메이션, 알림)
    /// </summary>
    [Application]
    public class IManagerApplication : Application
    {
        const string ChannelId = "IManager_channel";

        public static IManagerApplication RootApplication { get; private set; }

        /// <summary>
        /// 떠 있는 부모 메인 화면 (푸시 갱신용)
        /// </summary>
        public static Parent_Activity.ParentMainActivity ParentMainActivity { get; set; }

        ProgressDialog progressDialog;
        /// <summary>
        /// Serves both as the notification id and as its tap intent's request code; it restarts at
        /// 0 in each process, so after a restart a new notification can replace an old one still
        /// shown with the same id.
        /// </summary>
        int notificationId = 0;

        public IManagerApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RootApplication = this;

            // 안드로이드 8.0 이상은 채널이 있어야 알림이 뜬다
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Runs at every start; creating a channel whose id already exists does not change
                // the importance the user set for it.
                var channel = new NotificationChannel(ChannelId, "아이 매니저", NotificationImportance.Default);
                var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        public void ProgressStart(Activity activity, string message)
        {
            // Closes any earlier dialog first, because the field holds only one and a replaced
            // dialog would stay on screen with nothing left to close it.
            progressOFF();

            progressDialog = new ProgressDialog(activity);
            progressDialog.SetMessage(message);
            // Back cannot close the dialog, so every ProgressStart needs a later progressOFF.
            progressDialog.SetCancelable(false);
            progressDialog.Show();
        }

        public void progressOFF()
        {
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }
            progressDialog = null;
        }

        public void ShowToast(Context context, string message)
        {
            Toast.MakeText(context, message, ToastLength.Short).Show();
        }

        public void StartIntentAnimation(Activity activity)
        {
            activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

        public void FinishAnimation(Activity activity)
        {
            activity.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// 글 알림 (본문 한 줄씩)
        /// </summary>
        public void ShowNotification(string title, string body)
        {
            var style = new Android.Support.V4.App.NotificationCompat.InboxStyle();
            style.SetBigContentTitle(title);
            // A null body becomes one empty line, and empty lines are kept, so "a\n\nb" adds three
            // lines.
            foreach (string line in (body ?? "").Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                style.AddLine(line);
            }

            Notify(title, body, style);
        }

        /// <summary>
        /// 그림 알림 (그림을 못 가져오면 그림 없이)
        /// </summary>
        public void ShowImageNotification(PSA_MESSAGE_NOT packet)
        {
            // Stays null when the download or decoding fails; Notify then shows a text-only
            // notification with the same title and body.
            Android.Support.V4.App.NotificationCompat.BigPictureStyle style = null;
            try
            {
                URL url = new URL(packet.ImageUri);
                Android.Graphics.Bitmap bitmap;
                // The picture is fetched on the calling thread; any exception, for example from a
                // null or malformed ImageUri, is swallowed below.
                using (var stream = url.OpenConnection().InputStream)
                {
                    bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                }
                if (bitmap != null)
                {
                    style = new Android.Support.V4.App.NotificationCompat.BigPictureStyle();
                    style.SetBigContentTitle(packet.Title);
                    style.SetSummaryText(packet.Body);
                    style.BigPicture(bitmap);
                }
            }
            catch (Exception)
            {
            }

            Notify(packet.Title, packet.Body, style);
        }

        void Notify(string title, string body, Android.Support.V4.App.NotificationCompat.Style style)
        {
            try
            {
                var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                // The tap intent is built with the current notificationId before Notify increments
                // it, so the notification id and the request code match. On Android 8.0 and later,
                // the channel's settings replace the vibration and lights set here.
                var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                    .SetSmallIcon(Resource.Drawable.custom_small_21)
                    .SetContentTitle(title)
                    .SetContentText(body)
                    .SetChannelId(ChannelId)
                    .SetAutoCancel(true)
                    .SetContentIntent(IntroPendingIntent())
                    .SetVibrate(new long[] { 1000, 1000 })
                    .SetLights(Android.Graphics.Color.Blue, 1, 1);

                if (style != null)
                {
                    notificationBuilder.SetStyle(style);
                }

                notificationManager.Notify(notificationId++, notificationBuilder.Build());
            }
            catch (Exception e)
            {
                // Failures are only logged, so a notification that cannot be shown is lost without
                // the caller knowing.
                Android.Util.Log.Debug("", e.ToString());
            }
        }

        PendingIntent IntroPendingIntent()
        {
            var intent = new Intent(this, typeof(CommonActivity.IntroActivity));
            // If IntroActivity is already in the task, the activities above it are closed instead
            // of a new copy being stacked on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("Push_ActivityName", "IntroActivity");

            // A separate request code for each notification keeps Android from reusing one
            // PendingIntent for another, and OneShot lets each fire only once.
            return PendingIntent.GetActivity(this, notificationId, intent, PendingIntentFlags.OneShot);
        }
    }
}
