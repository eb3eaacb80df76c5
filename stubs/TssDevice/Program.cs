// Stands in for the NTCIP 1209 traffic sensor (detection unit).
// Usage: dotnet run --project stubs/TssDevice -- <port> <file.json>   (listens on 127.0.0.1:<port> UDP)
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TssDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: TssDevice <port> <file.json>");
                return 2;
            }
            using var stop = new ManualResetEventSlim();
            void OnSignal(PosixSignalContext context) { context.Cancel = true; stop.Set(); }
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
            using var agent = new TssAgent(port, args[1]);
            agent.Start();
            Console.WriteLine($"TSS device: {agent.Count} objects from {args[1]}, SNMP v1 on 127.0.0.1:{agent.Port} (Ctrl+C to stop)");
            stop.Wait();
            Console.WriteLine("TSS device stopped");
            return 0;
        }
    }
}
