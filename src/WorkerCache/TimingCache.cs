/*
 * Derives a sample timestamp per detection unit from relative sample end times and suppresses
 * repeats per detector. The first call for a unit anchors its sample end time to the current
 * clock; later calls shift that anchor by the change in sample end time, re-anchoring once the
 * anchor lags the clock by over 60 minutes. GetSampleTime returns false when a detector's rounded
 * time equals the one last recorded for it. GetSampleTimeValue instead reads the value as Unix
 * seconds.
 */
using System;
using System.Collections.Concurrent;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache
{
	public class TimingCache
	{
		private const int ExpiringMinutes = 60;
		/// <summary>
		/// Per detection unit: the wall-clock time assigned to the stored sampleEndTime.
		/// </summary>
		private readonly ConcurrentDictionary<string, (DateTime start, int sampleEndTime)> timings = new ConcurrentDictionary<string, (DateTime start, int sampleEndTime)>();

		//this lastSentAggregatedSampleTime var is used to filter
		//out the duplicate messages for all measurements for same sampletime.
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, DateTime>> lastSentAggregatedSampleTime = new ConcurrentDictionary<string, ConcurrentDictionary<int, DateTime>>();

		public bool GetSampleTime(string detectionUnit, int detector, int sampleEndTime, int interval)
		{
			if (!timings.ContainsKey(detectionUnit))
			{
				timings[detectionUnit] = (start: Clock.Now, sampleEndTime);
			}
			else if ((Clock.Now - timings[detectionUnit].start).TotalMinutes > ExpiringMinutes)
			{
				timings[detectionUnit] = (start: Clock.Now, sampleEndTime);
			}
			else
			{
				// Example: anchor 10:00:00 at sampleEndTime 1000; a call with 1300 gives diffSec
				// 300 and a new anchor of 10:05:00 at 1300. A smaller value moves the anchor back.
				var diffSec = sampleEndTime - timings[detectionUnit].sampleEndTime;
				timings[detectionUnit] = (timings[detectionUnit].start.AddSeconds(diffSec), sampleEndTime);
			}

			var time = timings[detectionUnit].start.ToUniversal();
			// Rounded to the period given by interval, so nearby samples map to one sample time.
			var rounded = time.RoundToPeriod(interval);
			Logger.Debug($"{nameof(detectionUnit)}:{detectionUnit} {nameof(sampleEndTime)}:{sampleEndTime} timeCache:{time} sampleTime:{rounded}");

			var dictionaryPerDetectionUnit = lastSentAggregatedSampleTime.GetOrAdd(detectionUnit, k => new ConcurrentDictionary<int, DateTime>());
			// Example: two calls for the same detector whose times round to the same period; the
			// second returns false as a duplicate.
			if (dictionaryPerDetectionUnit.ContainsKey(detector) && dictionaryPerDetectionUnit[detector] == rounded)
			{
				return false;
			}

			// Recorded before returning true, so the next call in the same period is rejected.
			dictionaryPerDetectionUnit[detector] = rounded;
			return true;
		}

		public DateTime GetSampleTimeValue(int sampleEndTime)
		{
			// Interprets sampleEndTime as seconds since 1970-01-01 UTC, unlike GetSampleTime,
			// which only uses differences between values.
			var mytime = DateTimeOffset.FromUnixTimeSeconds(sampleEndTime);
			Logger.Info($"SampleTime unix time before convert to time is {sampleEndTime}");
			var time = mytime.UtcDateTime.ToUniversal();
			Logger.Info($"SampleTime unix time after convert to time is {time}");
			return time;
		}
	}
}
