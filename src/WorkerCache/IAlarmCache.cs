using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache
{
    /// <summary>The alarms opened or closed since the last flush.</summary>
    public interface IAlarmCache
    {
        /// <summary>
        /// Queues an alarm, open or closed, for the next Flush.
        /// </summary>
        void SetAlarm(Alarm alarm);

        void SetAlarms(IEnumerable<Alarm> alarms);

        void Clear();

        IEnumerable<Alarm> GetAllCurrentAlarms();

        /// <summary>Merges the cached alarms into the alarm manager and empties the cache.</summary>
        void Flush();
    }
}
