// Stand-in for the phone: boots the app the way Android does (Application, Firebase's token to its
// service, the launcher activity), takes one command a line and prints the screen.
// Each run loads the device, the Android stand-in and the app into a load context of their own,
// as a phone starts the app in a fresh process: nothing static is left over from an earlier run.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace IManager.Device
{
    public static class DeviceConsole
    {
        const string AppAssembly = "IManager_Native.Android";

        /// <summary>Runs the commands read from input on a freshly started app; the exit code.</summary>
        public static int Start(TextReader input, TextWriter output, string dataDir)
        {
            string self = typeof(DeviceConsole).Assembly.Location;
            var context = new PhoneContext(Path.GetDirectoryName(self));
            Type console = context.LoadFromAssemblyPath(self).GetType(typeof(DeviceConsole).FullName);
            try
            {
                return (int)console.GetMethod(nameof(Run), BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { input, output, dataDir });
            }
            finally { context.Unload(); }
        }

        static int Run(TextReader input, TextWriter output, string dataDir)
        {
            Assembly app = Assembly.Load(AppAssembly);
            Type application = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            Type launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            AndroidHost.Boot(application, dataDir);
            try
            {
                // Every run sends the token event to the app's Firebase service before the
                // launcher starts, so its handler runs at each start; on a phone, Firebase sends
                // this event only when a token is created or changed.
                Service("com.google.firebase.INSTANCE_ID_EVENT", new Intent(), app);
                AndroidHost.StartActivity(launcher);
                AndroidHost.WaitForIdle();

                string line;
                int? code;
                while ((code = Ended(output)) == null && (line = input.ReadLine()) != null)
                {
                    string[] words = line.Trim().Split(' ', 2);
                    string rest = words.Length > 1 ? words[1] : "";
                    if (words[0] == "quit") return 0;
                    try
                    {
                        Command(words[0], rest, output, app);
                    }
                    catch (Exception e) when (AndroidHost.Crash == null && !AndroidHost.Ended)
                    {
                        output.WriteLine($"error: {e.Message}");
                    }
                    catch (Exception) { }
                    AndroidHost.WaitForIdle();
                }
                return code ?? 0;
            }
            finally { AndroidHost.Shutdown(); }
        }

        static int? Ended(TextWriter output)
        {
            if (AndroidHost.Crash != null)
            {
                output.WriteLine($"app crashed: {AndroidHost.Crash}");
                return 1;
            }
            if (AndroidHost.Ended)
            {
                output.WriteLine("app ended");
                return 0;
            }
            return null;
        }

        static void Command(string command, string rest, TextWriter output, Assembly app)
        {
            string[] args = rest.Split(' ', 2);
            switch (command)
            {
                case "":
                    break;
                case "screen":
                    Screen(output);
                    break;
                case "tap":
                    View button = Find(args[0]);
                    AndroidHost.Run(() => button.PerformClick());
                    break;
                case "type":
                    var edit = (EditText)Find(args[0]);
                    AndroidHost.Run(() => edit.Text = args.Length > 1 ? args[1] : "");
                    break;
                case "key":
                    View target = Find(args[0]);
                    var keycode = Enum.Parse<Keycode>(args[1], true);
                    AndroidHost.Run(() =>
                    {
                        target.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, keycode));
                        target.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, keycode));
                    });
                    break;
                case "swipe":
                    var pager = (ViewPager)Find(args[0]);
                    AndroidHost.Run(() => pager.SetCurrentItem(int.Parse(args[1]), true));
                    break;
                case "back":
                    AndroidHost.Back();
                    break;
                case "pick":
                    if (!File.Exists(rest)) throw new FileNotFoundException($"no such file: {rest}");
                    if (!AndroidHost.Pick(rest)) throw new InvalidOperationException("no picture chooser is open");
                    break;
                case "push":
                    var message = new Intent();
                    message.PutExtra("PacketName", JsonConvert.SerializeObject(args[0]));
                    message.PutExtra("Packet", args.Length > 1 ? args[1] : "");
                    Service("com.google.firebase.MESSAGING_EVENT", message, app).Wait();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest)));
                    break;
                default:
                    throw new ArgumentException($"unknown command: {command}");
            }
        }

        /// <summary>The N-th shown view with that id name ("ID" or "ID#N").</summary>
        static View Find(string idAndIndex)
        {
            string[] parts = idAndIndex.Split('#');
            int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            View view = AndroidHost.ShownViews().Where(v => AndroidHost.IdName(v) == parts[0]).Skip(n - 1).FirstOrDefault();
            return view ?? throw new ArgumentException($"no shown view {idAndIndex}");
        }

        static void Screen(TextWriter output)
        {
            output.WriteLine(AndroidHost.TopActivity?.GetType().Name ?? "(no activity)");
            foreach (View view in AndroidHost.ShownViews()) output.WriteLine("  " + AndroidHost.Describe(view));
            foreach (Dialog dialog in AndroidHost.ShownDialogs()) output.WriteLine("dialog: " + AndroidHost.Describe(dialog));
            foreach (string toast in AndroidHost.TakeToasts()) output.WriteLine("toast: " + toast.Replace("\n", "\\n"));
            foreach (string notification in AndroidHost.TakeNotifications()) output.WriteLine("notification: " + notification.Replace("\n", "\\n"));
            foreach (string intent in AndroidHost.TakeSentIntents()) output.WriteLine("intent: " + intent);
        }

        /// <summary>Hands the intent to the app's service that filters its action, as Firebase does.</summary>
        static System.Threading.Tasks.Task Service(string action, Intent intent, Assembly app)
        {
            Type service = app.GetTypes().Single(t => t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
            intent.SetAction(action);
            return AndroidHost.SendToService(service, intent);
        }

        /// <summary>Loads every assembly found beside the device into this phone's own context.</summary>
        class PhoneContext : AssemblyLoadContext
        {
            readonly string folder;

            public PhoneContext(string folder) : base("phone", isCollectible: true) { this.folder = folder; }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
