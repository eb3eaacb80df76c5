/*
 * Periodically reconciles the detectors held in the status map with the sensor zones read over
 * SNMP from each NTCIP 1209 detection unit, and publishes the differences as add and remove
 * requests. ExecuteAsync only starts the base class timer. Each tick runs OnTimerElapsed, which
 * handles the units in parallel and collects results into two concurrent bags shared by all
 * parallel bodies. After every unit has been handled, SendDetectors posts one Add request and then
 * one Remove request. A failure on one unit is logged and does not stop the others.
 */
#nullable enable
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    public class AssetsAlignmentTask : HostedServiceBase
    {
        private readonly object locker = new object();

        private readonly IStatusMap statusMap;
        private readonly IConnectionConfig connectionConfig;
        private readonly IDependencyResolver dependencyResolver;
        private readonly IMessageBroker messageBroker;
        private readonly IAssetsAlignmentTaskConfig config;

        public AssetsAlignmentTask(
            IStatusMap statusMap,
            IConnectionConfig connectionParameters,
            IDependencyResolver dependencyResolver,
            IMessageBroker messageBroker,
            IAssetsAlignmentTaskConfig config)
        {
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
            this.connectionConfig =
                connectionParameters ?? throw new ArgumentNullException(nameof(connectionParameters));
            this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <inheritdoc />
        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // When the task is disabled, the timer is not started and the task completes at once.
            if (!config.Enabled)
                return Task.CompletedTask;

            StartTimer(config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object? state)
        {
            var detectionUnits = statusMap.GetNtcip1209DetectionUnits(connectionConfig);

            // The bags are concurrent because the Parallel.ForEach bodies add to them at the same
            // time.
            var newDetectors = new ConcurrentBag<Asset>();
            var toRemoveDetectors = new ConcurrentBag<Asset>();

            // A null TestAssetID processes every unit. Otherwise only units whose Id is in that
            // list are processed.
            Parallel.ForEach(detectionUnits.Where(du =>
                    config.TestAssetID == null || config.TestAssetID.Contains(du.detectionUnit.Id)),
                asset =>
                {
                    try
                    {
                        var id = $"Detection Unit with Id {@asset.detectionUnit.Id} | ";

                        Logger.Info(id);

                        var client = dependencyResolver.ResolveSnmpClientNtcip(asset.connection);

                        var sensorZones = client.GetAllSensorZones();

                        // A null result skips this unit. A non-null but empty array does not skip
                        // it, so every stored detector of the unit is queued for removal.
                        if (sensorZones == null)
                        {
                            Logger.Warn("Cannot get sensor zones configuration");
                            return;
                        }

                        // A null detector list counts as empty, so every sensor zone becomes a new
                        // detector.
                        var detectors = asset.detectors ?? Array.Empty<Asset>();

                        Logger.Info($"{id} Retrieved data from statusmap: {detectors.ToStringLog()}");
                        Logger.Info($"{id} Retrieved data from statusmap count: {detectors.Count()}");

                        Logger.Info($"{id} Retrieved sensorZones: {sensorZones.ToStringLog()}");
                        Logger.Info($"{id} Retrieved sensorZones count: {sensorZones.Count()}");

                        for (var index = 0; index < detectors.Length; index++)
                        {
                            var serverDetector = detectors[index];

                            // Stored codes are strings parsed to int on each comparison. A
                            // non-numeric code throws, and the catch below ends this unit's work,
                            // but items already added to the bags stay there. For example, with
                            // stored codes "1" and "2" and zones 2 and 3, "1" is removed, 3 is
                            // added and 2 is logged as already present.
                            if (!sensorZones.Any(d => int.Parse(serverDetector.Code) == d.Code))
                            {
                                toRemoveDetectors.Add(serverDetector.RemoveDetector(@asset.detectionUnit.Id));
                            }
                        }

                        for (var index = 0; index < sensorZones.Length; index++)
                        {
                            if (!detectors.Any(d => int.Parse(d.Code) == sensorZones[index].Code))
                            {
                                newDetectors.Add(
                                        @asset.detectionUnit.CreateDetector(
                                            sensorZones[index].Code,
                                            config.SystemUid,
                                            config.DetectorTypeId));
                            }
                            else
                            {
                                Logger.Info($"{id} this detector {sensorZones[index].Code} already in the database");
                            }
                        }
                        
                        // These counts are bag totals across all units handled so far, not counts
                        // for this unit.
                        Logger.Info($"{id} total newDetectors {newDetectors.Count}");
                        Logger.Info($"{id} total toRemoveDetectors {toRemoveDetectors.Count}");
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, so the remaining units and the
                        // final sends still run.
                        Logger.Warn("Get data from TSS - error: " + e.Message, e);
                    }
                });

            // Parallel.ForEach returns only after all bodies finish, so both bags are complete
            // here. Adds are sent before removals.
            SendDetectors(newDetectors, RequestType.Add);
            SendDetectors(toRemoveDetectors, RequestType.Remove);
            
            Logger.Info("Asset alignment done.");
        }

        private void SendDetectors(IEnumerable<Asset> detectors, RequestType requestType)
        {
            // With nothing to send, or with no queue configured, the detectors collected on this
            // tick are dropped.
            if (detectors == null || !detectors.Any() || string.IsNullOrEmpty(config.OutComingQueue)) return;

            Logger.Info($"Send {requestType} request for {detectors.Count()} detectors");
            Logger.Trace(detectors.ToStringLog());
            
            // A failed send is only logged. The next tick reads the status map again and
            // recomputes the differences.
            if (!messageBroker.Send(config.OutComingQueue,
                new Request(requestType, new AssetCollection(detectors))))
            {
                Logger.Info("Error sending assets.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The injected message broker is disposed together with this task.
            if (disposing)
            {
                messageBroker?.Dispose();
            }
        }
    }
}
