// Stand-in for Android.Views, Android.Views.Animations, Android.Views.InputMethods and Android.Util of
// Mono.Android: the view tree (ids, visibility, translation, click and key events), the layout inflater
// that reads the app's own Resources/layout XML (ids mapped through the app's Resource.Id), the window,
// display metrics and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum OverScrollMode { Always = 0, IfContentScrolls = 1, Never = 2 }
    public enum WindowFeatures { NoTitle = 1 }

    [Flags]
    public enum WindowManagerFlags { DimBehind = 0x2, BlurBehind = 0x4, Dither = 0x1000 }

    public enum Keycode { Enter = 66 }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string message, Exception cause = null) : base(message, cause) { }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        internal string XmlId, Background;
        IOnKeyListener keyListener;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        internal ViewGroup Parent { get; set; }
        public ViewStates Visibility { get; set; }
        public float TranslationX { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public OverScrollMode OverScrollMode { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>
        /// Always null, whereas Android returns the token of the window the view is attached to.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click;

        /// <summary>A click: the click listeners run; true when there was one.</summary>
        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetOnKeyListener(IOnKeyListener l) { keyListener = l; }
        public virtual bool DispatchKeyEvent(KeyEvent e) => keyListener != null && keyListener.OnKey(this, e.KeyCode, e);

        /// <summary>
        /// Only the view's own Focusable flag and visibility decide the result, and no focused view
        /// is recorded. Android also requires the view to be enabled and, in touch mode,
        /// FocusableInTouchMode, and then moves focus to it.
        /// </summary>
        public bool RequestFocus() => Focusable && Visibility == ViewStates.Visible;
        /// <summary>
        /// Padding is dropped, as are animations passed to StartAnimation, and OnDraw is never
        /// called.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>The drawable must be shipped; the screen names it as the view's background.</summary>
        public void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Drawables.Name(resid); }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public void StartAnimation(Animation animation) { }
        protected virtual void OnDraw(Canvas canvas) { }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => id != NoId && Id == id ? this : null;

        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        internal IReadOnlyList<View> Children => children;

        public void AddView(View child)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveView(View view)
        {
            if (view != null && children.Remove(view)) view.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        public void SetClipToPadding(bool clipToPadding) { }

        internal override View Find(int id)
        {
            if (base.Find(id) != null) return this;
            foreach (var c in children)
                if (c.Find(id) is View v) return v;
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        internal ViewPropertyAnimator(View view) { this.view = view; }
        /// <summary>The animation ends where it goes; the stand-in puts the view there at once.</summary>
        public ViewPropertyAnimator TranslationX(float value) { view.TranslationX = value; return this; }
        public ViewPropertyAnimator WithLayer() => this;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(-1, -1) { }
        public WindowManagerFlags Flags { get; set; }
        public float DimAmount { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) { Attributes.Flags |= flags; }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public void SetDimAmount(float amount) { Attributes.DimAmount = amount; }
    }

    /// <summary>Inflates the app's layout XML files (Resources/layout) into views.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        const string Tools = "http://schemas.android.com/tools";
        static readonly Dictionary<string, Func<Context, View>> classes = new Dictionary<string, Func<Context, View>>
        {
            ["View"] = c => new View(c), ["TextView"] = c => new TextView(c), ["Button"] = c => new Button(c),
            ["EditText"] = c => new EditText(c), ["ImageView"] = c => new ImageView(c), ["LinearLayout"] = c => new LinearLayout(c),
            ["RelativeLayout"] = c => new RelativeLayout(c), ["FrameLayout"] = c => new FrameLayout(c), ["ScrollView"] = c => new ScrollView(c),
            ["WebView"] = c => new WebView(c), ["android.support.v7.widget.RecyclerView"] = c => new RecyclerView(c),
            ["android.support.v4.view.ViewPager"] = c => new ViewPager(c), ["android.support.v7.widget.CardView"] = c => new CardView(c),
            ["com.airbnb.lottie.LottieAnimationView"] = c => new Com.Airbnb.Lottie.LottieAnimationView(c),
        };
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Load(resource));
            // When attachToRoot is false the root is ignored, whereas Android still uses it to
            // give the inflated view its layout parameters from the XML.
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        static XElement Load(int layout) => XDocument.Load(Res.File(layout, "Layout", "layout"), LoadOptions.SetLineInfo).Root;

        static string Ref(string value) => value.Substring(value.IndexOf('/') + 1);

        View Build(XElement e)
        {
            string name = e.Name.LocalName;
            if (name == "include")
            {
                var included = Build(Load(Res.Id("Layout", Ref((string)e.Attribute("layout")))));
                Apply(e, included);
                return included;
            }
            // Only tags listed in classes can be inflated. Any other tag, even a platform widget
            // or a fully qualified custom view that Android would create by reflection, throws
            // InflateException.
            if (!classes.TryGetValue(name, out var create))
                throw new InflateException($"Binary XML file line #{((IXmlLineInfo)e).LineNumber}: Error inflating class {name}");
            var view = create(context);
            Apply(e, view);
            foreach (var child in e.Elements())
            {
                if (!(view is ViewGroup group))
                    throw new InflateException($"Binary XML file line #{((IXmlLineInfo)child).LineNumber}: {name} cannot hold views");
                group.AddView(Build(child));
            }
            return view;
        }

        static void Apply(XElement e, View view)
        {
            // Only the attributes handled below have any effect; layout sizes, margins, colours
            // and the rest are dropped, while Android applies them.
            foreach (var a in e.Attributes().Where(a => a.Name.NamespaceName != Tools))
            {
                string v = a.Value;
                switch (a.Name.LocalName)
                {
                    case "id":
                        view.XmlId = Ref(v);
                        view.Id = Res.Id("Id", view.XmlId);
                        break;
                    case "visibility":
                        view.Visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                        break;
                    // The text is used as written, so a @string/ reference stays literal text
                    // instead of being resolved to the string resource; only the escape \n becomes
                    // a line break.
                    case "text" when view is TextView t:
                        t.Text = v.Replace("\\n", "\n");
                        break;
                    case "src" when view is ImageView i && v.StartsWith("@drawable/"):
                        i.Source = Drawables.Name(Res.Id("Drawable", Ref(v)));
                        break;
                    // The drawable is only looked up, which throws if it is missing; it is never
                    // set as the view's Background, whereas Android draws it.
                    case "background" when v.StartsWith("@drawable/"):
                        Drawables.Name(Res.Id("Drawable", Ref(v)));
                        break;
                    case "lottie_fileName" when view is Com.Airbnb.Lottie.LottieAnimationView l:
                        l.SetAnimation(v);
                        break;
                }
            }
        }
    }

    /// <summary>Drawable resources: the name of a shipped drawable, or NotFoundException.</summary>
    internal static class Drawables
    {
        public static string Name(int id) => System.IO.Path.GetFileNameWithoutExtension(Res.File(id, "Drawable", "drawable")).Split('.')[0];
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }

    public static class AnimationUtils
    {
        /// <summary>Reads the anim resource (Resources/anim); a missing one throws.</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            // The XML is parsed only to check that it exists and loads; the returned Animation
            // holds none of its contents.
            XDocument.Load(Res.File(id, "Animation", "anim"));
            return new Animation();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    /// <summary>No soft keyboard is shown on the stand-in; there is none to hide.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message, Exception cause = null) : base(message, cause) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
            => unit == ComplexUnitType.Px ? value : value * metrics.Density;
    }

    /// <summary>Logcat: written to the trace listeners.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Trace.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}
