// Stand-in for the phone: `dotnet run --project stubs/Device -- --data DIR` starts the app and reads
// commands from standard input (see DeviceConsole).
using System;

namespace IManager.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--data");
            string dataDir = at >= 0 && at + 1 < args.Length ? args[at + 1] : "device-data";
            return DeviceConsole.Start(Console.In, Console.Out, dataDir);
        }
    }
}
