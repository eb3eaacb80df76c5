using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Braroro.Elvovia.TC.Libs.MicroserviceChassis;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using TssDevice;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    /// <summary>
    /// The service as ServiceProgram builds it, in a temporary folder (queues, database, status map assets),
    /// talking to the sensor stand-in on a free loopback port. Every task is disabled and ticks every second
    /// unless the settings given (command-line form, e.g. "--AlarmTaskConfig:Enabled=true") say otherwise.
    /// </summary>
    public sealed class ServiceHarness : IDisposable
    {
        /// <summary>
        /// The config sections of all the tasks. A task missing from this list would keep its own
        /// Enabled flag and interval.
        /// </summary>
        private static readonly string[] Tasks =
        {
            "AssetsAlignmentTaskConfig", "CollectDataFromTssTaskConfig", "DiagnosticTaskConfig",
            "CommandTaskConfig", "ConfiguratorTaskConfig", "AlarmTaskConfig",
        };

        /// <summary>
        /// Auto writes $type for a message serialized as object, and Read needs that type to turn
        /// the JSON back into T.
        /// </summary>
        private static readonly JsonSerializerSettings MessageSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public ServiceHarness(params string[] settings)
        {
            Folder = Directory.CreateTempSubdirectory("ntcip-m64-tests-").FullName;
            // Port 0 takes a free port, so harnesses running at the same time do not clash.
            Device = new TssAgent(0, Path.Combine(AppContext.BaseDirectory, "tss.json"));
            Device.Start();
            var assets = Path.Combine(Folder, "assets.json");
            // Only the quoted "16100" in the assets file is replaced, which points the unit at
            // this agent's port.
            File.WriteAllText(assets, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "statusmap-assets.json"))
                .Replace("\"16100\"", $"\"{Device.Port}\""));
            // One-second recovery and store timers let the tests see a resend within a few
            // seconds.
            var args = new List<string>
            {
                $"--MessageBroker:Folder={Queues}",
                $"--StatusMap:AssetsFile={assets}",
                $"--ConnectionStrings:NtcipM64Adapter=Data Source={Path.Combine(Folder, "adapter.db")}",
                "--CollectDataFromTssTaskConfig:RecoveryTimerInterval=1",
                "--CommandTaskConfig:RecoveryTimerInterval=1",
                "--CommandTaskConfig:StoreTimerInterval=1",
                "--ConfiguratorTaskConfig:RecoveryTimerInterval=1",
                "--ConfiguratorTaskConfig:StoreTimerInterval=1",
            };
            foreach (var task in Tasks)
            {
                args.Add($"--{task}:Enabled=false");
                args.Add($"--{task}:Timer:Interval=1");
            }
            // Added after the defaults because, on the command line, the later value for a key
            // wins. A test's setting therefore overrides the defaults.
            args.AddRange(settings);
            // The host is built but not started, so a test can set device values first (as
            // TimedJobRuleTests does with MaxZones).
            Host = ServiceProgram.CreateHost(DependencyFactory.Instance, args.ToArray());
        }

        public string Folder { get; }

        public string Queues => Path.Combine(Folder, "queues");

        public TssAgent Device { get; }

        public IHost Host { get; }

        public ServiceHarness Start()
        {
            Host.StartAsync().GetAwaiter().GetResult();
            return this;
        }

        /// <summary>Drops a message in a queue as a user would: one JSON file.</summary>
        public void Drop(string queue, object message)
        {
            var directory = Directory.CreateDirectory(Path.Combine(Queues, queue)).FullName;
            var file = Path.Combine(directory, Guid.NewGuid().ToString());
            // Written under .tmp and then renamed. Readers look only for *.json, so they never see
            // half a file.
            File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(message, typeof(object), MessageSettings));
            File.Move(file + ".tmp", file + ".json");
        }

        /// <summary>The messages of a queue, oldest first.</summary>
        public List<T> Read<T>(string queue)
        {
            var directory = Path.Combine(Queues, queue);
            return Directory.Exists(directory)
                ? Directory.GetFiles(directory, "*.json").OrderBy(f => f)
                    .Select(f => (T)JsonConvert.DeserializeObject<object>(File.ReadAllText(f), MessageSettings)).ToList()
                : new List<T>();
        }

        /// <summary>Waits (up to the timeout) until the queue's messages satisfy the condition, and returns them.</summary>
        public List<T> WaitFor<T>(string queue, Func<List<T>, bool> condition, int seconds = 20)
        {
            // The result of Until is ignored. Callers check what comes back, for example with
            // Single, so a timeout shows up in that check.
            Until(() => condition(Read<T>(queue)), seconds);
            return Read<T>(queue);
        }

        /// <summary>Waits (up to the timeout) until the condition holds; whether it holds.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds) Thread.Sleep(200);
            // The condition is checked once more after the loop, so one that turns true at the
            // deadline still counts.
            return condition();
        }

        public void Dispose()
        {
            // The host is stopped before the device and the database are released, so no task is
            // still using them.
            Host.StopAsync().GetAwaiter().GetResult();
            Host.Dispose();
            Device.Dispose();
            // Pooled connections hold adapter.db open, and Delete would fail on it.
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
