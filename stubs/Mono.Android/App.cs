// Stand-in for Android.App of Mono.Android: Activity (lifecycle, results, the activity stack through
// AndroidHost), Application, Service, the manifest attributes, notifications, dialogs; and Android.Manifest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        /// <summary>The application context.</summary>
        public static Context Context => AndroidHost.App;
        public virtual void OnCreate() { }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        /// <summary>How the system hands an intent to the service (the Firebase services dispatch it).</summary>
        internal virtual void HandleIntent(Intent intent) { }
    }

    public class Activity : ContextWrapper
    {
        internal readonly FrameLayout Decor;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        Window window;

        public Activity() { Decor = new FrameLayout(this); }

        public Intent Intent { get; set; }
        public Window Window => window ??= new Window();
        public bool IsFinishing { get; private set; }
        ActivityAttribute Declared => GetType().GetCustomAttribute<ActivityAttribute>();
        internal bool NoHistory => Declared?.NoHistory == true;
        internal bool IsDialog => Declared?.Theme?.Contains("Dialog") == true;

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Always returns true and turns nothing on, whereas Android returns whether the feature is
        /// supported and throws if it is called after content has been added.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        /// <summary>
        /// The flag is ignored here; on Android it makes a touch outside a dialog-themed activity
        /// finish that activity.
        /// </summary>
        public void SetFinishOnTouchOutside(bool finish) { }

        public void SetContentView(int layoutResID)
        {
            Decor.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, Decor, true);
        }

        public T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (AndroidHost.OnUiThread) action(); else AndroidHost.Post(action);
        }

        public virtual void StartActivity(Intent intent) => StartActivityForResult(intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Launch(this, intent, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Post(() => AndroidHost.Remove(this));
        }

        /// <summary>Finishes this activity and those below it in the task.</summary>
        public void FinishAffinity()
        {
            foreach (var a in AndroidHost.Stack.TakeWhile(a => a != this).Append(this).ToList()) a.Finish();
        }

        /// <summary>The transition animations are anim resources; both must exist.</summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
            // Only checks that each nonzero anim resource exists, throwing for a missing one;
            // unlike Android, no transition is played.
            if (enterAnim != 0) Res.File(enterAnim, "Animation", "anim");
            if (exitAnim != 0) Res.File(exitAnim, "Animation", "anim");
        }
    }

    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }
        /// <summary>
        /// requestCode and flags are ignored here, so OneShot has no effect, unlike Android.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    /// <summary>A posted notification; the device shows "title | text" (and its inbox lines or its picture's size).</summary>
    public sealed class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;
        internal Android.Graphics.Bitmap Picture;
        internal bool HasPictureStyle;
        internal List<string> Lines;

        public override string ToString()
            => $"{Title} | {Text}{(Lines == null ? "" : " | lines: " + string.Join(" / ", Lines))}".Replace("\r", "").Replace("\n", "\\n") + (HasPictureStyle ? (Picture == null ? " | no picture" : $" | picture {Picture.Width}x{Picture.Height}") : "");

        public sealed class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) { Res.File(icon, "Drawable", "drawable"); return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            /// <summary>
            /// This setter and the next three keep nothing, so auto-cancel, the tap intent,
            /// vibration and lights never take effect, unlike Android, which applies each one.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetLights(int argb, int onMs, int offMs) => this;
            public Notification Build() => n;
        }
    }

    public enum NotificationImportance { Default = 3 }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Name and importance are dropped and only the id is kept, unlike Android, which shows the
        /// name and uses the importance.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static readonly HashSet<string> Channels = new HashSet<string>();

        public void CreateNotificationChannel(NotificationChannel channel) { lock (Channels) Channels.Add(channel.Id); }

        /// <summary>Posts the notification; from Android 8 one whose channel was not created is dropped.</summary>
        public void Notify(int id, Notification notification)
        {
            bool known;
            lock (Channels) known = notification.ChannelId != null && Channels.Contains(notification.ChannelId);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !known)
                System.Diagnostics.Trace.WriteLine($"E/NotificationService: No Channel found for channelId={notification.ChannelId}");
            else
                AndroidHost.Notification(notification.ToString());
        }
    }

    /// <summary>A dialog window over its activity; shown while Show()n and the activity lives.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        internal Activity Owner => Context as Activity;
        internal virtual string Message => null;
        public bool IsShowing { get; private set; }
        /// <summary>
        /// The flag is ignored; on Android it decides whether the back key and outside touches
        /// cancel the dialog.
        /// </summary>
        public void SetCancelable(bool flag) { }

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            AndroidHost.Dialogs.Add(this);
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            AndroidHost.Dialogs.Remove(this);
        }
    }

    public class ProgressDialog : Dialog
    {
        string message;
        public ProgressDialog(Context context) : base(context) { }
        internal override string Message => message;
        public void SetMessage(string message) { this.message = message; }
    }
}
