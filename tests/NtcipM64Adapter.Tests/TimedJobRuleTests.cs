/*
 * Checks the rules the timed jobs rest on, some directly on their classes and some through a
 * running service. It covers how zone totals treat unknown values, that an alarm cached during a
 * flush goes out with the next flush, how the measurement alarm opens and closes, and how refused
 * measurements are stored and resent. It also covers how sample times behave with the process's
 * time zone ahead of UTC. The time-zone tests sit in a collection with parallelization off because
 * they change process-wide settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;
using Lextm.SharpSnmpLib;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    /// <summary>The rules the timed jobs rest on.</summary>
    public class TimedJobRuleTests
    {
        private static SampleDataEntry Entry(int volume, int occupancy, int speed) =>
            new SampleDataEntry { Volume = volume, Occupancy = occupancy, Speed = speed };

        [Fact]
        public void ZoneTotalsLeaveOutUnknownValuesAndWeighTheSpeedsByTheVolumesThatHaveOne()
        {
            // -1 marks an unknown value and is left out. Volume is 10+20+5 = 35. Occupancy sums
            // the known tenths, 105+50+0 = 155, giving 15.5. Speed uses only entries with both a
            // known volume and a known speed, each first rounded to whole km/h (804 to 80, 876 to
            // 88); the plain tenths would give 82.8.
            var zone = new[] { Entry(10, 105, 804), Entry(20, -1, -1), Entry(-1, 50, 900), Entry(5, 0, 876) };

            Assert.Equal(35, zone.GetVolume());
            Assert.Equal(15.5, zone.GetOccupancy());
            Assert.Equal(82.67, zone.GetAvgSpeed()); // (80 km/h * 10 + 88 km/h * 5) / 15
            // With no entry having both a volume above zero and a speed, the average is null
            // rather than zero.
            Assert.Null(new[] { Entry(0, 0, 500), Entry(-1, 0, 600) }.GetAvgSpeed());
        }

        /// <summary>An alarm manager during whose merge another task caches an alarm.</summary>
        private sealed class AlarmCachedDuringMerge : IAlarmManagerClient
        {
            public List<List<Alarm>> Merged { get; } = new List<List<Alarm>>();

            public Action During { get; set; }

            public void Merge(IEnumerable<Alarm> alarms, string queue)
            {
                Merged.Add(alarms.ToList());
                // During runs inside the first merge only, so "meanwhile" is cached while that
                // flush is under way.
                During?.Invoke();
                During = null;
            }

            public IEnumerable<Alarm> GetAlarmsToCloseCurrentOpenedAlarms(string assetUid, DateTime time) => new List<Alarm>();
        }

        [Fact]
        public void AnAlarmCachedWhileAFlushMergesGoesOutWithTheNextFlush()
        {
            var manager = new AlarmCachedDuringMerge();
            var cache = new AlarmCache(new AlarmTaskConfig { AlarmQueue = "AlarmQueue" }, manager);
            cache.SetAlarm(new Alarm { Uid = "first" });
            manager.During = () => cache.SetAlarm(new Alarm { Uid = "meanwhile" });

            // The first flush must send only "first", and the second must send "meanwhile" rather
            // than lose it.
            cache.Flush();
            cache.Flush();

            Assert.Equal(new[] { "first", "meanwhile" }, manager.Merged.Select(m => m.Single().Uid));
        }

        [Fact]
        public void MeasurementAlarmOpensWithItsReasonAndClosesWhenTheReasonChangesOrDataFlows()
        {
            const string MaxZones = "1.3.6.1.4.1.1206.4.2.4.1.4.0", Zone1FirstSample = "1.3.6.1.4.1.1206.4.2.4.3.3.1.1.1";
            const string NoZones = "Cannot get sensor zones configuration", NoData = "Error in getting sensor data";
            using var service = new ServiceHarness("--CollectDataFromTssTaskConfig:Enabled=true");
            // Set before the start so the first ticks already see 3 zones and raise the no-zones
            // alarm.
            service.Device[MaxZones] = new Integer32(3);
            service.Start();

            var noZones = TimedJobTests.Alarms(service, a => a.Count > 0);
            Thread.Sleep(3000); // three more ticks of the same fault
            // With 2 zones the first fault clears, and a first sample of 0 leads to the no-data
            // fault, so one alarm closes as the other opens.
            service.Device[Zone1FirstSample] = new Integer32(0);
            service.Device[MaxZones] = new Integer32(2);
            TimedJobTests.Alarms(service, a => TimedJobTests.Closed(a, NoZones) && a.Any(o => TimedJobTests.Details(o) == NoData));
            Thread.Sleep(3000);
            // A sample value of 1 lets data flow again, which closes the no-data alarm.
            service.Device[Zone1FirstSample] = new Integer32(1);
            var alarms = TimedJobTests.Alarms(service, a => TimedJobTests.Closed(a, NoData));

            Assert.Equal(("MEASUREMENT", TimedJobTests.Unit, (DateTime?)null, NoZones),
                (noZones[0].Code, noZones[0].AssociatedAsset, noZones[0].EndTime, TimedJobTests.Details(noZones[0])));
            // Each reason goes out once open and once closed, however many ticks saw the same
            // fault.
            Assert.Equal(new[] { (NoZones, false), (NoZones, true), (NoData, false), (NoData, true) },
                alarms.Select(a => (TimedJobTests.Details(a), a.EndTime.HasValue)));
            Assert.True(TimedJobTests.Closed(alarms, NoZones) && TimedJobTests.Closed(alarms, NoData));
            // Across all three phases only one measurement file reaches the live queue.
            Assert.Single(service.Read<MeasurementCollection>("OutcomingQueueLive"));
        }

        [Fact]
        public void MeasurementsTheLiveQueueRefusesAreStoredAndResentOfflineWithTheirValues()
        {
            using var service = new ServiceHarness("--CollectDataFromTssTaskConfig:Enabled=true");
            Directory.CreateDirectory(service.Queues);
            var offline = Path.Combine(service.Queues, "OutcomingQueueOffline");
            // Files in place of both queue folders make the live send and the offline send fail,
            // so the measurements are stored.
            File.WriteAllText(Path.Combine(service.Queues, "OutcomingQueueLive"), "a file where the queue's folder goes");
            File.WriteAllText(offline, "a file where the queue's folder goes");
            service.Start();
            var repository = service.Host.Services.GetRequiredService<IRepository<MeasurementDb>>();

            // Two rows: the two zone 1 measurements that AssertZone1Measurements checks.
            Assert.True(ServiceHarness.Until(() => repository.GetAll().Count() == 2));
            // Only the offline blocker is removed, so the resend lands in the offline queue, and
            // the rows are deleted once sent.
            File.Delete(offline);
            var resent = service.WaitFor<MeasurementCollection>("OutcomingQueueOffline", m => m.Count > 0);

            TimedJobTests.AssertZone1Measurements(Assert.Single(resent));
            Assert.True(ServiceHarness.Until(() => !repository.GetAll().Any()));
        }
    }

    /// <summary>
    /// Tests in this collection never run alongside others, since they change the process's time
    /// zone.
    /// </summary>
    [CollectionDefinition(nameof(LocalTimeZone), DisableParallelization = true)]
    public class LocalTimeZone
    {
    }

    /// <summary>Runs alone: it moves the process to a time zone ahead of UTC, as a server in Spain is.</summary>
    [Collection(nameof(LocalTimeZone))]
    public class RepeatedSampleTimeTests
    {
        /// <summary>Sets the process's time zone; TimeZone.CurrentTimeZone (which ToUniversal reads) keeps its first one unless reset.</summary>
        private static void UseTimeZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            typeof(TimeZone).GetField("currentTimeZone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void ASampleTimeIsSentOncePerDetectorAndTheNextPeriodOfTheDeviceClockIsSentAgain()
        {
            // The current TZ is kept for the finally block. If TZ was unset this is null, and
            // restoring null removes the variable again.
            var zone = Environment.GetEnvironmentVariable("TZ");
            UseTimeZone("Europe/Madrid");
            try
            {
                var cache = new TimingCache();
                const int EndTime = 1765000000;

                // Repeating a detector and end time gives false, while another detector or the
                // next period (end time + 60 with period 60) gives true. Traced in order: true,
                // false, true, true, false, true.
                var sent = new[]
                {
                    cache.GetSampleTime("unit", 1, EndTime, 60), cache.GetSampleTime("unit", 1, EndTime, 60),
                    cache.GetSampleTime("unit", 2, EndTime, 60), cache.GetSampleTime("unit", 1, EndTime + 60, 60),
                    cache.GetSampleTime("unit", 1, EndTime + 60, 60), cache.GetSampleTime("unit", 2, EndTime + 60, 60),
                };

#pragma warning disable CS0618
                // Confirms the switch took effect, since a zero offset would not exercise the
                // local-to-UTC conversion.
                Assert.NotEqual(TimeSpan.Zero, TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
#pragma warning restore CS0618
                Assert.Equal(new[] { true, false, true, true, false, true }, sent);
            }
            finally
            {
                UseTimeZone(zone);
            }
        }

        [Fact]
        public void CollectionSendsTheSampleTimeInUtcAndDiscardsADeviceTimeOutsideTheWindow()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            UseTimeZone("Europe/Madrid");
            try
            {
                using (var service = new ServiceHarness("--CollectDataFromTssTaskConfig:Enabled=true").Start())
                {
                    // With server time, the measurement time must fall within the last minute in
                    // UTC, not shifted by the local offset.
                    var sent = service.WaitFor<MeasurementCollection>("OutcomingQueueLive", m => m.Count > 0);
                    Assert.InRange(sent[0].Items[0].MeasurementTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
                }
                using (var service = new ServiceHarness("--CollectDataFromTssTaskConfig:Enabled=true", "--CollectDataFromTssTaskConfig:UseServerTime=false").Start())
                {
                    Thread.Sleep(3000); // three ticks of the device's samples of a year ago
                    Assert.Empty(service.Read<MeasurementCollection>("OutcomingQueueLive"));
                    // DateTime.Now's ticks read as UTC give local wall-clock seconds, the form the
                    // device keeps. Writing them into each sample's time brings the samples inside
                    // the window.
                    var deviceClock = (int)new DateTimeOffset(DateTime.Now.Ticks, TimeSpan.Zero).ToUnixTimeSeconds(); // the device keeps local time
                    foreach (var sample in new[] { "1.1.1", "1.1.2", "2.1.1", "2.1.2" })
                        service.Device["1.3.6.1.4.1.1206.4.2.4.3.4.1.3." + sample] = new Integer32(deviceClock);

                    var sent = service.WaitFor<MeasurementCollection>("OutcomingQueueLive", m => m.Count > 0);
                    // The device's local time must come out converted to UTC, within the last
                    // minute.
                    Assert.InRange(sent[0].Items[0].MeasurementTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
                }
            }
            finally
            {
                UseTimeZone(zone);
            }
        }
    }
}
