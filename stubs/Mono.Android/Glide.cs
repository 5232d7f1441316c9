// Stand-in for the Glide binding (Xamarin.Android.Glide, Bumptech.Glide): loads a drawable resource, a
// file path, a file:// Uri or an http(s) URL into an ImageView. Resources load at once; the others on a
// worker thread, decoded by SkiaSharp (scaled down to OverrideOf), then delivered on the UI thread to the
// request listener and, unless it consumed them, to the view.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;
using SkiaSharp;

namespace Bumptech.Glide
{
    public sealed class Glide : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored here, so requests are not tied to an activity's lifecycle as they
        /// are in Glide.
        /// </summary>
        public static RequestManager With(Context context) => new RequestManager();
    }

    public sealed class RequestManager : Java.Lang.Object
    {
        internal RequestManager() { }
        public RequestBuilder Load(int resourceId) => new RequestBuilder(resourceId);
        public RequestBuilder Load(string model) => new RequestBuilder(model);
        public RequestBuilder Load(Android.Net.Uri uri) => new RequestBuilder(uri);

        /// <summary>Cancels the view's request and empties it.</summary>
        public void Clear(View view)
        {
            if (view is ImageView image) { image.Loads++; image.Source = null; }
        }
    }

    public sealed class RequestBuilder : Java.Lang.Object
    {
        readonly object model;
        RequestOptions options = new RequestOptions();
        IRequestListener listener;

        internal RequestBuilder(object model) { this.model = model; }

        public RequestBuilder Apply(RequestOptions o) { options = options.With(o); return this; }
        public RequestBuilder Listener(IRequestListener l) { listener = l; return this; }

        public ITarget Into(ImageView view)
        {
            int load = ++view.Loads;
            var target = new ImageViewTarget();
            if (model is int id)
            {
                string name = Drawables.Name(id);
                Bitmap bitmap = listener == null ? null : BitmapFactory.Decode(File.ReadAllBytes(Res.File(id, "Drawable", "drawable")));
                Deliver(view, load, target, bitmap, name, null, DataSource.Local);
                return target;
            }
            Interlocked.Increment(ref AndroidHost.InFlight);
            Task.Run(() =>
            {
                Bitmap bitmap = null;
                Exception error = null;
                try { bitmap = Fetch(); } catch (Exception e) { error = e; }
                AndroidHost.Post(() => Deliver(view, load, target, bitmap, model.ToString(), error, IsRemote ? DataSource.Remote : DataSource.Local));
                Interlocked.Decrement(ref AndroidHost.InFlight);
            });
            return target;
        }

        bool IsRemote => model?.ToString() is string s && (s.StartsWith("http://") || s.StartsWith("https://"));

        Bitmap Fetch()
        {
            string s = model?.ToString() ?? throw new ArgumentException("Received null model");
            byte[] data;
            if (IsRemote) data = Java.Net.URLConnection.Http.GetByteArrayAsync(s).GetAwaiter().GetResult();
            else if (s.StartsWith("/")) data = File.ReadAllBytes(s);
            else if (Android.Net.Uri.Parse(s) is var uri && uri.Scheme == "file") data = File.ReadAllBytes(uri.Path);
            else throw new NotSupportedException("No loader for " + s);
            var bitmap = BitmapFactory.Decode(data) ?? throw new IOException("Not a picture: " + s);
            if (options.Width > 0 && (bitmap.Width > options.Width || bitmap.Height > options.Height))
            {
                float scale = Math.Min((float)options.Width / bitmap.Width, (float)options.Height / bitmap.Height);
                var info = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
                bitmap = new Bitmap(bitmap.Sk.Resize(info, new SKSamplingOptions(SKFilterMode.Linear)));
            }
            return bitmap;
        }

        void Deliver(ImageView view, int load, ITarget target, Bitmap bitmap, string source, Exception error, DataSource dataSource)
        {
            if (view.Loads != load) return;
            var modelObject = model as Java.Lang.Object;
            if (error == null)
            {
                // This stub has no cache, so the data source is only ever Local or Remote and the
                // first-resource flag is always true, whereas Glide also reports memory and disk
                // cache hits.
                if (listener != null && listener.OnResourceReady(new BitmapDrawable(bitmap), modelObject, target, dataSource, true)) return;
                view.Source = source;
            }
            else
            {
                if (listener != null && listener.OnLoadFailed(new GlideException(error.Message), modelObject, target, true)) return;
                view.Source = options.ErrorId != 0 ? Drawables.Name(options.ErrorId) : null;
            }
        }

        sealed class ImageViewTarget : Java.Lang.Object, ITarget { }
    }
}

namespace Bumptech.Glide.Load
{
    public enum DataSource { Local, Remote, DataDiskCache, ResourceDiskCache, MemoryCache }
}

namespace Bumptech.Glide.Load.Engine
{
    public class GlideException : Java.Lang.Exception
    {
        public GlideException(string message) : base(message) { }
    }
}

namespace Bumptech.Glide.Request
{
    public interface IRequestListener
    {
        bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3);
        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4);
    }

    public class RequestOptions : Java.Lang.Object
    {
        internal int Width, Height, ErrorId;

        /// <summary>
        /// This method and CircleCropTransform return empty options, so no cache is skipped and no
        /// circular crop is applied, unlike Glide; only size and error id survive With.
        /// </summary>
        public static RequestOptions SkipMemoryCacheOf(bool skipMemoryCache) => new RequestOptions();
        public static RequestOptions CircleCropTransform() => new RequestOptions();
        public static RequestOptions OverrideOf(int width, int height) => new RequestOptions { Width = width, Height = height };
        public static RequestOptions ErrorOf(int resourceId) => new RequestOptions { ErrorId = resourceId };
        public RequestOptions SkipMemoryCache(bool skip) => this;

        internal RequestOptions With(RequestOptions o) => new RequestOptions
        {
            Width = o.Width != 0 ? o.Width : Width,
            Height = o.Height != 0 ? o.Height : Height,
            ErrorId = o.ErrorId != 0 ? o.ErrorId : ErrorId
        };
    }
}

namespace Bumptech.Glide.Request.Target
{
    public interface ITarget { }
}
