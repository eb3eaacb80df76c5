// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting), which no registry serves:
// a hosted task with a timer, over Microsoft.Extensions.Hosting's BackgroundService.
using System;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Microsoft.Extensions.Hosting;

namespace Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting
{
    public abstract class HostedServiceBase : BackgroundService
    {
        private Util.ITimer timer;

        public override Task StartAsync(CancellationToken cancellationToken)
        {
            Logger.Info($"{GetType().Name} started.");
            return base.StartAsync(cancellationToken);
        }

        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            timer?.Dispose();
            await base.StopAsync(cancellationToken);
            Logger.Info($"{GetType().Name} stopped.");
        }

        /// <summary>Calls <see cref="OnTimerElapsed"/> every <see cref="TimerOptions.Interval"/> seconds.</summary>
        protected void StartTimer(TimerOptions options)
        {
            timer = TimerFactory.CreateInstance(OnTimerElapsed, options.Interval * 1000, GetType().Name);
            timer.Start();
        }

        protected virtual void OnTimerElapsed(object state)
        {
        }

        public override void Dispose()
        {
            Dispose(true);
            base.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) timer?.Dispose();
        }
    }
}
