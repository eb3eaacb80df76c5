// Stand-in for the maker's framework (Braroro.Elvovia.TC.Libs.Abstractions, .Logging, .Extensions), which no registry
// serves: clock, uids, console logger and the extensions the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Libs.Abstractions
{
    public static class Clock
    {
        public static DateTime Now => DateTime.Now;
    }

    public static class UidGenerator
    {
        public static string New => Guid.NewGuid().ToString();
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Logging
{
    public static class Logger
    {
        private static readonly object Sync = new object();

        public static void Trace(string message, Exception exception = null) => Write("TRACE", message, exception);

        public static void Debug(string message, Exception exception = null) => Write("DEBUG", message, exception);

        public static void Info(string message, Exception exception = null) => Write("INFO", message, exception);

        public static void Warn(string message, Exception exception = null) => Write("WARN", message, exception);

        public static void Error(string message, Exception exception = null) => Write("ERROR", message, exception);

        private static void Write(string level, string message, Exception exception)
        {
            lock (Sync)
            {
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}" +
                                  (exception == null ? string.Empty : $" ({exception.GetType().Name}: {exception.Message})"));
            }
        }
    }

    public static class LogExtensions
    {
        /// <summary>The value as JSON, for a log line.</summary>
        public static string ToStringLog(this object value) => JsonConvert.SerializeObject(value);
    }
}

namespace Braroro.Elvovia.TC.Libs.Abstractions.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>The start of the period of <paramref name="seconds"/> that holds the time.</summary>
        public static DateTime RoundToPeriod(this DateTime time, int seconds) =>
            seconds <= 0 ? time : new DateTime(time.Ticks - time.Ticks % TimeSpan.FromSeconds(seconds).Ticks, time.Kind);
    }

    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();

        public static void ForEachItem<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }

    public static class BitConverterExtensions
    {
        public static byte[] GetBytes(double? value) => value.HasValue ? BitConverter.GetBytes(value.Value) : null;
    }
}
