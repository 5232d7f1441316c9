using Android.App;
using Android.Util;
using Firebase.Iid;

namespace IManager_Native.Droid.Utill
{
    /// <summary>
    /// The intent filter lets Firebase start this service on instance ID events, which trigger
    /// OnTokenRefresh.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            string refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token received");
            // Stored statically so other code reads the latest token.
            IManager_Native.Data.CommonStaticData.FireBaseToken = refreshedToken;
            // If you want to send messages to this application instance or
            // manage this apps subscriptions on the server side, send the
            // Instance ID token to your app server.
            SendToken(refreshedToken);
        }

        void SendToken(string refreshedToken)
        {
        }
    }
}
