// Stand-in for the Firebase bindings (Xamarin.Firebase.Iid, Xamarin.Firebase.Messaging): the instance
// id token (made once, kept in the data folder's shared preferences as Firebase keeps it) and the two
// services, to which the system hands INSTANCE_ID_EVENT and MESSAGING_EVENT intents (see AndroidHost).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content;

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token
        {
            get
            {
                lock (this)
                {
                    var prefs = Prefs.Get("com.google.android.gms.appid");
                    var token = prefs.GetString("|T|*", null);
                    if (token == null)
                    {
                        token = Url(RandomNumberGenerator.GetBytes(8)).Substring(0, 11) + ":APA91b" + Url(RandomNumberGenerator.GetBytes(100)).Substring(0, 134);
                        prefs.Edit().PutString("|T|*", token).Commit();
                    }
                    return token;
                }
            }
        }

        static string Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }

        internal override void HandleIntent(Intent intent)
        {
            if (intent.Action == "com.google.firebase.INSTANCE_ID_EVENT") OnTokenRefresh();
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data) { Data = data; }
        /// <summary>The data payload.</summary>
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>A data message arrives as the string extras of the intent.</summary>
        internal override void HandleIntent(Intent intent)
        {
            if (intent.Action == "com.google.firebase.MESSAGING_EVENT")
                OnMessageReceived(new RemoteMessage(intent.Extras.Where(e => e.Value is string).ToDictionary(e => e.Key, e => (string)e.Value)));
        }
    }
}
