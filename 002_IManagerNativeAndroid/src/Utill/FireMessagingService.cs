/*
 * Receives Firebase data messages and turns those named PSA_MESSAGE_NOT into either an in-app
 * update or a system notification. OnMessageReceived reads the packet name and the packet from the
 * data map. SendNotificationNormal then picks the image or text path from UseImage and ImageUri.
 * Both paths first check ParentMainActivity.Parent. If it is set, the packet goes to its view
 * pager and no notification is shown. Otherwise a notification that opens IntroActivity is built
 * in one of three forms chosen by Android version, and it is always posted with id 0, so a new one
 * replaces the previous one.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using IManager_Native.Droid.Parent_Activity;
using Java.Net;
using Newtonsoft.Json;
using System;

namespace IManager_Native.Droid.Utill
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FireMessagingService : FirebaseMessagingService
    {
        // Log tag used by every catch block in this service.
        const string TAG = "MyFirebaseMsgService";

        public string GetData = "";
        public Intent intent;
        // Runs for each incoming message and catches every exception, so a malformed payload is
        // only logged and never stops the service.
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // "PacketName" holds a JSON-encoded string, so it is deserialized rather than read
                // raw. A missing key throws and is logged.
                string strTitle = JsonConvert.DeserializeObject<string>(message.Data["PacketName"]);

                if (string.IsNullOrEmpty(strTitle) == false)
                {
                    // Only PSA_MESSAGE_NOT is handled, and other packet names are ignored without
                    // a log entry.
                    if (strTitle == CommonData.Utill.Enum.ReqPacketList.PSA_MESSAGE_NOT.ToString())
                    {
                        CommonData.Packet.PSA_MESSAGE_NOT packet = JsonConvert.DeserializeObject<CommonData.Packet.PSA_MESSAGE_NOT>(message.Data["Packet"]);
                        SendNotificationNormal(packet);
                    }
                   
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.ToString());
            }
        }

        // Picks the notification style from the packet. The image path is used only when UseImage
        // is true and ImageUri is not null or empty. Every other case, including UseImage true
        // with no URI, takes the text path. A null packet does nothing.
        void SendNotificationNormal(CommonData.Packet.PSA_MESSAGE_NOT packet)
        {
            try
            {
                if(packet != null)
                {
                    if (packet.UseImage == false)
                    {
                        NotImageInPushMessage(packet);
                    }
                    else if (packet.UseImage)
                    {
                        if (string.IsNullOrEmpty(packet.ImageUri) == false)
                        {
                            ShowImageInPushMessage(packet);
                        }
                        else
                        {
                            NotImageInPushMessage(packet);
                        }
                    }
                }

                
            }
            catch(Exception e)
            {
                Log.Debug(TAG, e.ToString());
            }
        }

        // Shows a push that carries an image. If the parent main screen exists, the packet goes
        // there instead of the status bar.
        void ShowImageInPushMessage(CommonData.Packet.PSA_MESSAGE_NOT packet)
        {
            if (ParentMainActivity.Parent != null)
            {
                ParentMainActivity.Parent.UpdateViewPagerData(packet);

            }
            else
            {
                // ClearTop together with the "Push_ActivityName" extra starts IntroActivity and
                // closes any activities above an existing instance of it. IntroActivity can read
                // the extra to tell that it was opened from a push.
                var intent = new Intent(this, typeof(IManager_Native.Droid.CommonActivity.IntroActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("Push_ActivityName", "IntroActivity");

                // OneShot lets the pending intent fire only once, so a second tap on the same
                // notification does nothing.
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

                try
                {
                    // API 26 and later, and API 21 to 25, use the same compat builder with the
                    // channel id "IManager_channel" and a big-picture style. Below 21, a plain
                    // platform builder with a different icon and no image is used.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    {
                        var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                            .SetSmallIcon(Resource.Drawable.custom_small_21)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetChannelId("IManager_channel")
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent);

                        // The image is fetched over the network and decoded here, before the
                        // notification is posted. A failed download or decode throws into the
                        // catch below, and no notification is shown.
                        Android.Graphics.Bitmap bitmap = null;
                        if (string.IsNullOrEmpty(packet.ImageUri) == false)
                        {
                            URL url = new URL(packet.ImageUri);
                            using (var stream = url.OpenConnection().InputStream)
                            {
                                bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                            }
                        }
                        // In the expanded view, the picture is shown with the title and the body
                        // as summary text. The collapsed view keeps the normal title and text.
                        var style = new Android.Support.V4.App.NotificationCompat.BigPictureStyle();
                        style.SetBigContentTitle(packet.Title);
                        style.SetSummaryText(packet.Body);
                        style.BigPicture(bitmap);
                        notificationBuilder.SetStyle(style);
                        Android.Support.V4.App.NotificationCompat.WearableExtender wearableExtender = new Android.Support.V4.App.NotificationCompat.WearableExtender();
                        notificationBuilder.Extend(wearableExtender);
                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        // Id 0 is shared by every notification this service posts, so this
                        // replaces any earlier one.
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    else if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        // Same construction as the API 26 branch, applied to API 21 to 25.
                        var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                            .SetSmallIcon(Resource.Drawable.custom_small_21)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetChannelId("IManager_channel")
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent);

                        Android.Graphics.Bitmap bitmap = null;
                        if (string.IsNullOrEmpty(packet.ImageUri) == false)
                        {
                            URL url = new URL(packet.ImageUri);
                            using (var stream = url.OpenConnection().InputStream)
                            {
                                bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                            }
                        }
                        var style = new Android.Support.V4.App.NotificationCompat.BigPictureStyle();
                        style.SetBigContentTitle(packet.Title);
                        style.SetSummaryText(packet.Body);
                        style.BigPicture(bitmap);
                        notificationBuilder.SetStyle(style);
                        Android.Support.V4.App.NotificationCompat.WearableExtender wearableExtender = new Android.Support.V4.App.NotificationCompat.WearableExtender();
                        notificationBuilder.Extend(wearableExtender);

                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    else if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                    {
                        // The pre-Lollipop form has only an icon, title, text, auto-cancel and tap
                        // intent, with no picture or expanded style.
                        var notificationBuilder = new Notification.Builder(this);
                        notificationBuilder.SetSmallIcon(Resource.Drawable.custom_small)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent);

                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }

                }
                catch (Exception e)
                {
                    Log.Debug(TAG, e.ToString());
                }
            }
        }


        // Shows a text-only push, or hands the packet to the parent main screen when it exists.
        // Beyond the image path, this adds vibration, a blue light and an inbox style that puts
        // each body line on its own row.
        void NotImageInPushMessage(CommonData.Packet.PSA_MESSAGE_NOT packet)
        {
            // An open parent main screen gets the packet for its view pager and no system
            // notification is posted.
            if (ParentMainActivity.Parent != null)
            {
                ParentMainActivity.Parent.UpdateViewPagerData(packet);
            }
            else
            {
                var intent = new Intent(this, typeof(IManager_Native.Droid.CommonActivity.IntroActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("Push_ActivityName", "IntroActivity");

                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

                try
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    {
                        // The vibrate pattern waits 1000 ms and then vibrates for 1000 ms. The
                        // light values are on and off times in milliseconds.
                        var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                            .SetSmallIcon(Resource.Drawable.custom_small_21)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetChannelId("IManager_channel")
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent)
                            .SetVibrate(new long[] { 1000, 1000 })
                            .SetLights(Android.Graphics.Color.Blue, 1, 1);



                        // Only the two-character "\r\n" sequence splits lines, so a body that uses
                        // bare "\n" stays one inbox line. For example, "a\r\nb" gives the lines
                        // "a" and "b".
                        string[] strStringSpace = new string[] { "\r\n" };

                        // A null Body makes Split throw. The catch below logs it, and no
                        // notification is shown.
                        string[] strArray = packet.Body.Split(strStringSpace, StringSplitOptions.None);

                        int strCount = strArray.Length;

                        var style = new Android.Support.V4.App.NotificationCompat.InboxStyle();
                        style.SetBigContentTitle(packet.Title);            //큰화면에서 제목영역
                        // Each element of the split result becomes one inbox line, in order.
                        if (strCount == 0)
                        {
                            style.AddLine(strArray[0]);
                        }
                        else
                        {
                            for (int i = 0; i < strCount; i++)
                            {
                                style.AddLine(strArray[i]);
                            }
                        }

                        notificationBuilder.SetStyle(style);

                        Android.Support.V4.App.NotificationCompat.WearableExtender wearableExtender = new Android.Support.V4.App.NotificationCompat.WearableExtender();

                        notificationBuilder.Extend(wearableExtender);

                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        // Posted under the shared id 0, replacing any notification shown before.
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    else if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        // Same text-only construction as the API 26 branch, applied to API 21 to
                        // 25.
                        var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                            .SetSmallIcon(Resource.Drawable.custom_small_21)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetChannelId("IManager_channel")
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent)
                            .SetVibrate(new long[] { 1000, 1000 })
                            .SetLights(Android.Graphics.Color.Blue, 1, 1);



                        string[] strStringSpace = new string[] { "\r\n" };

                        string[] strArray = packet.Body.Split(strStringSpace, StringSplitOptions.None);

                        int strCount = strArray.Length;

                        var style = new Android.Support.V4.App.NotificationCompat.InboxStyle();
                        style.SetBigContentTitle(packet.Title);            //큰화면에서 제목영역
                        if (strCount == 0)
                        {
                            style.AddLine(strArray[0]);
                        }
                        else
                        {
                            for (int i = 0; i < strCount; i++)
                            {
                                style.AddLine(strArray[i]);
                            }
                        }

                        notificationBuilder.SetStyle(style);

                        Android.Support.V4.App.NotificationCompat.WearableExtender wearableExtender = new Android.Support.V4.App.NotificationCompat.WearableExtender();

                        notificationBuilder.Extend(wearableExtender);

                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    else if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                    {
                        // Below API 21, the platform builder gets the same vibration and light
                        // settings but no inbox style, so the body is shown as plain content text.
                        var notificationBuilder = new Notification.Builder(this);
                        notificationBuilder.SetSmallIcon(Resource.Drawable.custom_small)
                            .SetContentTitle(packet.Title)
                            .SetContentText(packet.Body)
                            .SetAutoCancel(true)
                            .SetContentIntent(pendingIntent)
                            .SetVibrate(new long[] { 1000, 1000 })
                            .SetLights(Android.Graphics.Color.Blue, 1, 1);

                        var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }

                }
                catch (Exception e)
                {
                    Log.Debug(TAG, e.ToString());
                }

            }
        }
    }
}
