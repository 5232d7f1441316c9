// Stand-in for Android.Widget, Android.Webkit and Android.Text of Mono.Android: text views (TextChanged
// raised on every change, as TextWatchers are), buttons, edit texts, image views (what they show),
// layouts, toasts, web views, spannable text.
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set
            {
                var before = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(new SpannableString(text), 0, before.Length, text.Length));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new SpannableString(text);
            set => Text = value?.ToString();
        }

        /// <summary>
        /// The buffer type is ignored in this stub, unlike Android, which uses it to choose how the
        /// text is stored.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        /// <summary>
        /// Empty in this stub, so the font never changes, unlike Android, which applies the
        /// typeface and style.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public InputTypes InputType { get; set; }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        string source;
        /// <summary>Glide requests made for this view; a newer one (or Clear) replaces the older.</summary>
        internal int Loads;

        /// <summary>What the view shows: a drawable's name, or the path / URI of a loaded picture.</summary>
        internal string Source
        {
            get => source;
            set { source = value; ImageChanged(); }
        }

        internal virtual void ImageChanged() { }
    }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    public enum LayoutRules { RightOf = 1, CenterVertical = 15 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            readonly int[] rules = new int[22];
            public LayoutParams(int w, int h) : base(w, h) { }
            public void AddRule(LayoutRules verb) => rules[(int)verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[(int)verb] = subject;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        /// <summary>
        /// The duration is ignored in this stub, unlike Android, where it sets how long the toast
        /// stays shown.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            if (!AndroidHost.OnUiThread) throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
            AndroidHost.Toast(text);
        }
    }

    public abstract class BaseAdapter<T> : Java.Lang.Object
    {
        public abstract T this[int position] { get; }
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context) { }
        internal string Html;
        /// <summary>
        /// This stub only keeps the data: it ignores the MIME type and encoding and renders
        /// nothing, unlike Android.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding) { Html = data; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassPhone = 3 }

    public enum SpanTypes { ExclusiveExclusive = 33 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }
        public Java.Lang.ICharSequence Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    /// <summary>Text with styles over ranges; shown as its plain text.</summary>
    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;
        public SpannableString(string text) { this.text = text ?? ""; }
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // The span is checked but never stored. A bad range throws .NET's
            // IndexOutOfRangeException, not the Java IndexOutOfBoundsException that Android
            // throws.
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
        }
        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style) { }
    }
}

namespace Android.Text.Format
{
    public static class Formatter
    {
        /// <summary>Android 8+: decimal units, "1.50 MB".</summary>
        public static string FormatFileSize(Context context, long sizeBytes)
        {
            string[] units = { "B", "kB", "MB", "GB", "TB", "PB" };
            double result = sizeBytes;
            int u = 0;
            while (result > 900 && u < units.Length - 1) { result /= 1000; u++; }
            string format = u == 0 || result >= 100 ? "0" : "0.00";
            return result.ToString(format, CultureInfo.InvariantCulture) + " " + units[u];
        }
    }
}
