/*
 * Extension helpers for Asset: pick detection units by parameter, recognise NTCIP 1209 units,
 * build SNMP connection settings, find a zone's detector and build detector assets. Detector
 * external ids follow "<unit ExternalId>-<zone>", produced by CreateDetector and matched by
 * GetZoneDetector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks.Logic
{
	internal static class AssetExtensions
	{
		public static Asset[] GetDetectionUnits(this IEnumerable<Asset> assets, int detectionUnitId)
		{
			return assets
				.Where(a => a.IsDetectionUnit(detectionUnitId))
				.ToArray();
		}

		public static bool IsDetectionUnit(this Asset asset, int detectionUnitId)
		{
			// Matches on the asset's DetectionUnitId parameter against the given id.
			return asset.TryFindParameterValue("DetectionUnitId", detectionUnitId, false);
		}

		public static bool IsNtcip1209DetectionUnit(this Asset asset, string subSystemId)
		{
			// Both the SubSystemId match and a PROTOCOL_TYPE of NTCIP_1209 are required.
			return asset.TryFindParameterValue("SubSystemId", subSystemId, true)
				&& asset.TryFindParameterValue("PROTOCOL_TYPE", "NTCIP_1209", false);
		}

		public static ISnmpClientLextmConfiguration GetAssetConnection(this Asset asset, IConnectionConfig config)
		{
			return new SnmpClientLextmConfiguration
			{
				Host = asset.GetParameter("IP_ADDRESS")?.ToString(),
				Port = int.TryParse(asset.GetParameter("SNMP")?.ToString(), out var port) ? port : 0,
				Community = config.Community,
				Version = config.Version,
				Retry = config.Retry,
				Timeout = config.Timeout,
				MaxRepetitions = config.MaxRepetitions,
			};
		}

		public static Asset GetZoneDetector(this IEnumerable<Asset> detectors, string externalId, int sensorZoneNumber)
		{
			return detectors
				.FirstOrDefault(d => d.ExternalId == $"{externalId}-{sensorZoneNumber}");
		}

		public static Asset CreateDetector(
			this Asset detectionUnit,
			int sensorZoneCode,
			string systemUid,
			int detectorTypeId)
		{
			// Code holds the zone number, which DiagnosticTask parses back to query that sensor
			// zone.
			return new Asset
			{
				LastUpdate = Libs.Abstractions.Clock.Now,
				Uid = Libs.Abstractions.UidGenerator.New,
				SystemUid = systemUid,
				Code = sensorZoneCode.ToString(),
				ExternalId = detectionUnit.ExternalId + "-" + sensorZoneCode.ToString(),
				Type = Libs.DataModels.AssetType.Detector,
				Category = Libs.DataModels.AssetCategoryType.Field,
				Description = string.Empty,
				DeviceTypeId = detectorTypeId,
				Parameters = new List<AssetParameter>
				{
					new AssetParameter("DetectionUnitId", detectionUnit.Id),
					new AssetParameter("ProgressId", sensorZoneCode),
				},
				Id = 0,
			};
		}

		public static Asset RemoveDetector(this Asset serverDetector, int detectionUnitId)
		{
			// Builds a new Asset from the detector's identity fields, with DetectionUnitId set to
			// the given id as its only parameter; DeviceTypeId and other parameters are not
			// copied.
			return new Asset
			{
				ExternalId = serverDetector.ExternalId,
				Uid = serverDetector.Uid,
				SystemUid = serverDetector.SystemUid,
				Code = serverDetector.Code,
				Type = Libs.DataModels.AssetType.Detector,
				Category = Libs.DataModels.AssetCategoryType.Field,
				Description = string.Empty,
				Id = serverDetector.Id,
				Parameters = new List<AssetParameter>
				{
					new AssetParameter("DetectionUnitId", detectionUnitId),
				},
			};
		}
	}
}
