/*
 * Polls traffic detection units over SNMP on a timer and turns each sensor zone's per-class sample
 * data into measurements. Those measurements are published to a live queue. When publishing fails
 * they are stored in a repository, and a separate recovery timer resends the stored batch to an
 * offline queue. On each poll, units are processed in parallel: sensor lookup feeds measurement
 * retrieval, and the exception gathered along the way decides whether MEASUREMENT alarms are
 * opened or closed through an alarm cache, which is flushed once after all units finish. The
 * locker object is shared by recovery sending and alarm handling, so those two never overlap.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    /// <summary>
    /// Hosted service that does nothing unless enabled in its config, and then runs both the
    /// polling timer and the recovery timer.
    /// </summary>
    public class CollectDataFromTssTask : HostedServiceBase
    {
        private readonly IStatusMap statusMap;
        private readonly IAlarmManagerClient alarmManagerClient;
        private const string MEASUREMENT_ALARM_CODE = "MEASUREMENT";
        private const string MEASUREMENT_ALARM_DESCRIPTION = "Generic Measurement Alarm";
        private const string MEASUREMENT_ALARM_DETAILS = "Details";
        private readonly IConnectionConfig connectionConfig;
        private readonly IJsonSerializer jsonSerializer;
        private readonly IDependencyResolver dependencyResolver;
        private readonly IMessageBroker messageBroker;
        private readonly IRepository<MeasurementDb> repository;
        private readonly ICollectDataFromTssTaskConfig config;
        private readonly WorkerCache.IAlarmCache alarmCache;
        /// <summary>
        /// Guards recovery resends and alarm handling. TryToSend only tries to take it, so a
        /// recovery tick that finds it held is skipped rather than queued.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// One instance is shared by every parallel unit of every poll, and it is what lets
        /// repeated sample times be recognised across polls.
        /// </summary>
        private readonly TimingCache timingCache = new TimingCache();

        /// <summary>
        /// Assigned only in ExecuteAsync, and only when the task is enabled.
        /// </summary>
        private Libs.Abstractions.Util.ITimer timerSend;

        public CollectDataFromTssTask(IStatusMap statusMap, IAlarmManagerClient alarmManagerClient, IConnectionConfig connectionConfig, IJsonSerializer jsonSerializer, IDependencyResolver dependencyResolver, IMessageBroker messageBroker, IRepository<MeasurementDb> repository, WorkerCache.IAlarmCache alarmCache, ICollectDataFromTssTaskConfig config)
        {
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
            this.alarmManagerClient = alarmManagerClient;
            this.connectionConfig = connectionConfig ?? throw new ArgumentNullException(nameof(connectionConfig));
            this.jsonSerializer = jsonSerializer ?? throw new ArgumentNullException(nameof(jsonSerializer));
            this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.alarmCache = alarmCache ?? throw new ArgumentNullException(nameof(alarmCache));

        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // When disabled, neither timer is created or started.
            if (!config.Enabled)
            {
                return Task.CompletedTask;
            }

            // The interval is configured in seconds and scaled to milliseconds, e.g. 60 becomes
            // 60000.
            timerSend = TimerFactory.CreateInstance(TryToSend, config.RecoveryTimerInterval * 1000, "RecoveryMeasure");
            timerSend.Start();
            // config.Timer's Interval is also reused below for rounding sample times and for
            // detecting repeated samples.
            StartTimer(config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object state)
        {
            var detectionUnits = statusMap.GetNtcip1209DetectionUnits(connectionConfig);

            Logger.Info($"Retrieved {detectionUnits.Length} detection units from StatusMap. Retrieving and sending measurements from TSS.");

            // A null TestAssetID lets every unit through; otherwise only units whose Id is listed
            // are polled. Bodies run concurrently, so anything they touch on this instance is
            // shared.
            Parallel.ForEach(
                source: detectionUnits.Where(du => config.TestAssetID == null || config.TestAssetID.Contains(du.detectionUnit.Id)),
                body: asset =>
                {
                    try
                    {
                        Logger.Info($"Connecting to {asset.detectionUnit.Uid}.");
                        // Each unit gets its own client built from its connection, and
                        // CreateRequest is called before any query is made.
                        var snmpClient = dependencyResolver.ResolveSnmpClientNtcip(asset.connection);
                        snmpClient.CreateRequest();

                        // globalException carries the failure from either step into the alarm
                        // handling. If sensor lookup fails, measurements are skipped, but an alarm
                        // is still raised with that exception.
                        var result = TryGetSensors(snmpClient, asset.detectionUnit, asset.detectors, out var sensors, out var globalException);
                        if (result)
                        {
                            // A true result can still come with a non-null globalException when
                            // only some zones failed. In that case the measurements are sent and
                            // an alarm is also raised.
                            result = TryGetMeasurements(snmpClient, asset.detectionUnit, sensors, out var measurements, out globalException);
                            if (result)
                            {
                                // Store measures
                                SendMeasurements(measurements);
                            }
                        }
                        // A null exception closes the unit's measurement alarms; a non-null one
                        // with a message opens a new alarm.
                        ManageMeasurementAlarms(asset.detectionUnit, globalException);

                    }
                    catch (Exception exception)
                    {
                        // An exception thrown anywhere above skips ManageMeasurementAlarms, so the
                        // unit's alarm state is left as it was for this poll.
                        Logger.Warn("Get data from TSS - error: " + exception.Message, exception);
                    }
                });

            // Flushed once, after every parallel body has finished, so all alarm changes from this
            // poll are pushed together.
            alarmCache.Flush();

            Logger.Info("Work done.");
        }

        /// <summary>
        /// Fetches the unit's sensor zones, attaches to each the Uid of the detector matched by the
        /// unit's ExternalId and the zone code, and drops zones with no match. It fails when
        /// nothing is fetched or nothing survives the match.
        /// </summary>
        private bool TryGetSensors(ISnmpLextmClientNtcip snmpClient, Asset detectionUnit, Asset[] detectors, out SensorZoneEntry[] sensors, out Exception ex)
        {
            sensors = snmpClient.GetAllSensorZones();
            if (sensors.IsNullOrEmpty())
            {
                ex = new ArgumentException("Cannot get sensor zones configuration");
                return false;
            }

            foreach (var sensor in sensors)
            {
                // For example, if zones 1, 2 and 3 come back and only 1 and 3 have detectors, zone
                // 2 gets a null Uid, is logged, and is removed by the filter below.
                sensor.Uid = detectors.GetZoneDetector(detectionUnit.ExternalId, sensor.Code)?.Uid;
                if (sensor.Uid is null)
                {
                    Logger.Warn($"Detector not found having Id {detectionUnit.Id}-{sensor.Code}");
                };
            }
            sensors = sensors.Where(a => a.Uid is not null).ToArray();
            if (sensors.IsNullOrEmpty())
            {
                ex = new ArgumentException("Cannot get sensor zones configuration");
                return false;
            }

            ex = null;
            return true;
        }

        /// <summary>
        /// Processes each zone independently, so one zone's failure does not stop the others. Each
        /// accepted zone adds two measurements, and the method returns true when at least one zone
        /// produced data.
        /// </summary>
        private bool TryGetMeasurements(ISnmpLextmClientNtcip snmpClient, Asset detectionUnit, SensorZoneEntry[] sensors, out List<Measurement> measurements, out Exception globalException)
        {
            measurements = new List<Measurement>();
            globalException = null;

            foreach (var sensor in sensors)
            {
                try
                {
                    var logtag = $"Detection Unit with Id {detectionUnit.Id}. {sensor} | ";

                    var sampleData = snmpClient.RetrieveAllSampleDataForASensorZone(sensor.Code);

                    Logger.Info(logtag + "Data: " + jsonSerializer.Serialize(sampleData));

                    // Server time in UTC, rounded by RoundToPeriod to the polling interval; it
                    // stays the sample time only when UseServerTime is set.
                    var dateSample = Clock.Now.ToUniversalTime().RoundToPeriod(config.Timer.Interval);

                    // Rejects empty data, or data with more distinct zone classes than the unit
                    // has classifications. For example, 3 classifications against classes 1 to 4
                    // gives 3 < 4, so the zone is rejected. A null MeasurementClassifications
                    // makes the comparison false, so only emptiness is checked.
                    if (sampleData.IsNullOrEmpty() || detectionUnit.MeasurementClassifications?.Count() < sampleData.Select(c => c.ZoneClass).Distinct().Count())
                    {
                        Logger.Warn(logtag + "Error in getting sensor data with sensor with UID " + sensor.Uid);
                        globalException = new ArgumentException("Error in getting sensor data");
                        continue;
                    }

                    // Otherwise the device's EndTime from the first entry is converted by the
                    // timing cache.
                    dateSample = config.UseServerTime switch
                    {
                        true => dateSample,
                        _ => timingCache.GetSampleTimeValue(sampleData.FirstOrDefault().EndTime)
                    };

                    // Repeated sample times are dropped without setting globalException, so they
                    // never raise an alarm.
                    if (!timingCache.GetSampleTime(detectionUnit.Uid, sensor.Code, sampleData.FirstOrDefault().EndTime, config.Timer.Interval))
                    {
                        Logger.Info(logtag + "Repeat measurement time. Discarding data");
                        continue;
                    }

                    //verificando el tiempo de la medida para asegurar que no se lean las medidas del radar a destiempo
                    var universalTime = Clock.Now.ToUniversalTime();

                    Logger.Info($"current server date {universalTime} -- current sample time is {dateSample}");

                    // Accepts times within six minutes of the current minute with its seconds cut
                    // off. For example, at 10:15:42 the base is 10:15:00, so 10:09:00 to 10:21:00
                    // is accepted and 10:22:00 is discarded, again without an alarm.
                    if (dateSample > universalTime.AddSeconds(-universalTime.Second).AddMinutes(6) || dateSample < universalTime.AddSeconds(-universalTime.Second).AddMinutes(-6))
                    {
                        Logger.Info($"wrong measurement time from {detectionUnit.Id} device - {dateSample} is bigger than {universalTime.AddSeconds(-universalTime.Second).AddMinutes(6)} or less than {universalTime.AddSeconds(-universalTime.Second).AddMinutes(-6)} current server utc time. Discarding data");
                        continue;
                    }

                    var classifications = new List<MeasurementClassificationData>();

                    foreach (var sampleDataEntry in sampleData)
                    {
                        // Zone classes 1 to 8 map to the same type id and a fixed classification
                        // Uid; any other class gives id 0 and an empty Uid.
                        var measurementClassificationTypeId = 0;
                        var classificationUid = string.Empty;
                        switch (sampleDataEntry.ZoneClass)
                        {
                            case 1:
                                measurementClassificationTypeId = 1;
                                classificationUid = "c8dc858b-fcb4-4ea9-8c3d-37ec17fcdc17";
                                break;
                            case 2:
                                measurementClassificationTypeId = 2;
                                classificationUid = "b99f22bf-dff2-4615-a8f0-553c378b928c";
                                break;
                            case 3:
                                measurementClassificationTypeId = 3;
                                classificationUid = "e0740b6e-6169-4d28-a0d2-f221943d4ad8";
                                break;
                            case 4:
                                measurementClassificationTypeId = 4;
                                classificationUid = "5dc32ac8-cc4a-4466-b390-e57e459b44e3";
                                break;
                            case 5:
                                measurementClassificationTypeId = 5;
                                classificationUid = "bd981e66-4ec3-4a97-b680-f2afac70b8d0";
                                break;
                            case 6:
                                measurementClassificationTypeId = 6;
                                classificationUid = "163ad3c5-e4fc-49e0-b54a-4a974169803f";
                                break;
                            case 7:
                                measurementClassificationTypeId = 7;
                                classificationUid = "c19ee030-294a-4b4e-aa52-67fdfc1cee7a";
                                break;
                            case 8:
                                measurementClassificationTypeId = 8;
                                classificationUid = "76106cf6-e284-46ab-a602-9bc78dee16da";
                                break;

                            default:
                                measurementClassificationTypeId = 0;
                                break;
                        }
                        // The entry is looked up by the mapped id rather than taken from
                        // sampleDataEntry itself. A class that appears twice therefore adds its
                        // first entry twice.
                        var zoneClassEntry = sampleData.Where(x => x.ZoneClass == measurementClassificationTypeId).FirstOrDefault();

                        classifications.Add(zoneClassEntry.ToMeasurementClassification(classificationUid, dateSample, sensor.Period));

                    }

                    // Both measurements share the asset, time and type. The first carries the
                    // classifications and the second carries the raw samples.
                    measurements.Add(new Measurement
                    {
                        AssociatedAsset = sensor.Uid,
                        MeasurementTime = dateSample,
                        Type = MeasurementType.ClassificationsArray,
                        Classifications = classifications
                    });

                    measurements.Add(new Measurement
                    {
                        AssociatedAsset = sensor.Uid,
                        MeasurementTime = dateSample,
                        Type = MeasurementType.ClassificationsArray,
                        Samples = sampleData.ToSamples(dateSample, sensor.Period)
                    });
                }
                catch (Exception exception)
                {
                    // The first failure is wrapped in a new AggregateException. Each later failure
                    // nests the previous aggregate together with the new exception, including an
                    // earlier "Error in getting sensor data" set above.
                    Logger.Error($"Error processing sensor zone with UID {sensor.Uid}: {exception.Message}");
                    if (globalException is null)
                        globalException = new AggregateException("Error(s) encountered during sensor processing. See logs for details.", exception);
                    else
                        globalException = new AggregateException(globalException, exception);
                }
            }

            return measurements.Any();
        }

        private void SendMeasurements(List<Measurement> measurements)
        {
            // With no live queue configured, measurements are neither sent nor stored.
            if (string.IsNullOrWhiteSpace(config.OutcomingQueueLive))
            {
                return;
            }

            Logger.Info($"Sending measures to topic {config.OutcomingQueueLive}");
            Logger.Debug($"Sending: {jsonSerializer.Serialize(measurements)}");

            // A failed send stores the batch for TryToSend to resend later; if storing also fails,
            // the batch is only logged and dropped.
            if (messageBroker.Send(config.OutcomingQueueLive, new MeasurementCollection(measurements)) == false)
            {
                Logger.Warn("Measurement not send. Saving for future store.");
                try
                {
                    repository.Create(measurements.ToMeasurementDb());
                }
                catch (Exception exception)
                {
                    Logger.Error($"Can't store {measurements.Count()} measurements. Measurements was lost", exception);
                }
            }
            else
            {
                // Only the first measurement's asset is logged, although the batch can hold
                // several zones.
                Logger.Info($"{measurements.FirstOrDefault().AssociatedAsset} device measurements sent successfully .");
            }
        }

        /// <summary>
        /// Recovery tick: resends everything stored in the repository as one batch to the offline
        /// queue.
        /// </summary>
        private void TryToSend(object sender)
        {
            // Does not wait: if alarm handling or an earlier tick holds the lock, this tick does
            // nothing.
            if (!Monitor.TryEnter(locker))
            {
                return;
            }

            try
            {
                var measurementsDb = repository.GetAll().ToList();
                if (measurementsDb.Count == 0)
                {
                    return;
                }

                // Rows are deleted only after a successful send; on failure they stay for the next
                // tick.
                if (messageBroker.Send(config.OutcomingQueueOffline, measurementsDb.ToMeasurements()))
                {
                    repository.Delete(measurementsDb);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Cant send measurements", e);
            }
            finally
            {
                // Reached only after TryEnter succeeded, so the lock is always held here.
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// Manages the Measure Alarm.
        /// </summary>
        /// <param name="device">Cabinet Device</param>
        /// <param name="exception">The exception, if any.</param>
        private void ManageMeasurementAlarms(Asset device, Exception exception)
        {
            // Alarms are keyed by the device Uid, so a device without one is skipped.
            if (device?.Uid == null)
            {
                Logger.Debug($"Alarm cannot be sent: asset not found for Id={device?.Id.ToString()}");
                return;
            }

            // Serializes alarm handling across the parallel units and keeps it from overlapping
            // recovery sending.
            lock (locker)
            {
                if (exception != null && !string.IsNullOrWhiteSpace(exception.Message)) // There are missing required measurements, so raise alarms...
                {
                    // Alarms whose Details equal the new message stay open, and OpenAlarm still
                    // adds another one with a fresh Uid.
                    CloseAllMeasurementAlarmsDifferentThanCurrent(device, exception);
                    OpenAlarm(device, exception);
                    Logger.Error($"ManageMeasurementAlarms {exception}");
                    Logger.Debug($"Alarm added to device Id=" + device.Id.ToString());
                }
                else // will close all opened measurement alarms
                {
                    // With a null exception the comparison text is "Open alarm", so measurement
                    // alarms whose Details differ from it, or that have no Details, are passed on.
                    CloseAllMeasurementAlarmsDifferentThanCurrent(device, exception);
                }
            }
        }

        /// <summary>
        /// Supplies the text both stored in a new alarm's Details and compared against existing
        /// alarms, which is why both paths go through it.
        /// </summary>
        private string GetAlarmDetails(Exception exception)
        {
            return exception != null ? exception.Message : "Open alarm";
        }

        /// <summary>
        /// Builds an open MEASUREMENT alarm with no end time, a new Guid Uid, and the exception
        /// message as its Details parameter, then hands it to the cache.
        /// </summary>
        public void OpenAlarm(Asset device, Exception exception)
        {
            alarmCache.SetAlarm(new Alarm
            {
                Uid = Guid.NewGuid().ToString(),
                AssociatedAsset = device.Uid,
                Code = MEASUREMENT_ALARM_CODE,
                Description = MEASUREMENT_ALARM_DESCRIPTION,
                StartTime = Clock.Now,
                EndTime = null,
                ExternalId = device.ExternalId,
                Parameters = new List<Parameter> {
                    new Parameter {
                        Key = MEASUREMENT_ALARM_DETAILS,
                        Value = GetAlarmDetails(exception)
                    }
                }
            });
            Logger.Debug($"Alarm MEASUREMENT added to device Id=" + device.Id.ToString());
        }

        /// <summary>
        /// Asks the alarm manager for the device's alarms to close as of now and keeps only
        /// MEASUREMENT ones whose Details are missing or differ from the current text. Those are
        /// handed to the cache.
        /// </summary>
        public void CloseAllMeasurementAlarmsDifferentThanCurrent(Asset device, Exception ex)
        {
            var openedAlarms = alarmManagerClient.GetAlarmsToCloseCurrentOpenedAlarms(device.Uid, Clock.Now);

            var alarms = openedAlarms.Where(x =>
            {
                if (x.Code == MEASUREMENT_ALARM_CODE)
                {
                    if (x.Parameters != null)
                    {
                        if (x.Parameters.Any(p => p.Key.Equals(MEASUREMENT_ALARM_DETAILS)))
                        {
                            // For example, an open alarm with Details "Cannot get sensor zones
                            // configuration" is kept when the same message arrives again, and
                            // selected for closing when a different one does.
                            return !x.Parameters.FirstOrDefault(p => p.Key.Equals(MEASUREMENT_ALARM_DETAILS)).Value.Equals(GetAlarmDetails(ex));
                        }
                    }
                    return true;
                }
                return false;
            });

            // alarms is a deferred query, so Any and Count each run the filter over openedAlarms
            // again.
            if (alarms.Any())
            {
                alarmCache.SetAlarms(alarms);
                Logger.Debug($"{alarms.Count()} Measure Alarms closed to device Id=" + device.Id.ToString());
            }
        }
        /// <summary>
        /// Besides the base cleanup, also disposes the message broker passed into the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                messageBroker?.Dispose();
            }
        }
    }
}
