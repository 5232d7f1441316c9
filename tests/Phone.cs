using System;
using System.IO;
using IManager.Device;
using IManager.Server;
using Xunit;

namespace IManager.Tests
{
    // IMANAGER_SERVER and UserData are process-wide: these tests run alone, one after another.
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection { }

    /// <summary>
    /// The device console in-process against a fresh server stand-in, as a user types its commands.
    /// IMANAGER_SERVER is process-wide, so every test that uses it runs in the "Server" collection.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public ServerHost Server { get; }
        /// <summary>
        /// A new GUID folder per Phone keeps saved logins and pictures from carrying over between
        /// tests; Dispose removes it.
        /// </summary>
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "imanager-" + Guid.NewGuid().ToString("N"));

        /// <param name="answered">Called with each request the server answered ("POST /ON_... ack") before the app reads it: a test's change of the server state mid-run.</param>
        public Phone(Action<string, ServerState> answered = null)
        {
            // Server.State is read when each request arrives, after the constructor has assigned
            // Server. Without a hook, no log is passed.
            Server = ServerHost.Start(log: answered == null ? null : request => answered(request, Server.State));
            // The app reads the server address from this variable. It is process-wide, hence the
            // non-parallel collection.
            Environment.SetEnvironmentVariable("IMANAGER_SERVER", Server.Address);
        }

        /// <summary>Starts the app with this data folder, types the commands, returns all it printed.</summary>
        public string Run(params string[] commands)
        {
            var output = new StringWriter();
            int code = DeviceConsole.Start(new StringReader(string.Join("\n", commands)), output, DataDir);
            // A nonzero exit code fails the test with everything the app printed as the message.
            Assert.True(code == 0, output.ToString());
            return output.ToString();
        }

        /// <summary>Intro, then the login of an account (auto-login ticked or not).</summary>
        public static string[] LogIn(string id, string password = "parent123", bool auto = false) => new[]
        {
            "wait 4",
            "type login_EditTextID " + id,
            "type join_EditTextPassword " + password,
            auto ? "tap login_ButtonAutoLogin" : "",
            "tap login_ButtonLoginStart",
            "wait 3",
        };

        /// <summary>A parent who has just joined (no academy yet): new@imanager.test / parent123.</summary>
        public static void NewParent() =>
            Assert.Equal(CommonData.ErrorType.OK, IManager_Native.Manager.PacketManager.Join("new@imanager.test",
                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("parent123")), "01099998888", "").Result);

        public void Dispose()
        {
            Server.Dispose();
            // The folder exists only if the app ran or a picture was written, so deletion is
            // guarded.
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
