/*
 * Collects alarms in a thread-safe queue and, on each flush, hands the queued batch to the alarm
 * manager client's Merge together with the configured queue name. Adding alarms never locks; Flush
 * takes a lock on the queue object, which only keeps two flushes from overlapping. Alarms leave
 * the queue only after Merge returns, so a batch that fails to merge is kept for the next flush.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache
{
    public class AlarmCache : IAlarmCache
    {
        // def is singleton
        private readonly IAlarmTaskConfig config;
        private readonly IAlarmManagerClient alarmManagerClient;
        /// <summary>
        /// ConcurrentQueue lets SetAlarm run from several threads at once without taking the Flush
        /// lock.
        /// </summary>
        private readonly ConcurrentQueue<Alarm> alarmsInCurrentWindow = new ConcurrentQueue<Alarm>();

        public AlarmCache(IAlarmTaskConfig config, IAlarmManagerClient alarmManagerClient)
        {
            this.config = config;
            this.alarmManagerClient = alarmManagerClient;
        }

        public void SetAlarm(Alarm alarm)
        {
            alarmsInCurrentWindow.Enqueue(alarm);
        }

        /// <summary>
        /// Each alarm is enqueued separately; a null sequence throws when enumerated.
        /// </summary>
        public void SetAlarms(IEnumerable<Alarm> alarms)
        {
            foreach (var alarm in alarms) SetAlarm(alarm);
        }

        /// <summary>
        /// Drops pending alarms without sending them anywhere.
        /// </summary>
        public void Clear()
        {
            alarmsInCurrentWindow.Clear();
        }

        public IEnumerable<Alarm> GetAllCurrentAlarms()
        {
            // Returns a copied list, so it stays fixed while other threads keep enqueuing; Flush
            // relies on this to know how many alarms it sent.
            return alarmsInCurrentWindow.ToList();
        }

        public void Flush()
        {
            lock (alarmsInCurrentWindow)
            {
                try
                {
                    // Example: the snapshot holds 3 alarms and 2 more arrive during Merge; 3 are
                    // dequeued and the 2 newer ones remain queued.
                    var alarms = GetAllCurrentAlarms();
                    if (alarms != null && alarms.Count() > 0)
                    {
                        foreach (var alarm in alarms)
                        {
                            Logger.Info($"alarm flushing for this device with assotiated asset uid {alarm.AssociatedAsset} " +
                                        $"with details{alarm.GetParameter<Parameter>("Details")} and with code {alarm.Code} at start time {alarm.StartTime} - " +
                                        $" Alarms flushed.");
                        }
                    }
                    // Merge is called even when the snapshot is empty.
                    alarmManagerClient.Merge(alarms, config.AlarmQueue);
                    // Takes out only the alarms it merged: the ones other tasks add meanwhile wait for the next flush.
                    for (var count = alarms.Count(); count > 0; count--) alarmsInCurrentWindow.TryDequeue(out _);
                    Logger.Info($"{alarms.Count()} Alarms flushed.");
                }
                catch (Exception e)
                {
                    // If Merge throws, the dequeue loop is skipped, so the same alarms are sent
                    // again on the next flush.
                    Logger.Error($"Flush - error: " + e.Message, e);
                }
            }
        }
    }
}
