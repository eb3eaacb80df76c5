/*
 * Exposes single-object SNMP reads and writes as extension methods on ISnmpClientLextm, and every
 * method uses the same chain: CreatePdu with a Get or Set type, AddVariable for each OID (with a
 * value when setting), then Get() or Set() to send the request. The getters receive a dictionary
 * keyed by OID string with dynamic values. They pick one entry with GetValueOrDefault and let the
 * dynamic value convert implicitly to the declared int? or string return type. The
 * null-conditional after Get() turns a null reply into a null result. The setters return Set()'s
 * bool? unchanged, and the class holds no state between calls.
 */
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.Command
{
    /// <summary>
    /// Communication extensions using Lextm SnmpLib library.
    /// </summary>
    internal static class SnmpLextmClientExtensions
    {
        // Camera Configuration Object
        // Disable detection in camera configuration table
        public static bool? SetDisableDetection(this ISnmpClientLextm client, int cameraNumber, int cameraDetectionState)
        {
            // Camera-indexed objects are addressed by appending the camera number to the column
            // OID, so cameraNumber 2 yields the OID ending in ".2.1.4.2". The detection state goes
            // as that variable's value in one Set request.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.4", cameraNumber), cameraDetectionState)
                                .Set();
        }

        public static int? GetDisableDetection(this ISnmpClientLextm client, int cameraNumber)
        {
            // Reads the same indexed OID that SetDisableDetection writes. The dynamic entry
            // becomes int? by implicit conversion, which fails at runtime if the stored value is
            // not convertible to an integer.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.4", cameraNumber))
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.2.1.4");
        }

        public static int? GetBaselineImageStatus(this ISnmpClientLextm client, int cameraNumber)
        {
            // Follows the read pattern of GetDisableDetection on a different column of the camera
            // table and has no matching setter here.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.6", cameraNumber))
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.2.1.6");
        }

        public static string GetCameraImageFormatsSupported(this ISnmpClientLextm client, int cameraNumber)
        {
            // The return type is string, so the dynamic entry must hold a string; another type
            // fails the implicit conversion at runtime, while a null reply still returns null.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.8", cameraNumber))
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.2.1.8");
        }

        public static string GetCameraNameLabel(this ISnmpClientLextm client, int cameraNumber)
        {
            // Reads the indexed label column that SetCameraNameLabel writes, converting the
            // dynamic entry to string.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.2", cameraNumber))
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.2.1.2");
        }

        public static bool? SetCameraNameLabel(this ISnmpClientLextm client, int cameraNumber, string cameraNameLabel)
        {
            // Sends the label as a string value, unlike the other setters in this class, which all
            // send ints.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable(string.Format("{0}.{1}", "1.3.6.1.4.1.1206.4.2.4.5.2.1.2", cameraNumber), cameraNameLabel)
                                .Set();
        }

        public static int? GetMaximumCameraCount(this ISnmpClientLextm client)
        {
            // Scalar objects use the ".0" instance suffix with no camera index, so the OID added
            // to the request and the key looked up in the reply are identical.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.1.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.1.0");
        }

        // Image configuration object
        public static bool? SetImageZoneNumber(this ISnmpClientLextm client, int imageZoneNumber)
        {
            // Writes a single scalar, so the zone number applies to the agent as a whole rather
            // than to one camera.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.3.0", imageZoneNumber)
                                .Set();
        }
        
        public static int? GetImageZoneNumber(this ISnmpClientLextm client)
        {
            // Reads back the scalar written by SetImageZoneNumber, giving null if no reply
            // dictionary comes back.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.3.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.3.0");
        }

        public static bool? SetImageType(this ISnmpClientLextm client, int imageType)
        {
            // Same scalar Set pattern as SetImageZoneNumber, on the next object in the group.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.4.0", imageType)
                                .Set();
        }

        public static int? GetImageType(this ISnmpClientLextm client)
        {
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.4.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.4.0");
        }

        /// <summary>
        /// Same scalar Set pattern; the overlay type is passed through as a raw int with no range
        /// check here.
        /// </summary>
        public static bool? SetImageOverlayType(this ISnmpClientLextm client, int imageOverlayType)
        {
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.5.0", imageOverlayType)
                                .Set();
        }

        public static int? GetImageOverlayType(this ISnmpClientLextm client)
        {
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.5.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.5.0");
        }

        // set image quality in image configuration object
        public static bool? SetImageQuality(this ISnmpClientLextm client, int imageQuality)
        {
            // Passes the quality value through unchecked; any range limit is left to the agent's
            // response.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.7.0", imageQuality)
                                .Set();
        }


        public static int? GetImageQuality(this ISnmpClientLextm client)
        {
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.7.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.7.0");
        }

        public static bool? SetCameraImageFormat(this ISnmpClientLextm client, int imageFormat)
        {
            // Writes the selected format as a scalar, separate from the per-camera list read by
            // GetCameraImageFormatsSupported.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.6.0", imageFormat)
                                .Set();
        }

        public static int? GetCameraImageFormat(this ISnmpClientLextm client)
        {
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.4.5.6.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.4.5.6.0");
        }

        public static bool? SetDateAndTime(this ISnmpClientLextm client, int globalTime, int controllerStandardTimeZone, int controllerLocalTime)
        {
            // All three values travel in one Set PDU, so they reach the agent in a single request
            // and Set() reports one bool? for the whole group, not one per value.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.1.0", globalTime)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.5.0", controllerStandardTimeZone)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.6.0", controllerLocalTime)
                                .Set();
        }

        public static Dictionary<string, int> GetDateAndTime(this ISnmpClientLextm client)
        {
            // Requests the same three objects together. The reply is typed with dynamic values so
            // each entry can be converted to int below.
            Dictionary<string, dynamic> result = client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.1.0")
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.5.0")
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.6.0")
                                .Get();
            // A null reply yields a null dictionary rather than an empty or partial one, matching
            // the null result of the single-value getters.
            if (result == null)
            {
                return null;
            }

            // Re-keys the reply from OID strings to names, so callers read values as
            // response["globalTime"] and so on.
            Dictionary<string, int> response = new Dictionary<string, int>();
            // Each Add converts a dynamic entry to int. If the lookup yields null or a
            // non-integer, the conversion throws at runtime, and no partial dictionary is
            // returned.
            response.Add("globalTime", result.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.3.1.0"));
            response.Add("controllerStandardTimeZone", result.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.3.5.0"));
            response.Add("controllerLocalTime", result.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.3.6.0"));

            return response;
        }


        public static bool? SetDaylightSavingTimeMode(this ISnmpClientLextm client, int globalDaylightSaving)
        {
            // Writes the daylight-saving mode on its own, outside the three-value group set by
            // SetDateAndTime.
            return client.CreatePdu(PduTypesLextm.Set)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.2.0", globalDaylightSaving)
                                .Set();
        }

        public static int? GetDaylightSavingTimeMode(this ISnmpClientLextm client)
        {
            // Reads the mode that SetDaylightSavingTimeMode writes, returning null when Get()
            // gives no reply.
            return client.CreatePdu(PduTypesLextm.Get)
                                .AddVariable("1.3.6.1.4.1.1206.4.2.6.3.2.0")
                                .Get()
                                ?.GetValueOrDefault("1.3.6.1.4.1.1206.4.2.6.3.2.0");
        }
    }
}
