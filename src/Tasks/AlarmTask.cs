/*
 * Hosted service that, when enabled, starts a timer whose every tick flushes the shared alarm
 * cache to the alarm manager.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    public class AlarmTask : HostedServiceBase
    {
        private readonly IAlarmTaskConfig config;
        private readonly IAlarmCache alarmCache;

        public AlarmTask(IAlarmTaskConfig config, IAlarmCache alarmCache)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.alarmCache = alarmCache ?? throw new ArgumentNullException(nameof(alarmCache));
        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // When disabled, no timer starts and this task never flushes the cache, so queued
            // alarms stay pending.
            if (!config.Enabled) return Task.CompletedTask;

            // ExecuteAsync returns at once; all work happens in OnTimerElapsed callbacks at the
            // interval given by config.Timer.
            base.StartTimer(config.Timer);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Flushing the alarm based on the timerinterval
        /// </summary>
        protected override void OnTimerElapsed(object state)
        {
            // Flush catches and logs its own exceptions, so "Work done." is logged even when the
            // merge failed.
            alarmCache.Flush();
            Logger.Info("Work done.");
        }
    }
}
