/*
 * Wraps single-object SNMP Get and Set requests as extension methods on ISnmpClientLextm, one
 * method per device object. Each method creates a fresh PDU through client.CreatePdu, adds exactly
 * one variable and sends it with Get() or Set(). The OID is a fixed string, sometimes ending in a
 * module, sensor zone or output number. Getters return the value GetValueOrDefault finds under a
 * key string, or null when Get() returns null; setters return Set()'s bool? unchanged. No state is
 * kept between calls, so methods can run in any order, and changing several settings takes one
 * request per setting.
 */
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.Configuration
{
    /// <summary>
    /// Holds no fields, so every call depends only on the client passed in; call sites read as
    /// client.GetZoneLabel(3).
    /// </summary>
    internal static class SnmpClientExtensions
    {
        /// <summary>
        /// Parameterless getters read single-instance scalars, whose OIDs end in .0. Their lookup
        /// key is the same full OID that was requested, unlike the indexed getters below.
        /// </summary>
        public static int? DetermineSensorTechnology(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.7.0").Get();

            // If Get() yields null, the ?. operator short-circuits and the method returns null
            // instead of throwing; what an absent key gives is up to GetValueOrDefault.
            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.7.0");
        }

        /// <summary>
        /// Reads a column of a table indexed by module number; module 2 requests
        /// 1.3.6.1.4.1.1206.4.2.6.1.3.1.3.2. No range check is made, so 0 or a negative number
        /// still produces an OID string.
        /// </summary>
        public static string DetermineManufacturer(this ISnmpClientLextm client, int moduleNumberParameter)
        {
            // The index is appended with interpolation, so the requested OID changes with every
            // module while the lookup key below stays fixed.
            var oid = $"1.3.6.1.4.1.1206.4.2.6.1.3.1.3.{moduleNumberParameter}";
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable(oid).Get();

            // The key is the column OID without the module index, not the OID that was sent, so a
            // value comes back only if the bindings are keyed by that prefix.
            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.1.3.1.3");
        }

        /// <summary>
        /// Same module table as DetermineManufacturer, column 4; module 1 requests
        /// ...4.2.6.1.3.1.4.1 and looks up ...4.2.6.1.3.1.4.
        /// </summary>
        public static string DetermineModel(this ISnmpClientLextm client, int moduleNumberParameter)
        {
            var oid = $"1.3.6.1.4.1.1206.4.2.6.1.3.1.4.{moduleNumberParameter}";
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable(oid).Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.1.3.1.4");
        }

        /// <summary>
        /// Same module table, column 5, with the same index-free lookup key.
        /// </summary>
        public static string DetermineModuleVersion(this ISnmpClientLextm client, int moduleNumberParameter)
        {
            var oid = $"1.3.6.1.4.1.1206.4.2.6.1.3.1.5.{moduleNumberParameter}";
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable(oid).Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.1.3.1.5");
        }


        public static int? DetermineMaximumNumberOfSensorZones(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.4.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.4.0");
        }

        public static int? MaximumNumberOfHistoricalDataEntriesPerSensorZone(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.8.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.8.0");
        }

        public static int? DetermineMaximumNumberOfOutputs(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.2.1.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.1.0");
        }
        public static int? DetermineMaximumNumberOfOutputGroups(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.2.3.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.3.0");
        }

        public static int? DetermineTypeOfOccupancyUsed(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.3.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.3.0");
        }

        public static int? DetermineAvailabilityOfARealTimeClock(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.6.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.6.0");
        }

        /// <summary>
        /// Scalar 4.2.6.3.2.0, under the same 4.2.6 branch as the module table methods, not the
        /// 4.2.4 branch used by most others.
        /// </summary>
        public static int? DetermineIfRealTimeClockSupportsDaylightSavingTime(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.6.3.2.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.3.2.0");
        }

        public static int? DetermineMaximumNumberOfClasses(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.3.3.1.2.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.3.3.1.2");
        }

        public static int? DetermineMaximumNumberOfCharactersForLabels(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.9.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.9.0");
        }

        public static string DetermineOptionalFeatures(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.10.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.10.0");
        }


        public static int? GetHistoricalSequenceNumber(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.3.4.1.8.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.3.4.1.8");
        }

        public static int? GetHistoricalSampleEndTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.3.4.1.3.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.3.4.1.3");
        }

        public static string GetZoneOptions(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.2.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.2");
        }

        /// <summary>
        /// Sends a Set PDU with the string value on the same OID that GetZoneOptions reads; nothing
        /// is read back afterward, so a caller that needs the resulting state must issue a separate
        /// get.
        /// </summary>
        public static bool? SetZoneOptions(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZoneOptions)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.2.{sensorZoneNumber}", sensorZoneOptions).Set();
        }

        /// <summary>
        /// Column 3 of the zone table; this class only reads it and defines no setter for it.
        /// </summary>
        public static string GetZoneOptionsStatus(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.3.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.3");
        }

        /// <summary>
        /// Column 4, returned as int?; zone 2 requests ...4.1.5.1.4.2.
        /// </summary>
        public static int? GetZoneSamplePeriod(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.4.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.4");
        }

        /// <summary>
        /// Writes column 4 as an int, matching the int? that GetZoneSamplePeriod returns.
        /// </summary>
        public static bool? SetZoneSamplePeriod(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneSamplePeriod)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            // Concatenating the prefix with $".{sensorZoneNumber}" yields the same string as the
            // single interpolation used elsewhere; zone 3 gives ...4.1.5.1.4.3.
            return pdu
                .AddVariable("1.3.6.1.4.1.1206.4.2.4.1.5.1.4" + $".{sensorZoneNumber}", sensorZoneSamplePeriod)
                .Set();
        }

        /// <summary>
        /// Column 5, read as a string.
        /// </summary>
        public static string GetZoneLabel(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.5.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.5");
        }

        /// <summary>
        /// Writes column 5; the label string is handed to AddVariable unchanged, with no length
        /// check against DetermineMaximumNumberOfCharactersForLabels.
        /// </summary>
        public static bool? SetZoneLabel(this ISnmpClientLextm client, int sensorZoneNumber, string sensorZoneLabel)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.5.{sensorZoneNumber}", sensorZoneLabel)
                .Set();
        }

        /// <summary>
        /// Column 6, read as a string.
        /// </summary>
        public static string GetZoneBooleanAndZones(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.6.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.6");
        }

        /// <summary>
        /// Writes column 6 with the string supplied.
        /// </summary>
        public static bool? SetZoneBooleanAndZones(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZoneAndOperator)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.6.{sensorZoneNumber}", sensorZoneAndOperator)
                .Set();
        }

        /// <summary>
        /// Column 7, read as a string, the sibling of column 6 above.
        /// </summary>
        public static string GetZoneBooleanOrZones(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.7.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.7");
        }

        /// <summary>
        /// Writes column 7 with the string supplied.
        /// </summary>
        public static bool? SetZoneBooleanOrZones(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZoneOrOperator)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.7.{sensorZoneNumber}", sensorZoneOrOperator)
                .Set();
        }

        /// <summary>
        /// Column 8, read as int?.
        /// </summary>
        public static int? GetPairedZone(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.8.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.8");
        }

        /// <summary>
        /// Writes column 8 with an int; the value is sent as given, with no check that it lies in
        /// any range of zones.
        /// </summary>
        public static bool? SetPairedZone(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZonePairedZone)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.8.{sensorZoneNumber}", sensorZonePairedZone)
                .Set();
        }

        /// <summary>
        /// Column 9, read as a string.
        /// </summary>
        public static string GetPairedZoneOptions(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.9.{sensorZoneNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.9");
        }

        /// <summary>
        /// Writes column 9 with the string supplied.
        /// </summary>
        public static bool? SetPairedZoneOptions(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZonePairedZoneOptions)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.9.{sensorZoneNumber}", sensorZonePairedZoneOptions)
                .Set();
        }

        /// <summary>
        /// Column 10; from here on the column number has two digits, as in ...4.1.5.1.10.4 for zone
        /// 4.
        /// </summary>
        public static int? GetPairedZoneSpacing(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.10.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.10");
        }

        /// <summary>
        /// Writes column 10 as an int.
        /// </summary>
        public static bool? SetPairedZoneSpacing(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZonePairedZoneSpacing)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.10.{sensorZoneNumber}", sensorZonePairedZoneSpacing)
                .Set();
        }

        /// <summary>
        /// Column 11, read as int?.
        /// </summary>
        public static int? GetSpeedCorrectionFactor(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.11.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.11");
        }

        /// <summary>
        /// Writes column 11 as an int.
        /// </summary>
        public static bool? SetSpeedCorrectionFactor(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneSpeedCorrectionFactor)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.11.{sensorZoneNumber}", sensorZoneSpeedCorrectionFactor)
                .Set();
        }

        /// <summary>
        /// Column 12, read as int?.
        /// </summary>
        public static int? GetSensorZoneAverageVehicleLength(this ISnmpClientLextm client,
            int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.12.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.12");
        }

        /// <summary>
        /// Writes column 12 as an int.
        /// </summary>
        public static bool? SetSensorZoneAverageVehicleLength(this ISnmpClientLextm client,
            int sensorZoneNumber, int sensorZoneAvgVehicleLength)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.12.{sensorZoneNumber}", sensorZoneAvgVehicleLength)
                .Set();
        }

        /// <summary>
        /// Column 13, read as int?.
        /// </summary>
        public static int? GetSensorZoneLength(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.13.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.13");
        }

        /// <summary>
        /// Writes column 13 as an int.
        /// </summary>
        public static bool? SetSensorZoneLength(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneLength)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.13.{sensorZoneNumber}", sensorZoneLength)
                .Set();
        }

        public static int? GetSensorZoneLoopLayout(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.4.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.4.1.1.4");
        }

        public static bool? SetSensorZoneLoopLayout(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneLoopLayout)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.4.{sensorZoneNumber}", sensorZoneLoopLayout)
                .Set();
        }

        public static int? GetZoneSensitivityMode(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.1.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.4.1.1.1");
        }

        public static bool? SetZoneSensitivityMode(this ISnmpClientLextm client, int sensorZoneNumber,
            int zoneSensitivityMode)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.1.{sensorZoneNumber}", zoneSensitivityMode)
                .Set();
        }

        public static string GetZoneSensitivity(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.2.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.4.1.1.2");
        }

        /// <summary>
        /// Sends an int to the OID that GetZoneSensitivity reads back as a string.
        /// </summary>
        public static bool? SetZoneSensitivity(this ISnmpClientLextm client, int sensorZoneNumber,
            int zoneSensitivity)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.2.{sensorZoneNumber}", zoneSensitivity)
                .Set();
        }

        public static string GetSensorZoneFrequencyRange(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.3.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.4.1.1.3");
        }

        public static bool? SetSensorZoneFrequencyRange(this ISnmpClientLextm client, int sensorZoneNumber,
            string zoneFrequencyRange)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.4.1.1.3.{sensorZoneNumber}", zoneFrequencyRange)
                .Set();
        }

        public static int? GetZoneOutputMode(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.1.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.1");
        }

        public static bool? SetZoneOutputMode(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputMode)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.1.{sensorZoneNumber}", sensorZoneOutputMode)
                .Set();
        }

        public static int? GetOutputMaxPresenceTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.2.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.2");
        }

        public static bool? SetOutputMaxPresenceTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneMaxPresenceTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.2.{sensorZoneNumber}", sensorZoneMaxPresenceTime)
                .Set();
        }

        public static int? GetOutputDelayTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.3.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.3");
        }

        public static bool? SetOutputDelayTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputDelayTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.3.{sensorZoneNumber}", sensorZoneOutputDelayTime)
                .Set();
        }

        public static int? GetOutputExtensionTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.6.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.6");
        }

        public static bool? SetOutputExtensionTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputExtendTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.6.{sensorZoneNumber}", sensorZoneOutputExtendTime)
                .Set();
        }

        public static string GetOutputDelayEnables(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.5.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.5");
        }

        public static bool? SetOutputDelayEnables(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZoneOutputDelayEnables)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.5.{sensorZoneNumber}", sensorZoneOutputDelayEnables)
                .Set();
        }

        public static string GetOutputExtensionEnables(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.8.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.8");
        }

        public static bool? SetOutputExtensionEnables(this ISnmpClientLextm client, int sensorZoneNumber,
            string sensorZoneOutputExtendEnables)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.8.{sensorZoneNumber}", sensorZoneOutputExtendEnables)
                .Set();
        }

        public static int? GetOutputDelayMode(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.4.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.4");
        }

        public static bool? SetOutputDelayMode(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputDelayMode)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.4.{sensorZoneNumber}", sensorZoneOutputDelayMode)
                .Set();
        }

        public static int? GetOutputExtensionMode(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.7.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.7");
        }

        public static bool? SetOutputExtensionMode(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputExtendMode)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.7.{sensorZoneNumber}", sensorZoneOutputExtendMode)
                .Set();
        }

        public static int? GetZoneOutputSequenced(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.9.{sensorZoneNumber}")
                    .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.12.1.9");
        }

        public static bool? SetZoneOutputSequenced(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneOutputSequenced)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.12.1.9.{sensorZoneNumber}", sensorZoneOutputSequenced)
                .Set();
        }

        public static int? GetNoActivityFaultTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.15.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.15");
        }

        public static bool? SetNoActivityFaultTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneNoActivityFaultTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.15.{sensorZoneNumber}", sensorZoneNoActivityFaultTime)
                .Set();
        }

        public static int? GetMaxPresenceFaultTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.16.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.16");
        }

        public static bool? SetMaxPresenceFaultTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneMaxPresenceFaultTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.16.{sensorZoneNumber}", sensorZoneMaxPresenceFaultTime)
                .Set();
        }

        public static int? GetErraticCountsFaultTime(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.17.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.17");
        }

        public static bool? SetErraticCountsFaultTime(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneErraticCountsFaultTime)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.17.{sensorZoneNumber}", sensorZoneErraticCountsFaultTime)
                .Set();
        }

        public static int? GetErraticCountsThreshold(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings =
                pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.18.{sensorZoneNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.5.1.18");
        }

        public static bool? SetErraticCountsThreshold(this ISnmpClientLextm client, int sensorZoneNumber,
            int sensorZoneErraticCountsThreshold)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.1.5.1.18.{sensorZoneNumber}", sensorZoneErraticCountsThreshold)
                .Set();
        }


        public static string GetExternalArmingInputs(this ISnmpClientLextm client)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.11.0").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.1.11.0");
        }

        public static bool? SetExternalArmingInputs(this ISnmpClientLextm client,
            string externalArmingInputs)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu.AddVariable("1.3.6.1.4.1.1206.4.2.4.1.11.0", externalArmingInputs).Set();
        }

        public static string GetOutputArmingMode(this ISnmpClientLextm client, int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.6.{outputNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.6");
        }

        public static bool? SetOutputArmingMode(this ISnmpClientLextm client, int outputNumber,
            string outputArmingEnables)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);

            return pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.6.{outputNumber}", outputArmingEnables)
                .Set();
        }

        /// <summary>
        /// Column 2 of the output table, read as int?; output 4 requests ...4.2.2.1.2.4.
        /// </summary>
        public static int? GetOutputSensorZone(this ISnmpClientLextm client, int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.2.{outputNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.2");
        }

        /// <summary>
        /// Writes column 2 of the output table; the int is sent as given, with no check against the
        /// zone count.
        /// </summary>
        public static bool? SetOutputSensorZone(this ISnmpClientLextm client, int outputNumber,
            int outputSensorZoneNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.2.{outputNumber}",
                    outputSensorZoneNumber)
                .Set();
        }

        /// <summary>
        /// Column 3 of the output table, read as int?.
        /// </summary>
        public static int? GetOutputFailsafeMode(this ISnmpClientLextm client, int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);
            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.3.{outputNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.3");
        }

        /// <summary>
        /// Writes column 3 of the output table as an int.
        /// </summary>
        public static bool? SetOutputFailsafeMode(this ISnmpClientLextm client, int outputNumber, int outputFailsafeMode)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.3.{outputNumber}",
                outputFailsafeMode).Set();
        }

        /// <summary>
        /// Column 5 of the output table, read as a string.
        /// </summary>
        public static string GetOutputLabel(this ISnmpClientLextm client, int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.5.{outputNumber}")
                .Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.5");
        }

        /// <summary>
        /// Writes column 5 of the output table; the label string is sent without any length check.
        /// </summary>
        public static bool? SetOutputLabel(this ISnmpClientLextm client, int outputNumber, string outputLabel)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu
                .AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.5.{outputNumber}", outputLabel)
                .Set();
        }

        /// <summary>
        /// Reads column 6 of the output table, the same OID and key as GetOutputArmingMode.
        /// </summary>
        public static string GetOutputArmingEnables(this ISnmpClientLextm client,
            int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);

            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.6.{outputNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.6");
        }

        /// <summary>
        /// Writes column 6 of the output table, the same request that SetOutputArmingMode builds.
        /// </summary>
        public static bool? SetOutputArmingEnables(this ISnmpClientLextm client, int outputNumber,
            string outputArmingEnables)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Set);
            return pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.6.{outputNumber}", outputArmingEnables)
                .Set();
        }

        /// <summary>
        /// Column 4 of the output table, read as a string; this class defines no setter for it.
        /// </summary>
        public static string GetOutputModeStatus(this ISnmpClientLextm client, int outputNumber)
        {
            var pdu = client.CreatePdu(PduTypesLextm.Get);
            var variableBindings = pdu.AddVariable($"1.3.6.1.4.1.1206.4.2.4.2.2.1.4.{outputNumber}").Get();

            return variableBindings?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.2.2.1.4");
        }
    }
}
