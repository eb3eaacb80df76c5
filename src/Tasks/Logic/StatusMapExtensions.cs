/*
 * Reads NTCIP 1209 detection units and detectors from the status map and groups each detector
 * under its unit. The first method keeps units for the configured subsystem and resolves their
 * connection settings. The second keys detector lists by unit Uid.
 */
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic
{
    static class StatusMapExtensions
    {
        public static (Asset detectionUnit, ISnmpClientLextmConfiguration connection, Asset[] detectors)[] GetNtcip1209DetectionUnits(
            this IStatusMap statusMap, IConnectionConfig config)
        {
            // Detectors are read once into an array so that each unit's filter reuses them instead
            // of querying the map again.
            var detectors = statusMap.Asset.GetAll(AssetType.NTCIP1209Detector).ToArray();

            return statusMap.Asset
                .GetAll(AssetType.NTCIP1209DetectionUnit)
                .ToList()
                .Where(x => x.IsNtcip1209DetectionUnit(config.SubSystemId))
                .Select(unit => (unit, unit.GetAssetConnection(config), 
                    detectors.Where(x => x.IsDetectionUnit(unit.Id)).ToArray()))
                .ToArray();
        }

        public static Dictionary<string, List<Asset>> GetNtcip1209Detectors(
            this IStatusMap statusMap, Asset[] detectionUnits)
        {
            var detectors = statusMap.Asset.GetAll(AssetType.NTCIP1209Detector);
            // Detectors are matched on unit.Id while the key is unit.Uid. Two units with the same
            // Uid make ToDictionary throw, and a unit without detectors gets an empty list.
            return detectionUnits
                .ToDictionary(a => a.Uid, unit => detectors.Where(x => x.IsDetectionUnit(unit.Id)).ToList());
        }
    }
}
