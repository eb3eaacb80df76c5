/*
 * Plain settings classes, each behind an interface through which the tasks and clients read their
 * options. Every bound property has a public setter and no initializer, so a key missing from the
 * settings leaves the type's default: false, 0 or null. The command and configurator tasks share
 * one abstract base that holds their queues, timer intervals and enabled flag. The two concrete
 * task classes differ only in the fixed Source each one reports.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Lextm.SharpSnmpLib;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    /// <summary>
    /// Adds no members of its own. As a type distinct from IConfiguratorTaskConfig, it lets the
    /// command task's settings be registered and resolved apart from the configurator's, even
    /// though both have the same shape.
    /// </summary>
    public interface ICommandTaskConfig : ICommandResponseTaskConfig
    {
    }

    /// <summary>
    /// Has the same shape as ICommandTaskConfig; only the type tells the two tasks' settings apart.
    /// </summary>
    public interface IConfiguratorTaskConfig : ICommandResponseTaskConfig
    {
    }

    // The settings bound from the section of src/appsettings.json that bears the class's name.

    public class CircuitBreakerConfiguration : ICircuitBreakerConfiguration
    {
        public int MaxNumberOfTries { get; set; }

        public string AlarmQueue { get; set; }
    }

    public class OmniaServerRestClientConfig : IOmniaServerRestClientConfig
    {
        public string OmniaRestEndpoint { get; set; }
    }

    public class AssetsAlignmentTaskConfig : IAssetsAlignmentTaskConfig
    {
        public bool Enabled { get; set; }

        public TimerOptions Timer { get; set; }

        public string OutComingQueue { get; set; }

        public string SystemUid { get; set; }

        public int DetectorTypeId { get; set; }

        public int[] TestAssetID { get; set; }
    }

    public class CollectDataFromTssTaskConfig : ICollectDataFromTssTaskConfig
    {
        public bool Enabled { get; set; }

        public TimerOptions Timer { get; set; }

        public string OutcomingQueueLive { get; set; }

        public string OutcomingQueueOffline { get; set; }

        public int RecoveryTimerInterval { get; set; }

        public int[] TestAssetID { get; set; }

        public bool UseServerTime { get; set; }
    }

    public class DiagnosticTaskConfig : IDiagnosticTaskConfig
    {
        public bool Enabled { get; set; }

        public TimerOptions Timer { get; set; }

        public string AlarmQueue { get; set; }

        public string DiagnosticStatusQueue { get; set; }

        public int[] TestAssetID { get; set; }
    }

    public abstract class CommandResponseTaskConfig : ICommandResponseTaskConfig
    {
        /// <summary>
        /// Has no setter, so binding from the settings cannot change it. Each subclass returns its
        /// own fixed task.
        /// </summary>
        public abstract SourceTask Source { get; }

        public bool Enabled { get; set; }

        public string IncomingQueue { get; set; }

        public string OutcomingQueue { get; set; }

        public int RecoveryTimerInterval { get; set; }

        public int StoreTimerInterval { get; set; }
    }

    public class CommandTaskConfig : CommandResponseTaskConfig, ICommandTaskConfig
    {
        /// <summary>
        /// This value is the only difference between this class and ConfiguratorTaskConfig.
        /// </summary>
        public override SourceTask Source => SourceTask.TaskCommand;
    }

    public class ConfiguratorTaskConfig : CommandResponseTaskConfig, IConfiguratorTaskConfig
    {
        public override SourceTask Source => SourceTask.TaskConfigurator;
    }

    public class ConnectionConfig : IConnectionConfig
    {
        public string Community { get; set; }

        public string SubSystemId { get; set; }

        /// <summary>
        /// The SNMP protocol version, as SharpSnmpLib's VersionCode enum.
        /// </summary>
        public VersionCode Version { get; set; }

        public int Retry { get; set; }

        public int Timeout { get; set; }

        public int MaxRepetitions { get; set; }
    }

    public class AlarmTaskConfig : IAlarmTaskConfig
    {
        public bool Enabled { get; set; }

        public TimerOptions Timer { get; set; }

        public string AlarmQueue { get; set; }
    }
}
