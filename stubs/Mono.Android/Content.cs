// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res, Android.Net, Android.Database,
// Android.Provider and Android.OS of Mono.Android: contexts, intents, shared preferences (an XML file
// per name in the device's data folder, as Android keeps them), Uri, the build version (SdkInt 28) and
// the display (1080x1920, density 3).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Util;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";
        static readonly NotificationManager notificationManager = new NotificationManager();
        static readonly InputMethodManager inputMethodManager = new InputMethodManager();

        /// <summary>
        /// Every context returns one shared Resources object with fixed display metrics, whereas
        /// Android's Context.Resources gives the app's own resources, not the system ones.
        /// </summary>
        public Resources Resources => Resources.System;
        public Context ApplicationContext => AndroidHost.App;
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Only the notification and input-method names give a service here and any other name
        /// returns null; Android also provides alarm, connectivity and other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => notificationManager,
            InputMethodService => inputMethodManager,
            _ => null
        };

        /// <summary>
        /// The mode is ignored, and each name gives the one cached Prefs object, just as Android
        /// returns the same instance for a given name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Prefs.Get(name);
    }

    public class ContextWrapper : Context
    {
        Context baseContext;
        public Context BaseContext => baseContext ??= new ContextImpl();
        sealed class ContextImpl : Context { }
    }

    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000 }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        string mimeType;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        internal Type Component { get; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { mimeType = type; Data = null; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        internal IEnumerable<KeyValuePair<string, object>> Extras => extras;

        /// <summary>
        /// The title is dropped, whereas Android's CreateChooser stores it in the EXTRA_TITLE
        /// extra.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            return chooser;
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        bool Commit();
    }

    /// <summary>Shared preferences kept, as on Android, in DATA/shared_prefs/NAME.xml. A value read
    /// as another type than it was stored throws (ClassCastException on Android).</summary>
    internal sealed class Prefs : ISharedPreferences
    {
        internal static readonly Dictionary<string, Prefs> Cache = new Dictionary<string, Prefs>();
        readonly string path;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public static Prefs Get(string name)
        {
            lock (Cache)
                return Cache.TryGetValue(name, out var p) ? p : Cache[name] = new Prefs(Path.Combine(AndroidHost.DataDir, "shared_prefs", name + ".xml"));
        }

        Prefs(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                string key = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                map[key] = e.Name.LocalName switch
                {
                    "string" => e.Value,
                    "boolean" => bool.Parse(v),
                    "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "long" => long.Parse(v, CultureInfo.InvariantCulture),
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    _ => (object)e.Elements("string").Select(s => s.Value).ToList()
                };
            }
        }

        T Get<T>(string key, T defValue) { lock (map) return map.TryGetValue(key, out var v) ? (T)v : defValue; }
        public string GetString(string key, string defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get(key, defValues);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly Prefs prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            public Editor(Prefs prefs) { this.prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            /// <summary>
            /// A null set throws in ToList, whereas on Android putStringSet with null removes the
            /// key, as PutString with null does in both.
            /// </summary>
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values.ToList());

            /// <summary>
            /// A failed write throws here, whereas Android's commit returns false.
            /// </summary>
            public bool Commit()
            {
                lock (prefs.map)
                {
                    foreach (var c in changes)
                        if (c.Value == null) prefs.map.Remove(c.Key); else prefs.map[c.Key] = c.Value;
                    var root = new XElement("map", prefs.map.Select(p => p.Value switch
                    {
                        string s => new XElement("string", new XAttribute("name", p.Key), s),
                        List<string> set => new XElement("set", new XAttribute("name", p.Key), set.Select(s => new XElement("string", s))),
                        _ => new XElement(p.Value is bool ? "boolean" : p.Value is int ? "int" : p.Value is long ? "long" : "float",
                            new XAttribute("name", p.Key), new XAttribute("value", Convert.ToString(p.Value, CultureInfo.InvariantCulture).ToLowerInvariant()))
                    }));
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                    File.WriteAllText(prefs.path, "<?xml version='1.0' encoding='utf-8' standalone='yes' ?>\n" + root);
                }
                return true;
            }
        }
    }

    /// <summary>No content provider answers here: a query finds nothing.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Every query gives null, including the MediaStore Uris below, where Android's media
        /// provider returns a cursor.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri + "/" + id);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly DisplayMetrics Metrics = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };
        internal static readonly Resources System = new Resources();
        public DisplayMetrics DisplayMetrics => Metrics;

        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri: scheme, authority and (decoded) path of a hierarchical URI.</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;

        int Colon
        {
            get
            {
                int i = text.IndexOf(':'), s = text.IndexOfAny(new[] { '/', '?', '#' });
                return i > 0 && (s < 0 || i < s) ? i : -1;
            }
        }
        public string Scheme => Colon < 0 ? null : text.Substring(0, Colon);
        string Rest => text.Substring(Colon + 1).Split('?', '#')[0];
        bool Hierarchical => Colon < 0 || Rest.StartsWith("/");

        public string Authority => Rest.StartsWith("//") ? Rest.Substring(2).Split('/')[0] : null;

        string EncodedPath
        {
            get
            {
                if (!Hierarchical) return null;
                var rest = Rest;
                if (rest.StartsWith("//")) { int slash = rest.IndexOf('/', 2); rest = slash < 0 ? "" : rest.Substring(slash); }
                return rest;
            }
        }

        public string Path => EncodedPath == null ? null : global::System.Uri.UnescapeDataString(EncodedPath);

        /// <summary>Split where the encoded path has a '/', then each segment decoded (a document id may hold "%2F").</summary>
        internal IList<string> PathSegments => (EncodedPath ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(global::System.Uri.UnescapeDataString).ToList();
    }
}

namespace Android.Provider
{
    public static class DocumentsContract
    {
        /// <summary>
        /// Checks only the scheme and a "document" first segment, whereas Android also requires the
        /// authority to belong to a DocumentsProvider and accepts tree/ID/document/ID Uris, which
        /// give false here.
        /// </summary>
        public static bool IsDocumentUri(Android.Content.Context context, Android.Net.Uri uri)
            => uri.Scheme == "content" && uri.PathSegments.Count == 2 && uri.PathSegments[0] == "document";

        /// <summary>
        /// Takes the second segment without checking it. Android returns the fourth segment for a
        /// tree Uri and throws IllegalArgumentException for other shapes, while here a shorter path
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetDocumentId(Android.Net.Uri uri) => uri.PathSegments[1];
    }

    public static class MediaStore
    {
        public static class Images { public static class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media"); } }
        public static class Video { public static class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media"); } }
        public static class Audio { public static class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media"); } }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Process
    {
        public static int MyPid() => global::System.Environment.ProcessId;

        /// <summary>Killing the app's own process ends the app (the device reports it).</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) AndroidHost.Kill();
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(global::System.IO.Path.Combine(AndroidHost.DataDir, "sdcard"));
    }
}
