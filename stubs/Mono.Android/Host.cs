// Stand-in for the Android system around the app: the main Looper (a UI thread with a
// SynchronizationContext), the activity manager's task stack, the package's resources, assets and
// manifest (read from beside the app assembly), and what leaves the app (toasts, notifications,
// intents for other apps, the picture chooser).
//
// Host-facing API (for the device console and tests); everything else in this assembly is Android's:
//   AndroidHost.Boot(applicationType, dataDir)   start the UI thread, read the app's Resource class
//        (assembly ResourceDesignerAttribute), Resources/, Assets/, Properties/AndroidManifest.xml beside
//        the assembly; create the Application and call OnCreate. dataDir keeps shared preferences.
//   AndroidHost.StartActivity(activityType)      the launcher starts an activity.
//   AndroidHost.SendToService(serviceType, intent)  start the service once and hand it the intent on a
//        worker thread, as Firebase does (INSTANCE_ID_EVENT, MESSAGING_EVENT with data extras); returns the Task.
//   AndroidHost.Run(action) / Run(func)          run on the UI thread and wait; rethrows an app crash (once the
//        app has died or ended, runs on the caller's thread: for reading what is left).
//   AndroidHost.WaitForIdle(timeoutMs)           until the UI queue is empty, no async void method of the
//        app is pending and no image load is in flight; false on timeout. (Timers are not waited for.)
//   AndroidHost.Activities / TopActivity         the activity stack, bottom first.
//   AndroidHost.ShownViews()                     the views the user sees on the top activity,
//        in tree order: Visible up the tree, not translated off the screen, a ViewPager's current page only.
//   AndroidHost.IdName(view) / Describe(view)    the "@+id/" name; one screen line (id, type, text /
//        image source / animation / web text, then the background set from code).
//   AndroidHost.ShownDialogs() / Describe(dialog) dialogs shown over the top activity (ProgressDialog message).
//   AndroidHost.TakeToasts() / TakeNotifications() / TakeSentIntents()   what was shown or sent since the last call.
//   AndroidHost.PickerRequest / Pick(path)       the open picture chooser ("image/*"); Pick answers it with a
//        file:// Uri and Result Ok.
//   AndroidHost.Back()                           the back key.
//   AndroidHost.Crash / Ended                    the exception that killed the app; Process.KillProcess called.
//   AndroidHost.Shutdown()                       stop the UI thread (Boot again starts a fresh device).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.App
{
    public static class AndroidHost
    {
        static Looper looper;
        static readonly object gate = new object();
        static readonly List<string> toasts = new List<string>(), notifications = new List<string>(), sentIntents = new List<string>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static int InFlight;

        internal static Application App;
        internal static string DataDir, AppDir;
        internal static HashSet<string> Permissions = new HashSet<string>();

        public static IReadOnlyList<Activity> Activities => Run(() => Stack.ToList());
        public static Activity TopActivity => Run(() => Stack.LastOrDefault());
        public static Exception Crash { get; private set; }
        public static bool Ended { get; private set; }
        /// <summary>The activity waiting for a picture from the chooser, and its request code.</summary>
        public static (Activity Activity, int RequestCode)? PickerRequest { get; private set; }

        public static void Boot(Type applicationType, string dataDir)
        {
            Shutdown();
            Crash = null; Ended = false; PickerRequest = null;
            Stack.Clear(); Dialogs.Clear(); services.Clear(); Prefs.Cache.Clear(); NotificationManager.Channels.Clear(); InFlight = 0;
            lock (gate) { toasts.Clear(); notifications.Clear(); sentIntents.Clear(); }
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            AppDir = Path.GetDirectoryName(applicationType.Assembly.Location);
            Res.Load(applicationType.Assembly);
            var manifest = XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml"));
            Permissions = new HashSet<string>(manifest.Descendants("uses-permission")
                .Select(e => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "name")));
            looper = new Looper();
            Run(() =>
            {
                var ctor = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
                App = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                                                 : Activator.CreateInstance(applicationType));
                App.OnCreate();
            });
        }

        public static void Shutdown() { looper?.Quit(); looper = null; }

        public static void StartActivity(Type activityType)
            => Launch(null, new Intent(App, activityType).AddFlags(ActivityFlags.NewTask), -1);

        public static Task SendToService(Type serviceType, Intent intent)
        {
            Service service = null;
            Run(() =>
            {
                if (!services.TryGetValue(serviceType, out service))
                {
                    service = services[serviceType] = (Service)Activator.CreateInstance(serviceType);
                    service.OnCreate();
                }
            });
            return Task.Run(() =>
            {
                try { service.HandleIntent(intent); }
                catch (Exception e) { Die(e); }
            });
        }

        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            var l = looper;
            if (l == null || l.IsCurrent || l.Stopped) return func();
            T result = default;
            Exception error = null;
            var done = new ManualResetEventSlim();
            l.Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; throw; }
                finally { done.Set(); }
            });
            while (!done.Wait(20) && !l.Stopped) { }
            if ((error ?? Crash) != null) ExceptionDispatchInfo.Capture(error ?? Crash).Throw();
            return result;
        }

        public static bool WaitForIdle(int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            int quiet = 0;
            while (DateTime.UtcNow < until)
            {
                if (looper == null || looper.Stopped) return true;
                quiet = looper.Idle && Volatile.Read(ref InFlight) == 0 ? quiet + 1 : 0;
                if (quiet >= 3) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static void Back() => Post(() =>
        {
            if (PickerRequest is var (activity, code))
            {
                PickerRequest = null;
                activity.DeliverResult(code, Result.Canceled, null);
            }
            else TopActivity?.OnBackPressed();
        });

        public static bool Pick(string path)
        {
            if (!(PickerRequest is var (activity, code))) return false;
            PickerRequest = null;
            var data = new Intent { Data = Android.Net.Uri.Parse("file://" + Path.GetFullPath(path)) };
            Post(() => activity.DeliverResult(code, Result.Ok, data));
            return true;
        }

        public static IReadOnlyList<View> ShownViews() => Run(() =>
        {
            var list = new List<View>();
            var top = TopActivity;
            if (top == null) return list;
            foreach (var child in top.Decor.Children) Collect(child, 0, list);
            return list;
        });

        static void Collect(View v, float dx, List<View> list)
        {
            dx += v.TranslationX;
            var width = Resources.Metrics.WidthPixels;
            if (v.Visibility != ViewStates.Visible || dx <= -width || dx >= width) return;
            list.Add(v);
            if (v is ViewPager pager) { if (pager.CurrentPage is View page) Collect(page, dx, list); }
            else if (v is ViewGroup g) foreach (var c in g.Children) Collect(c, dx, list);
        }

        public static IReadOnlyList<Dialog> ShownDialogs() => Run(() => Dialogs.Where(d => d.Owner != null && d.Owner == Stack.LastOrDefault()).ToList());

        public static string IdName(View v) => Res.Name(v.Id, "Id") ?? v.XmlId;

        public static string Describe(View v)
        {
            string what = v switch
            {
                Com.Airbnb.Lottie.LottieAnimationView l when l.AnimationName != null => "animation " + l.AnimationName,
                ImageView i => i.Source == null ? "" : "image " + i.Source,
                TextView t => Quote(t.Text),
                WebView w => w.Html == null ? "" : Quote(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(w.Html, "<[^>]*>", " "), @"\s+", " ").Trim())),
                _ => ""
            };
            return $"{IdName(v) ?? "-"} {v.GetType().Name} {what}".TrimEnd() + (v.Background == null ? "" : " background " + v.Background);
        }

        public static string Describe(Dialog d) => $"{d.GetType().Name} {Quote(d.Message)}".TrimEnd();

        static string Quote(string s) => string.IsNullOrEmpty(s) ? "" : "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";

        public static IReadOnlyList<string> TakeToasts() => Take(toasts);
        public static IReadOnlyList<string> TakeNotifications() => Take(notifications);
        public static IReadOnlyList<string> TakeSentIntents() => Take(sentIntents);

        static IReadOnlyList<string> Take(List<string> list)
        {
            lock (gate) { var copy = list.ToList(); list.Clear(); return copy; }
        }

        internal static void Log(List<string> list, string line) { lock (gate) list.Add(line); }
        internal static void Toast(string text) => Log(toasts, text);
        internal static void Notification(string text) => Log(notifications, text);

        internal static bool OnUiThread => looper != null && looper.IsCurrent;
        internal static void Post(Action action) => looper?.Post(action);

        internal static void Die(Exception e)
        {
            if (Crash == null && !Ended) Crash = e;
            looper?.Quit();
        }

        internal static void Kill() { Ended = true; looper?.Quit(); }

        /// <summary>startActivity: explicit intents create the activity on the UI thread; implicit ones leave the app.</summary>
        internal static void Launch(Activity caller, Intent intent, int requestCode)
        {
            var type = intent.Component;
            if (type == null)
            {
                if (intent.Action == Intent.ActionChooser)
                {
                    PickerRequest = (caller, requestCode);
                    return;
                }
                if (intent.Action == Intent.ActionCall && !Permissions.Contains(Android.Manifest.Permission.CallPhone))
                    throw new Java.Lang.SecurityException("Permission Denial: starting Intent { act=" + intent.Action + " } requires " + Android.Manifest.Permission.CallPhone);
                Log(sentIntents, $"{intent.Action} {intent.Data}".TrimEnd());
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type) || type.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException($"Unable to find explicit activity class {type.FullName}; have you declared this activity in your AndroidManifest.xml?");
            Post(() =>
            {
                var previous = TopActivity;
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                if (requestCode >= 0) { activity.Caller = caller; activity.RequestCode = requestCode; }
                Stack.Add(activity);
                activity.OnCreate(null);
                if (previous != null && previous.NoHistory && !activity.IsDialog) previous.Finish();
            });
        }

        /// <summary>A finished activity leaves the stack; its caller gets the result; then it is destroyed.</summary>
        internal static void Remove(Activity activity)
        {
            if (!Stack.Remove(activity)) return;
            Dialogs.RemoveAll(d => d.Owner == activity);
            var caller = activity.Caller;
            if (caller != null && Stack.Contains(caller) && !caller.IsFinishing)
                caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            activity.OnDestroy();
        }

        /// <summary>The main thread's message queue.</summary>
        sealed class Looper : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            readonly Thread thread;
            int operations, busy;
            public bool Stopped { get; private set; }

            public Looper()
            {
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == thread;
            public bool Idle => queue.Count == 0 && Volatile.Read(ref busy) == 0 && Volatile.Read(ref operations) == 0;

            public void Post(Action action)
            {
                try { if (!Stopped) queue.Add(action); } catch (InvalidOperationException) { }
            }

            public void Quit() { Stopped = true; queue.CompleteAdding(); }

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    if (Stopped) break;
                    Volatile.Write(ref busy, 1);
                    try { action(); }
                    catch (Exception e) { Die(e); }
                    finally { Volatile.Write(ref busy, 0); }
                }
            }

            public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>The package's resources: the app's Resource class maps int ids to names, names to files.</summary>
    internal static class Res
    {
        static readonly Dictionary<(string Kind, int Id), List<string>> names = new Dictionary<(string, int), List<string>>();
        static readonly Dictionary<(string Kind, string Name), int> ids = new Dictionary<(string, string), int>();

        public static void Load(Assembly app)
        {
            names.Clear(); ids.Clear();
            var designer = app.GetCustomAttribute<ResourceDesignerAttribute>();
            var resource = designer == null ? null : app.GetType(designer.FullName);
            if (resource == null) return;
            foreach (var kind in resource.GetNestedTypes())
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)f.GetValue(null);
                    if (!names.TryGetValue((kind.Name, id), out var list)) names[(kind.Name, id)] = list = new List<string>();
                    list.Add(f.Name);
                    ids[(kind.Name, f.Name)] = id;
                }
        }

        public static string Name(int id, string kind) => names.TryGetValue((kind, id), out var l) ? l[0] : null;

        public static int Id(string kind, string name) => ids.TryGetValue((kind, name), out var id) ? id : View.NoId;

        /// <summary>The file of a resource id in Resources/{folder}*/ ("layout", "drawable", "anim"); throws as Android does.</summary>
        public static string File(int id, string kind, string folder)
        {
            if (names.TryGetValue((kind, id), out var list))
            {
                var root = new DirectoryInfo(Path.Combine(AndroidHost.AppDir ?? "", "Resources"));
                if (root.Exists)
                    foreach (var dir in root.GetDirectories().Where(d => d.Name == folder || d.Name.StartsWith(folder + "-")))
                        foreach (var file in dir.GetFiles())
                        {
                            var stem = file.Name.Split('.')[0];
                            if (list.Any(n => string.Equals(n, stem, StringComparison.OrdinalIgnoreCase))) return file.FullName;
                        }
            }
            throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
        }

        /// <summary>An asset's path (Assets/ beside the app); a missing one throws FileNotFoundException.</summary>
        public static string Asset(string name)
        {
            var path = Path.Combine(AndroidHost.AppDir ?? "", "Assets", name);
            if (!System.IO.File.Exists(path)) throw new Java.IO.FileNotFoundException(name);
            return path;
        }
    }
}
