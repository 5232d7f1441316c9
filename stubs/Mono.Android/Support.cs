// Stand-in for the Android Support Library bindings (Xamarin.Android.Support.v4 / v7): AppCompatActivity,
// ContextCompat and ActivityCompat (permissions of the manifest are granted), NotificationCompat,
// ViewPager + PagerAdapter (pages instantiated around the current one), RecyclerView (the adapter creates
// and binds a holder per item), LinearLayoutManager, CardView.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity { }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>A permission the manifest asks for is granted; any other is not.</summary>
        public static Permission CheckSelfPermission(Context context, string permission)
            => AndroidHost.Permissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        /// <summary>Only undeclared permissions are ever requested here; Android denies those without asking.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) { }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            Style style;
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) { Res.File(icon, "Drawable", "drawable"); return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            /// <summary>
            /// Auto-cancel, the content intent, the vibration pattern, lights and extenders are
            /// accepted and then dropped, so the built notification carries none of them.
            /// NotificationCompat stores each one.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetLights(int argb, int onMs, int offMs) => this;
            public Builder SetStyle(Style style) { this.style = style; return this; }
            public Builder Extend(IExtender extender) => this;

            public Notification Build()
            {
                style?.Apply(n);
                return n;
            }
        }

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification n);
        }

        public class BigPictureStyle : Style
        {
            Bitmap picture;
            /// <summary>
            /// The big title and summary text are dropped, so only the picture reaches the
            /// notification.
            /// </summary>
            public BigPictureStyle SetBigContentTitle(string title) => this;
            public BigPictureStyle SetSummaryText(string text) => this;
            public BigPictureStyle BigPicture(Bitmap b) { picture = b; return this; }
            internal override void Apply(Notification n) { n.HasPictureStyle = true; n.Picture = picture; }
        }

        public class InboxStyle : Style
        {
            readonly List<string> lines = new List<string>();
            public InboxStyle SetBigContentTitle(string title) => this;
            public InboxStyle AddLine(string line) { lines.Add(line); return this; }
            internal override void Apply(Notification n) { n.Lines = lines; }
        }

        public interface IExtender { }

        public class WearableExtender : Java.Lang.Object, IExtender { }
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    /// <summary>Pages of the current item and one on each side exist; swiping is SetCurrentItem.</summary>
    public class ViewPager : ViewGroup
    {
        const int OffscreenPageLimit = 1;
        readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();
        PagerAdapter adapter;
        IOnPageChangeListener listener;
        IPageTransformer transformer;

        public ViewPager(Context context) : base(context) { }

        public int CurrentItem { get; private set; }
        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                    foreach (var item in items) adapter.DestroyItem(this, item.Key, item.Value);
                items.Clear();
                RemoveAllViews();
                adapter = value;
                CurrentItem = 0;
                if (adapter != null) Populate();
            }
        }

        public void SetOnPageChangeListener(IOnPageChangeListener listener) { this.listener = listener; }
        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer) { this.transformer = transformer; Populate(); }

        /// <summary>
        /// smoothScroll is ignored: the page switches at once, OnPageScrollStateChanged is never
        /// called, and OnPageScrolled reports the new position once with zero offset. A real
        /// ViewPager told to scroll smoothly reports each step and its scroll states.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) return;
            item = System.Math.Max(0, System.Math.Min(item, adapter.Count - 1));
            bool changed = item != CurrentItem;
            CurrentItem = item;
            Populate();
            if (changed) listener?.OnPageSelected(item);
            listener?.OnPageScrolled(item, 0, 0);
        }

        void Populate()
        {
            if (adapter == null) return;
            foreach (var gone in items.Keys.Where(p => System.Math.Abs(p - CurrentItem) > OffscreenPageLimit || p >= adapter.Count).ToList())
            {
                adapter.DestroyItem(this, gone, items[gone]);
                items.Remove(gone);
            }
            for (int p = System.Math.Max(0, CurrentItem - OffscreenPageLimit); p <= System.Math.Min(adapter.Count - 1, CurrentItem + OffscreenPageLimit); p++)
                if (!items.ContainsKey(p)) items[p] = adapter.InstantiateItem(this, p);
            if (transformer != null)
                foreach (var item in items)
                    if (PageOf(item.Value) is View page) transformer.TransformPage(page, item.Key - CurrentItem);
        }

        View PageOf(Java.Lang.Object item) => Children.FirstOrDefault(c => adapter.IsViewFromObject(c, item));

        /// <summary>The page the user sees.</summary>
        internal View CurrentPage => items.TryGetValue(CurrentItem, out var item) ? PageOf(item) : null;

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public interface IPageTransformer
        {
            void TransformPage(View page, float position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            => throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            => throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");
        public virtual float GetPageWidth(int position) => 1f;
    }
}

namespace Android.Support.V7.Widget
{
    public class CardView : FrameLayout { public CardView(Context context) : base(context) { } }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    /// <summary>Lays out a holder per item (created by the adapter, then bound) once it has both an
    /// adapter and a layout manager; Notify* rebinds.</summary>
    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;
        LayoutManager layout;

        public RecyclerView(Context context) : base(context) { }

        public void SetLayoutManager(LayoutManager layout) { this.layout = layout; Refresh(); }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null) this.adapter.Owner = null;
            holders.Clear();
            RemoveAllViews();
            this.adapter = adapter;
            if (adapter != null) adapter.Owner = this;
            Refresh();
        }

        /// <summary>
        /// A holder is created for every item, none is ever recycled, and every holder is rebound
        /// on each refresh. RecyclerView creates holders only for items on screen and binds them as
        /// they scroll into view.
        /// </summary>
        void Refresh()
        {
            if (adapter == null || layout == null) return;
            int count = adapter.ItemCount;
            while (holders.Count > count)
            {
                RemoveView(holders[^1].ItemView);
                holders.RemoveAt(holders.Count - 1);
            }
            for (int i = 0; i < count; i++)
            {
                if (i == holders.Count)
                {
                    var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                    holders.Add(holder);
                    AddView(holder.ItemView);
                }
                Bind(i);
            }
        }

        void Bind(int position)
        {
            if (adapter == null || layout == null || position < 0 || position >= holders.Count) return;
            holders[position].Position = position;
            adapter.OnBindViewHolder(holders[position], position);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void NotifyDataSetChanged() => Owner?.Refresh();
            public void NotifyItemChanged(int position) => Owner?.Bind(position);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int Position { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }
}
