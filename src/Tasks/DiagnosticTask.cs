/*
 * Runs on a timer when enabled: each tick reads the NTCIP 1209 detection units from the status
 * map, polls each one over SNMP in parallel, and sends diagnostic statuses for the unit and its
 * detectors to the configured queue. A unit whose system status is not Ok gets a DIAGNOSTIC alarm
 * in the alarm cache, after earlier DIAGNOSTIC alarms with different details are closed. Alarm
 * work is serialized by a lock because units are handled concurrently. The cache is flushed once
 * per tick, after every unit has finished. An error on one unit is logged and does not stop the
 * others.
 */
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Json.Newtonsoft;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Libs.StatusMap.Memory;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.WorkerCache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
	public class DiagnosticTask : HostedServiceBase
	{
		private readonly IStatusMap statusMap;
		private readonly IConnectionConfig connectionConfig;
		private readonly IDependencyResolver dependencyResolver;
		private readonly IMessageBroker messageBroker;
		private readonly IAlarmManagerClient alarmManagerClient;
		private readonly IAlarmCache alarmCache;
		/// <summary>
		/// Serializes the close-then-open alarm steps, because ManageDiagnosticAlarms is called
		/// from several Parallel.ForEach workers at once.
		/// </summary>
		private readonly object locker = new object();
		private readonly IDiagnosticTaskConfig config;
		/// <summary>
		/// Closing only considers alarms with this code, so alarms with other codes on the same
		/// asset are left untouched.
		/// </summary>
		private const string DIAGNOSTIC_ALARM_CODE = "DIAGNOSTIC";

		private const string DIAGNOSTIC_ALARM_DESCRIPTION = "Generic DIAGNOSTIC Alarm";

		/// <summary>
		/// Parameter key that stores the status text; its value decides whether an open DIAGNOSTIC
		/// alarm still matches the current status.
		/// </summary>
		private const string DIAGNOSTIC_ALARM_DETAILS = "Details";

		public DiagnosticTask(IStatusMap statusMap, IConnectionConfig connectionConfig, IMessageBroker messageBroker, IAlarmManagerClient alarmManagerClient, IAlarmCache alarmCache, IDependencyResolver dependencyResolver, IDiagnosticTaskConfig config)
		{
			this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
			this.connectionConfig = connectionConfig ?? throw new ArgumentNullException(nameof(connectionConfig));
			this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
			this.alarmManagerClient = alarmManagerClient;
			this.alarmCache = alarmCache;
			this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
			this.config = config ?? throw new ArgumentNullException(nameof(config));
		}

		protected override Task ExecuteAsync(CancellationToken cancellationToken)
		{
			// When disabled, no timer is started, so OnTimerElapsed never runs and no status or
			// alarm is produced.
			if (!this.config.Enabled)
			{
				return Task.CompletedTask;
			}

			// Returns at once after starting the timer; the polling work is done in OnTimerElapsed
			// on each tick.
			this.StartTimer(this.config.Timer);

			return Task.CompletedTask;
		}

		protected override void OnTimerElapsed(object state)
		{
			// Each entry carries the detection unit asset, its connection settings and its
			// detector assets.
			var detectionUnits = this.statusMap.GetNtcip1209DetectionUnits(this.connectionConfig);

			Logger.Info($"Retrieved {detectionUnits.Length} detection units from StatusMap. Sending alarms or diagnostic statuses.");

			// A null TestAssetID processes every unit; otherwise only units whose Id it contains
			// are polled.
			Parallel.ForEach(
				detectionUnits.Where(du => this.config.TestAssetID == null || this.config.TestAssetID.Contains(du.detectionUnit.Id)),
				asset =>
				{
					try
					{
						// Resolving the client and polling sit inside the try, so an unreachable
						// unit is logged and skipped without ending the loop.
						var client = this.dependencyResolver.ResolveSnmpClientNtcip(asset.connection);
						this.ManageDiagnosticStatus(client, asset.detectionUnit, asset.detectors);
					}
					catch (Exception ex)
					{
						Logger.Warn($"Detection Unit with id {asset.detectionUnit.Id} | Get data from TSS - error: {ex.Message}", ex);
					}
				});

			// Parallel.ForEach blocks until all workers end, so every alarm set during this tick
			// is in the cache before the flush.
			this.alarmCache.Flush();

			Logger.Info("Work done.");
		}

		private void ManageDiagnosticStatus(ISnmpLextmClientNtcip snmpClient, Asset detectionUnit, Asset[] detectors)
		{
			var assetId = $"Detection Unit {detectionUnit.Uid} | ";

			var detectionUnitStatus = snmpClient.GetSystemStatus();

			// isUp decides the unit status and whether detectors are queried one by one or all
			// marked DISABLED.
			bool isUp = detectionUnitStatus.IsUp();

			Logger.Info($"{assetId}Sensor status:{detectionUnitStatus}. Up:{isUp}");

			this.SendDiagnosticStatus(detectionUnit.Uid, detectionUnit.Id, isUp);

			// Runs after the status is sent and uses the raw system status, not just isUp.
			this.ManageDiagnosticAlarms(detectionUnit, detectionUnitStatus);

			if (isUp)
			{
				foreach (var detector in detectors)
				{
					// The detector Code is read as the sensor zone number; a non-numeric Code
					// throws, which the caller catches, so the remaining detectors of that unit
					// get no status this tick. A null or empty result sends nothing for that
					// detector.
					var detectorStatus = snmpClient.RetrieveAllSampleDataForASensorZone(Convert.ToInt32(detector.Code))?.FirstOrDefault();
					if (detectorStatus != null)
					{
						// Only HIGH quality maps to UNKNOWN; every other quality, including values
						// not listed, maps to DISABLED.
						var detectorDiagnosticStatus = detectorStatus.Status switch
						{
							SampleDataEntry.DataQuality.LOW => WellKnownTrafficDetectorStatusType.DISABLED,
							SampleDataEntry.DataQuality.MEDIUM => WellKnownTrafficDetectorStatusType.DISABLED,
							SampleDataEntry.DataQuality.HIGH => WellKnownTrafficDetectorStatusType.UNKNOWN,
							SampleDataEntry.DataQuality.NO_SIGNAL => WellKnownTrafficDetectorStatusType.DISABLED,
							SampleDataEntry.DataQuality.ERROR => WellKnownTrafficDetectorStatusType.DISABLED,
							_ => WellKnownTrafficDetectorStatusType.DISABLED,
						};
						 
						this.SendDetectorDiagnosticStatus(detector.Uid, detector.Id, detectorDiagnosticStatus);
					}
				}
			}
			else
			{
				Logger.Warn($"{assetId}. Sending DOWN to the detection unit with Id {detectionUnit.Id} and all its detectors too");

				// A down unit is not queried per zone; each detector is sent DISABLED directly.
				detectors.ForEachItem(d => this.SendDetectorDiagnosticStatus(d.Uid, d.Id, WellKnownTrafficDetectorStatusType.DISABLED));
			}
		}

		private void SendDiagnosticStatus(string uid, int DetectionUnitId, bool up)
		{
			WellKnownDetectionUnitStatusType status = WellKnownDetectionUnitStatusType.FAILURE;

			// Up maps to AVAILABLE, anything else to FAILURE.
			if (up)
			{
				status = WellKnownDetectionUnitStatusType.AVAILABLE;
			}
			else
			{
				status = WellKnownDetectionUnitStatusType.FAILURE;
			}
			
			// Both times are UTC, and each message wraps this single status in its own collection.
			var elvoviaStatus = new DiagnosticStatus
			{
				AssociatedAsset = uid,

				StatusTime = Clock.Now.ToUniversalTime(),
				LastUpdateTime = Clock.Now.ToUniversalTime(),
				Status = (int)status,
			};

			// A false result is only logged; nothing is retried, and the next tick sends a fresh
			// status.
			if (this.messageBroker.Send(this.config.DiagnosticStatusQueue, new DiagnosticStatusCollection(elvoviaStatus)))
			{
				Logger.Info($"Detection Unit with id {DetectionUnitId}. Sent status {status}");
			}
			else
			{
				Logger.Warn($"Detection Unit with id {DetectionUnitId}. Status {status} has not been sent");
			}
		}

		private void SendDetectorDiagnosticStatus(string uid, int DetectorId, WellKnownTrafficDetectorStatusType DetectorStatus)
		{
			var elvoviaStatus = new DiagnosticStatus
			{
				AssociatedAsset = uid,
				StatusTime = Clock.Now.ToUniversalTime(),
				LastUpdateTime = Clock.Now.ToUniversalTime(),
				Status = (int)DetectorStatus,
			};

			if (this.messageBroker.Send(this.config.DiagnosticStatusQueue, new DiagnosticStatusCollection(elvoviaStatus)))
			{
				Logger.Info($"Detector with ID {DetectorId}. Sent status {DetectorStatus}");
			}
			else
			{
				Logger.Warn($"Detector with ID {DetectorId}. Status {DetectorStatus} has not been sent");
			}
		}

		private void ManageDiagnosticAlarms(Asset device, SystemSensorStatus deviceStatus)
		{
			// Without a Uid no alarm can be tied to the asset, so closing and opening are both
			// skipped; the status message was already sent before this check.
			if (device?.Uid == null)
			{
				Logger.Debug("Alarm cannot be sent: asset not found for DetectionUnitId =" + device?.Id);
				return;
			}

			lock (this.locker)
			{
				// Closing runs before opening. If the status is Ok, all DIAGNOSTIC alarms with
				// different details are closed and none is opened.
				this.CloseAllDiagnosticAlarmsDifferentThanCurrent(device, deviceStatus);

				if (deviceStatus != SystemSensorStatus.Ok)
				{
					OpenAlarm(device, deviceStatus.ToString());
				}
			}
		}

		/// <summary>
		/// Builds a new alarm with a fresh Guid and no EndTime each call and only stores it in the
		/// alarm cache, which OnTimerElapsed flushes after all units.
		/// </summary>
		internal void OpenAlarm(Asset device, string alarmDetails)
		{
			// StartTime uses Clock.Now without UTC conversion, unlike the diagnostic status times.
			var alarm = new Alarm
			{
				Uid = Guid.NewGuid().ToString(),
				AssociatedAsset = device.Uid,
				Code = DIAGNOSTIC_ALARM_CODE,
				Description = DIAGNOSTIC_ALARM_DESCRIPTION,
				StartTime = Clock.Now,
				EndTime = null,
				ExternalId = device.ExternalId,
				Parameters = new List<Parameter>
				{
					new Parameter
					{
						Key = DIAGNOSTIC_ALARM_DETAILS,
						Value = alarmDetails,
					},
				},
			};

			alarmCache.SetAlarm(alarm);

			Logger.Info($"Alarm detector diagnostic added to {device.Type} Id={device.Id} Uid={device.Uid}");
		}

		private void CloseAllDiagnosticAlarmsDifferentThanCurrent(Asset device, SystemSensorStatus deviceStatus)
		{
			// Keeps returned alarms that have the DIAGNOSTIC code and either no parameters, no
			// Details key, or a Details value different from the current status text; these are
			// handed to the cache to be closed.
			var ongoingAlarms = this.alarmManagerClient.GetAlarmsToCloseCurrentOpenedAlarms(device.Uid, Clock.Now)
				.Where(x => x.Code == DIAGNOSTIC_ALARM_CODE && (x.Parameters == null || !x.Parameters.Any(p => p.Key.Equals(DIAGNOSTIC_ALARM_DETAILS)) || !x.Parameters.First(p => p.Key.Equals(DIAGNOSTIC_ALARM_DETAILS)).Value.Equals(deviceStatus.ToString())));
			// The Where is lazy, so Any, SetAlarms and Count each enumerate it and rerun the
			// filter.
			if (ongoingAlarms.Any())
			{
				this.alarmCache.SetAlarms(ongoingAlarms);

				Logger.Debug(ongoingAlarms.Count() + " Diagnostic Alarms closed to device Id=" + device.Id);
			}
		}

		/// <summary>
		/// The message broker is disposed only on explicit disposal, after the base class has
		/// released its resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				this.messageBroker?.Dispose();
			}
		}
	}
}
