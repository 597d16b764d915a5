// Stand-in for the game's server, as a program: `dotnet run --project stubs/GameServer` listens on
// 127.0.0.1 at the port of SLOTS_SERVER (default http://127.0.0.1:5080), with README's settings, until
// SIGINT or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : null);
            server.ReadSettings();
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.Address);

            var stop = new ManualResetEventSlim();
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
                stop.Wait();
            server.Stop();
            Console.WriteLine("Game server stand-in stopped");
            return 0;
        }
    }
}
