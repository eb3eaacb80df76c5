// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.Abstractions.Util), which no registry serves:
// timers and retries, written from their callers.
using System;
using System.Threading;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    public class TimerOptions
    {
        /// <summary>Seconds between two ticks.</summary>
        public int Interval { get; set; }
    }

    public interface ITimer : IDisposable
    {
        void Start();
    }

    public static class TimerFactory
    {
        public static ITimer CreateInstance(Action<object> callback, int milliseconds, string name) => new IntervalTimer(callback, milliseconds, name);

        /// <summary>Ticks every interval after the previous tick has finished; a tick's exception is logged.</summary>
        private sealed class IntervalTimer : ITimer
        {
            private readonly object sync = new object();
            private readonly Action<object> callback;
            private readonly int milliseconds;
            private readonly string name;
            private readonly Timer timer;
            private bool disposed;

            public IntervalTimer(Action<object> callback, int milliseconds, string name)
            {
                this.callback = callback;
                this.milliseconds = Math.Max(1, milliseconds);
                this.name = name;
                timer = new Timer(Tick);
            }

            public void Start() => Schedule();

            private void Tick(object state)
            {
                try
                {
                    callback(name);
                }
                catch (Exception e)
                {
                    Logger.Error($"Timer {name} - error: {e.Message}", e);
                }
                Schedule();
            }

            private void Schedule()
            {
                lock (sync)
                {
                    if (!disposed) timer.Change(milliseconds, Timeout.Infinite);
                }
            }

            public void Dispose()
            {
                lock (sync)
                {
                    disposed = true;
                    timer.Dispose();
                }
            }
        }
    }

    public class RetryOptions
    {
        public int NumRetries { get; set; }

        public TimeSpan RetryInterval { get; set; }

        public Action<Exception, int> OnFailure { get; set; }

        public Action<Exception> OnFinalFailure { get; set; }
    }

    public static class Retry
    {
        /// <summary>Runs <paramref name="func"/>, and again after each failure up to NumRetries times; default when all fail.</summary>
        public static T Execute<T>(Func<T> func, RetryOptions options)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    if (attempt > options.NumRetries)
                    {
                        options.OnFinalFailure?.Invoke(ex);
                        return default;
                    }
                    options.OnFailure?.Invoke(ex, attempt);
                    Thread.Sleep(options.RetryInterval);
                }
            }
        }
    }
}
