// Stand-in for the Lottie binding (Com.Airbnb.Lottie): LottieAnimationView plays a composition read
// from the app's assets (Assets/NAME); one that is missing or not JSON throws as Lottie does.
using System;
using System.IO;
using Android.Content;
using Android.Widget;
using Newtonsoft.Json.Linq;

namespace Com.Airbnb.Lottie
{
    public class LottieAnimationView : ImageView
    {
        public LottieAnimationView(Context context) : base(context) { }

        /// <summary>The asset shown, while no image replaced it.</summary>
        internal string AnimationName;

        /// <summary>Nothing is drawn on the stand-in: looping and playing change what it shows in no way.</summary>
        public void Loop(bool loop) { }

        public void SetAnimation(string assetName)
        {
            try { JObject.Parse(File.ReadAllText(Android.App.Res.Asset(assetName))); }
            catch (Exception e) { throw new Java.Lang.IllegalStateException("Unable to parse composition", e); }
            Source = null;
            AnimationName = assetName;
        }

        public void PlayAnimation() { }

        internal override void ImageChanged() { AnimationName = null; }
    }
}
