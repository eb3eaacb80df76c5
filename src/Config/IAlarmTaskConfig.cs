using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    /// <summary>
    /// Read-only alarm task settings; consumers cannot change them through this interface.
    /// </summary>
    public interface IAlarmTaskConfig
    {
        bool Enabled { get; }

        TimerOptions Timer { get; }

        /// <summary>
        /// Queue where Alarms are posted
        /// </summary>
        string AlarmQueue { get; }
    }
}
