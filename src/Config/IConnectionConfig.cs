using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Lextm.SharpSnmpLib;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    /// <summary>
    /// SNMP settings for talking to the device. ConnectionConfig is the form bound from the
    /// settings.
    /// </summary>
    public interface IConnectionConfig
    {
        /// <summary>
        /// Community string
        /// </summary>
        string Community { get; }

        /// <summary>
        /// ID of my Subsystem
        /// </summary>
        string SubSystemId { get; }

        /// <summary>
        /// SNMP protocol version
        /// </summary>
        VersionCode Version { get; }

        /// <summary>
        /// Number of retries (in case packetLost or something else)
        /// </summary>
        int Retry { get; }

        /// <summary>
        /// Timeout in ms
        /// </summary>
        int Timeout { get; }

        /// <summary>
        /// Max repetitions of GetNextMessage
        /// </summary>
        int MaxRepetitions { get; }
    }

    /// <summary>
    /// Implemented by DiagnosticTaskConfig, which the factory binds from the settings.
    /// </summary>
    public interface IDiagnosticTaskConfig
    {
        bool Enabled { get; }

        Libs.Abstractions.Util.TimerOptions Timer { get; }

        string AlarmQueue { get; }
        
        string DiagnosticStatusQueue { get; }

        int[] TestAssetID { get; }
    }
}
