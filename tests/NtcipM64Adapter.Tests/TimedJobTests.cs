/*
 * Runs each timed job of the service with only that task enabled and checks what it writes to its
 * queues. These are alignment requests, zone measurements, diagnostic statuses with the alarm they
 * open and close, and flushed alarms. The static helpers are shared with TimedJobRuleTests: Alarms
 * flattens the alarm queue's files, Details and Closed judge alarms by their Details parameter,
 * and AssertZone1Measurements checks zone 1's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;
using Lextm.SharpSnmpLib;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tests
{
    /// <summary>Each timed job through the service, against the device stand-in (zones 1 and 2) and the status map (detectors of zones 1 and 3).</summary>
    public class TimedJobTests
    {
        internal const string Unit = "7d0c4f52-5a1e-4c1b-9a55-0f1e2d3c4b01";
        internal const string Zone1 = "7d0c4f52-5a1e-4c1b-9a55-0f1e2d3c4b11";
        private const string Zone3 = "7d0c4f52-5a1e-4c1b-9a55-0f1e2d3c4b13";
        private const string SystemStatus = "1.3.6.1.4.1.1206.4.2.4.1.2.0";

        /// <summary>The measurements of zone 1 as tss.json's sample tables give them (occupancy in tenths of percent, speed in tenths of km/h).</summary>
        internal static void AssertZone1Measurements(MeasurementCollection collection)
        {
            (SampleType, double?)[] Values(IEnumerable<Sample> samples) => samples.Select(s => (s.Type.Type, s.Value)).ToArray();
            // Two measurements for zone 1: one carries the classifications, the other the totals.
            // Zone 2 has no detector in the status map, so nothing is sent for it.
            Assert.Equal(2, collection.Items.Count);
            Assert.All(collection.Items, m => Assert.Equal(Zone1, m.AssociatedAsset));
            var classes = collection.Items.Single(m => m.Classifications?.Count > 0).Classifications.ToDictionary(c => c.UId, c => Values(c.Samples));
            Assert.Equal(new[] { (SampleType.VehicleCount, (double?)15), (SampleType.Occupancy, 10.5), (SampleType.AvgSpeed, 83) },
                classes["c8dc858b-fcb4-4ea9-8c3d-37ec17fcdc17"]);
            Assert.Equal(new[] { (SampleType.VehicleCount, (double?)18), (SampleType.Occupancy, 12.5), (SampleType.AvgSpeed, 87) },
                classes["b99f22bf-dff2-4615-a8f0-553c378b928c"]);
            // Totals sum the classes: counts 15+18 = 33 and occupancies 10.5+12.5 = 23. Speed
            // weights 83 and 87 by the counts: (83·15 + 87·18) / 33 = 2811 / 33 = 85.18.
            Assert.Equal(new[] { (SampleType.VehicleCount, (double?)33), (SampleType.DetectorOccupancy, 23), (SampleType.AvgSpeed, 85.18) },
                Values(collection.Items.Single(m => m.Samples != null).Samples));
        }

        /// <summary>
        /// Each file of the alarm queue holds a list of alarms. The files are flattened into one
        /// list, both for the condition and for the result.
        /// </summary>
        internal static List<Alarm> Alarms(ServiceHarness service, Func<List<Alarm>, bool> until) =>
            service.WaitFor<List<Alarm>>("AlarmQueue", m => until(m.SelectMany(a => a).ToList())).SelectMany(a => a).ToList();

        /// <summary>Every alarm opened with these details has gone out again closed, with its end time.</summary>
        internal static bool Closed(List<Alarm> alarms, string details) =>
            alarms.Any(a => a.EndTime != null && Details(a) == details)
            && alarms.Where(a => Details(a) == details).All(o => alarms.Any(c => c.Uid == o.Uid && c.EndTime >= o.StartTime));

        /// <summary>
        /// Throws unless the alarm has exactly one Details parameter.
        /// </summary>
        internal static string Details(Alarm alarm) => (string)alarm.Parameters.Single(p => p.Key == "Details").Value;

        [Fact]
        public void AlignmentRequestsTheDeviceZoneTheStatusMapLacksAndTheRemovalOfTheDetectorTheDeviceLacks()
        {
            using var service = new ServiceHarness("--AssetsAlignmentTaskConfig:Enabled=true").Start();

            // Alignment writes at least two requests, and the first two must be one Add and one
            // Remove.
            var requests = service.WaitFor<Request>("OutComingQueue", m => m.Count >= 2).Take(2).ToList();

            var added = requests.Single(r => r.Type == RequestType.Add).Assets.Items.Single();
            // The external id "TSS-100-2" matches the DetectionUnitId 100 and the zone code "2"
            // checked with it.
            Assert.Equal(("2", "TSS-100-2", "ntcip-m64-adapter", 1209), (added.Code, added.ExternalId, added.SystemUid, added.DeviceTypeId));
            Assert.Equal(100, Convert.ToInt32(added.GetParameter("DetectionUnitId")));
            var removed = requests.Single(r => r.Type == RequestType.Remove).Assets.Items.Single();
            // The detector the device lacks is removed under its own UId, code and external id.
            Assert.Equal((Zone3, "3", "TSS-100-3"), (removed.Uid, removed.Code, removed.ExternalId));
        }

        [Fact]
        public void CollectionSendsTheClassificationAndTotalsMeasurementsOfTheZonesWithADetector()
        {
            using var service = new ServiceHarness("--CollectDataFromTssTaskConfig:Enabled=true").Start();

            var sent = service.WaitFor<MeasurementCollection>("OutcomingQueueLive", m => m.Count > 0);

            AssertZone1Measurements(sent.First());
        }

        [Fact]
        public void DiagnosticsSendTheUnitAndDetectorStatusesAndOpenTheAlarmUntilTheStatusChanges()
        {
            using var service = new ServiceHarness("--DiagnosticTaskConfig:Enabled=true");
            // Set before the start so the first tick already reports the unit as FAILURE and opens
            // the DiagError alarm.
            service.Device[SystemStatus] = new Integer32(9);
            service.Start();

            var opened = Alarms(service, a => a.Count > 0);
            // Each tick writes three files of one status each: the unit, then the detectors of
            // zones 1 and 3. The first three files are one down tick.
            var down = service.WaitFor<DiagnosticStatusCollection>("DiagnosticStatusQueue", m => m.Count >= 9).Take(3).Select(c => c.Items.Single()); // three ticks down
            // Setting HIGH data quality on both samples and system status 2 ends the failure.
            service.Device["1.3.6.1.4.1.1206.4.2.4.3.4.1.7.1.1.1"] = service.Device["1.3.6.1.4.1.1206.4.2.4.3.4.1.7.2.1.1"] = new Integer32(SampleDataEntry.DataQuality.HIGH);
            service.Device[SystemStatus] = new Integer32(2);
            Alarms(service, a => Closed(a, "DiagError"));
            var up = service.WaitFor<DiagnosticStatusCollection>("DiagnosticStatusQueue",
                m => m.Any(c => c.Items.Single().AssociatedAsset == Zone1 && c.Items.Single().Status == (int)WellKnownTrafficDetectorStatusType.UNKNOWN));

            Assert.Equal(new[] { (Unit, (int)WellKnownDetectionUnitStatusType.FAILURE), (Zone1, (int)WellKnownTrafficDetectorStatusType.DISABLED),
                (Zone3, (int)WellKnownTrafficDetectorStatusType.DISABLED) }, down.Select(s => (s.AssociatedAsset, s.Status)));
            Assert.Equal(("DIAGNOSTIC", Unit, (DateTime?)null, "DiagError"), (opened[0].Code, opened[0].AssociatedAsset, opened[0].EndTime, Details(opened[0])));
            // The alarm queue holds exactly two alarms with one Uid, one open and one closed,
            // however many down ticks ran.
            Assert.Equal(new[] { (opened[0].Uid, "DiagError", false), (opened[0].Uid, "DiagError", true) },
                service.Read<List<Alarm>>("AlarmQueue").SelectMany(a => a).Select(a => (a.Uid, Details(a), a.EndTime.HasValue)));
            Assert.Contains(up, c => c.Items.Single().AssociatedAsset == Unit && c.Items.Single().Status == (int)WellKnownDetectionUnitStatusType.AVAILABLE);
        }

        [Fact]
        public void AlarmTaskFlushesTheCachedAlarmsToTheAlarmManagerOncePerTimer()
        {
            using var service = new ServiceHarness("--AlarmTaskConfig:Enabled=true").Start();
            // The same cache the alarm task flushes, resolved from the host so the test can add
            // alarms as other tasks would.
            var cache = service.Host.Services.GetRequiredService<IAlarmCache>();
            var alarm = new Alarm { Uid = "alarm-1", AssociatedAsset = Unit, Code = "DIAGNOSTIC", StartTime = DateTime.Now };

            cache.SetAlarm(alarm);
            service.WaitFor<List<Alarm>>("AlarmQueue", m => m.Count > 0);
            // A new Alarm with the same Uid and an end time is what closes the first.
            cache.SetAlarm(new Alarm { Uid = alarm.Uid, AssociatedAsset = Unit, Code = alarm.Code, StartTime = alarm.StartTime, EndTime = DateTime.Now });
            var flushed = service.WaitFor<List<Alarm>>("AlarmQueue", m => m.Count > 1);

            Assert.Equal(new[] { ("alarm-1", false), ("alarm-1", true) }, flushed.Select(m => (m.Single().Uid, m.Single().EndTime.HasValue)));
            // After the closing flush, the alarm manager has no open alarm of the unit left to
            // close.
            Assert.Empty(service.Host.Services.GetRequiredService<IAlarmManagerClient>().GetAlarmsToCloseCurrentOpenedAlarms(Unit, DateTime.Now));
        }
    }
}
