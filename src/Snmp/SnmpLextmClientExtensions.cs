/*
 * Wraps SNMP v1 requests to one sensor as extension methods on ISnmpClientLextm. They read the
 * sensor state, drive the sensor through reset, configuration-change and image-build steps, and
 * read the zone and sample tables. Most methods build each request directly with Messenger from
 * the client's host, port, community and timeout. The external-arming and image-build methods
 * instead use the client's own CreateRequest, CreatePdu, AddVariable, then Get or Set sequence.
 * Nearly every public method catches all exceptions, logs them and returns null, NotReachable or
 * false, so callers see failures only as those values. The state-changing methods share one
 * pattern: read a budget or a state, check a precondition, write SensorSetStatus, then poll
 * SensorState until it leaves a transitional value.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Net;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using System;
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp
{
    /// <summary>
    /// Provides SNMP client extension methods for managing and retrieving system-related information.
    /// </summary>
    internal static class SnmpLextmClientExtensions
    {
        /// <summary>
        /// The OIDs ending in .0 are scalar instances and are requested exactly as written, as is
        /// TestAndConfigToUse. The two state-changing methods that poll expect TestAndConfigToUse
        /// to hold TimeTicks and use it as their polling budget in whole seconds.
        /// </summary>
        private const string TestAndConfigToUse = "1.3.6.1.4.1.1206.4.2.6.3.6";
        private const string SensorState = "1.3.6.1.4.1.1206.4.2.4.1.2.0";
        private const string SensorSetStatus = "1.3.6.1.4.1.1206.4.2.4.1.1.0";
        private const string MaximumNumberOfZones = "1.3.6.1.4.1.1206.4.2.4.1.4.0";
        /// <summary>
        /// Table column OIDs are stored without an instance suffix, and callers append the index.
        /// For example, the second zone row is ZoneCodeTable + ".2", and DetectorEntry is read at
        /// DetectorEntry + "." + detector.
        /// </summary>
        private const string ZoneCodeTable = "1.3.6.1.4.1.1206.4.2.4.1.5.1.1";
        private const string ZoneSamplePeriodTable = "1.3.6.1.4.1.1206.4.2.4.1.5.1.4";
        private const string DetectorEntry = "1.3.6.1.4.1.1206.4.2.4.3.3.1.1";
        private const string DetectorNumClasses = "1.3.6.1.4.1.1206.4.2.4.3.3.1.2";
        /// <summary>
        /// The sample columns take a three-part index in the order zone class, sample, detector.
        /// With zone class 2, sample 7 and detector 3, the volume is read at SampleVolume +
        /// ".2.7.3".
        /// </summary>
        private const string SampleEndTime = "1.3.6.1.4.1.1206.4.2.4.3.4.1.3";
        private const string SampleVolume = "1.3.6.1.4.1.1206.4.2.4.3.4.1.4";
        private const string SampleOccupancy = "1.3.6.1.4.1.1206.4.2.4.3.4.1.5";
        private const string SampleSpeed = "1.3.6.1.4.1.1206.4.2.4.3.4.1.6";
        private const string SampleStatus = "1.3.6.1.4.1.1206.4.2.4.3.4.1.7";
        private const string SampleSequence = "1.3.6.1.4.1.1206.4.2.4.3.4.1.8";
        /// <summary>
        /// The arming-input and image objects below are read and written only through the client's
        /// own request builder, not through Messenger.
        /// </summary>
        private const string ExternalArmingInputs = "1.3.6.1.4.1.1206.4.2.4.1.11.0";
        private const string SensorTechnology = "1.3.6.1.4.1.1206.4.2.4.1.7.0";
        private const string ImageZoneNumber = "1.3.6.1.4.1.1206.4.2.4.5.3.0";
        private const string ImageType = "1.3.6.1.4.1.1206.4.2.4.5.4.0";
        private const string ImageOverlayType = "1.3.6.1.4.1.1206.4.2.4.5.5.0";
        private const string ImageFormat = "1.3.6.1.4.1.1206.4.2.4.5.6.0";
        private const string ImageQuality = "1.3.6.1.4.1.1206.4.2.4.5.7.0";
        private const string BuildImageCmd = "1.3.6.1.4.1.1206.4.2.4.5.8.0";
        private const string BuildImageStatus = "1.3.6.1.4.1.1206.4.2.4.5.9.0";

        /// <summary>
        /// Retrieves the system status from the SNMP client.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>The <see cref="SystemSensorStatus"/> of the system. Returns <see cref="SystemSensorStatus.NotReachable"/> if the status cannot be retrieved or is not in the expected range.</returns>
        public static SystemSensorStatus GetSystemStatus(this ISnmpClientLextm client)
        {

            // Any exception, from IPAddress.Parse on the host string or from the SNMP exchange
            // such as a timeout, is reported as NotReachable. That is the same value used for an
            // empty or unusable answer.
            try
            {
                Logger.Info($"Sending SNMP GET for OID: {SensorState}");

                // Host, port and community are read from the client again for every request, and
                // the same holds in every method of this class.
                var result = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                    client.GetTimeout());

                // Only one OID was requested, so only the first returned variable is examined.
                if (result != null && result.Count > 0)
                {
                    var snmpData = result[0].Data;
                    Logger.Info($"Received value for OID {SensorState}: {snmpData}");

                    // The agent may answer with an Integer32 or with decimal digits inside an
                    // OctetString. Both lead to the same enum cast, so Integer32 2 and the string
                    // "2" give the same status.
                    if (snmpData is Integer32 intValue)
                    {
                        return (SystemSensorStatus)intValue.ToInt32();
                    }

                    if (snmpData is OctetString octetStringValue)
                    {
                        // Try parsing the string value to an integer
                        if (int.TryParse(octetStringValue.ToString(), out var parsedInt))
                        {
                            return (SystemSensorStatus)parsedInt;
                        }

                        // A non-numeric string such as "ok" is only logged and then falls through
                        // to the NotReachable return below.
                        Logger.Warn($"Received string value for OID {SensorState} that couldn't be converted to int: {octetStringValue}");
                    }
                }
                else
                {
                    Logger.Info($"No result received for OID {SensorState}");
                }

                // Return a default value if nothing valid was retrieved
                return SystemSensorStatus.NotReachable;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Error while retrieving OID {SensorState}: {ex.Message}");
                return SystemSensorStatus.NotReachable;
            }
        }

        /// <summary>
        /// Resets and synchronizes the sensor if the system is not in a pending change state.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="sensorSystemReset">The system reset command to send.</param>
        /// <returns>
        /// Returns <c>true</c> if the reset is successful and the sensor reaches the expected state;
        /// <c>false</c> if the system is in a pending change state or the sensor reaches another state;
        /// <c>null</c> if a retrieval or set operation fails or no final state was read.
        /// </returns>
        public static bool? ResetAndSynchronize(this ISnmpClientLextm client, int sensorSystemReset)
        {
            try
            {
                // Get timeout
                Logger.Info($"Sending SNMP GET for OID: {TestAndConfigToUse}");
                // The first read fetches the polling budget as TimeTicks, which SNMP counts in
                // hundredths of a second. A reply of any other type leaves timeoutValue null, and
                // the method returns null before anything is written to the sensor.
                var getTimeoutResult = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(TestAndConfigToUse)) },
                    client.GetTimeout());
                TimeTicks timeoutValue = null;
                if (getTimeoutResult != null)
                {
                    timeoutValue = getTimeoutResult[0].Data as TimeTicks;
                    if (timeoutValue != null)
                    {
                        Logger.Info($"Received value for OID {TestAndConfigToUse}: {timeoutValue.ToTimeSpan().Seconds} seconds");
                    }
                }
                if (timeoutValue == null)
                {
                    Logger.Info($"Failed to retrieve value for OID {TestAndConfigToUse}");
                    return null;
                }
                // The cast truncates to whole seconds. Thus 6000 ticks is 60.0 s and gives up to
                // 60 polling passes of about one second, and 150 ticks gives 1. Anything under 100
                // ticks gives 0, yet the do-while below still polls once.
                var timeout = (int)timeoutValue.ToTimeSpan().TotalSeconds;

                // Get SensorState
                Logger.Info($"Sending SNMP GET for OID: {SensorState}");
                // The current state is read before any write so that the reset can be refused for
                // states 3, 4 and 5. A non-Integer32 reply ends the method with null here.
                var getSensorStateResult = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                    client.GetTimeout());
                Integer32 sensorStateValue = null;
                if (getSensorStateResult != null)
                {
                    sensorStateValue = getSensorStateResult[0].Data as Integer32;
                    if (sensorStateValue != null)
                    {
                        Logger.Info($"Received value for OID {SensorState}: {sensorStateValue.ToInt32()}");
                    }
                }
                if (sensorStateValue == null)
                {
                    Logger.Info($"Failed to retrieve value for OID {SensorState}");
                    return null;
                }

                // Return false if sensorState is 3, 4, or 5
                if (sensorStateValue.ToInt32() == 3 || sensorStateValue.ToInt32() == 4 || sensorStateValue.ToInt32() == 5)
                {
                    return false;
                }

                // Set SensorSystemReset
                Logger.Info($"Sending SNMP SET for OID: {SensorSetStatus} with value: {sensorSystemReset}");
                // The caller's value is written unchanged to SensorSetStatus. A null reply means
                // the SET got no answer, and the method returns null without polling.
                var setResult = Messenger.Set(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorSetStatus), new Integer32(sensorSystemReset)) },
                    client.GetTimeout());
                if (setResult == null)
                {
                    Logger.Info($"Failed to set value for OID {SensorSetStatus}");
                    return null;
                }

                // Each pass does a GET of the state, decides, then sleeps one second and spends
                // one unit of budget. With a budget of 3, reads of 3, 3, 2 return true on the
                // third pass; reads of 3, 3, 3 exhaust the budget and return null.
                do
                {
                    // Fetch value of OID 1.3.6.1.4.1.1206.4.2.4.1.2.0
                    Logger.Info($"Sending SNMP GET (loop) for OID: {SensorState}");
                    var getSensorStateLoopResult = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                        client.GetTimeout());
                    if (getSensorStateLoopResult == null)
                    {
                        Logger.Info($"Failed to retrieve value for OID {SensorState} in loop");
                        return null;
                    }
                    // A reply that is not Integer32 counts as neither success nor failure; it only
                    // uses up one pass of the budget.
                    var getSensorStateLoopValue = getSensorStateLoopResult[0].Data as Integer32;
                    if (getSensorStateLoopValue != null)
                    {
                        Logger.Info($"Received value for OID {SensorState} in loop: {getSensorStateLoopValue.ToInt32()}");
                        // State 2 ends with true and state 3 keeps polling. Any other integer, for
                        // example 8, ends at once with false.
                        if (getSensorStateLoopValue.ToInt32() == 2)
                        {
                            return true;
                        }
                        else if (getSensorStateLoopValue.ToInt32() != 3)
                        {
                            return false;
                        }
                    }

                    System.Threading.Thread.Sleep(1000);
                    timeout--;
                } while (timeout > 0);

                // Reached only when every pass saw state 3 or non-integer data until the budget
                // ran out.
                return null;
            }
            catch (Exception ex)
            {
                // All exceptions fold into null, so a caller cannot tell a timeout from a bad host
                // string.
                Logger.Warn($"Error while resetting and synchronizing the sensor: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Executes the pending configuration change on the sensor via SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>
        /// Returns <c>true</c> if the pending configuration is executed successfully;
        /// <c>false</c> if the status is not in the expected pending configuration change state or the sensor reaches another state.
        /// Returns <c>null</c> if a retrieval or set operation fails or an exception occurs.
        /// </returns>
        public static bool? ExecutePendingConfigurationChange(this ISnmpClientLextm client)
        {
            try
            {
                Logger.Info($"Sending SNMP GET for OID: {TestAndConfigToUse}");
                // This reads the same polling budget as ResetAndSynchronize. Here a missing reply
                // and a non-TimeTicks reply each return null with their own log message.
                var result = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(TestAndConfigToUse)) },
                    client.GetTimeout());

                if (result == null)
                {
                    Logger.Info($"No result received for OID {TestAndConfigToUse}");
                    return null;
                }
                TimeTicks timeoutValue;
                if (result[0].Data is TimeTicks tt)
                {
                    timeoutValue = tt;
                    Logger.Info($"Received value for OID {TestAndConfigToUse}: {timeoutValue.ToTimeSpan().Seconds} seconds");
                }
                else
                {
                    Logger.Warn($"Expected TimeTicks data for OID {TestAndConfigToUse} but got a different type.");
                    return null;
                }

                // The budget is truncated to whole seconds, so TimeTicks 3000 gives up to 30
                // passes of about one second each in the loop below.
                var timeout = (int)timeoutValue.ToTimeSpan().TotalSeconds;
                Logger.Info($"Sending SNMP GET for OID: {SensorState}");
                result = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                    client.GetTimeout());

                if (result == null)
                {
                    Logger.Info($"No result received for OID {SensorState}");
                    return null;
                }

                Integer32 sensorState;
                // The state must arrive as Integer32; a numeric OctetString is not accepted here
                // and ends the method with null.
                if (result[0].Data is Integer32 intValue)
                {
                    sensorState = intValue;
                    Logger.Info($"Received value for OID {SensorState}: {sensorState.ToInt32()}");
                }
                else
                {
                    Logger.Warn($"Expected Integer32 data for OID {SensorState} but got a different type.");
                    return null;
                }

                // State 8 returns null rather than false, so it reaches the caller looking like a
                // failed request.
                if (sensorState.ToInt32() == 8)
                {
                    return null;
                }

                // Only state 4 leads to writing 8 to SensorSetStatus. Every other state except 8
                // takes the else branch and returns false with nothing written.
                if (sensorState.ToInt32() == 4)
                {
                    Logger.Info($"Sending SNMP SET for OID: {SensorSetStatus} with value: 8");
                    var setResult = Messenger.Set(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable> { new Variable(new ObjectIdentifier(SensorSetStatus), new Integer32(8)) },
                        client.GetTimeout());

                    // When the SET gets no reply the loop is skipped and control drops to the
                    // final return null.
                    if (setResult != null)
                    {
                        // The polling rules match ResetAndSynchronize. State 2 returns true, while
                        // 3 or non-integer data waits one second and spends a unit of budget. Any
                        // other integer returns false, and an exhausted budget falls out to null.
                        do
                        {
                            // Continue fetching OID 1.3.6.1.4.1.1206.4.2.4.1.2.0
                            Logger.Info($"Sending SNMP GET (loop) for OID: {SensorState}");
                            var pendingResult = Messenger.Get(
                                VersionCode.V1,
                                new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                                new OctetString(client.GetCommunity()),
                                new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                                client.GetTimeout());
                            if (pendingResult == null)
                            {
                                Logger.Info($"Failed to retrieve value for OID {SensorState} in loop");
                                return null;
                            }
                            var pendingValue = pendingResult[0].Data as Integer32;
                            if (pendingValue != null)
                            {
                                Logger.Info($"Received value for OID {SensorState} in loop: {pendingValue.ToInt32()}");
                                if (pendingValue.ToInt32() == 2)
                                {
                                    return true;
                                }
                                else if (pendingValue.ToInt32() != 3)
                                {
                                    return false;
                                }
                            }

                            System.Threading.Thread.Sleep(1000);
                            timeout--;
                        } while (timeout > 0);
                    }
                }
                else
                {
                    return false;
                }

                // Reached when the SET got no reply or when the budget ran out while the state
                // stayed at 3 or was unreadable.
                return null;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Error while executing pending configuration change: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Aborts a pending configuration on the sensor via SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>
        /// Returns <c>true</c> if the configuration is successfully aborted;
        /// <c>false</c> if the state is not in a pending configuration change;
        /// <c>null</c> if a retrieval or set operation fails or an exception occurs.
        /// </returns>
        public static bool? AbortPendingConfiguration(this ISnmpClientLextm client)
        {
            try
            {
                Logger.Info($"Requesting OID {SensorState}");
                // No budget is read and no polling follows; the method makes one GET and at most
                // one SET.
                var response = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                    client.GetTimeout());

                // An empty reply list is handled the same way as no reply at all.
                if (response == null || response.Count == 0)
                {
                    Logger.Warn($"No response for OID {SensorState}");
                    return null;
                }

                Integer32 stateInt = null;
                if (response[0].Data is Integer32 intValue)
                {
                    stateInt = intValue;
                    Logger.Info($"Received value for OID {SensorState}: {stateInt.ToInt32()}");
                }

                if (stateInt == null)
                {
                    Logger.Warn($"Unexpected data type for OID {SensorState}");
                    return null;
                }

                // State 8 is kept apart from the other states and yields null with a warning.
                // Every other state apart from 4 yields false.
                if (stateInt.ToInt32() == 8)
                {
                    Logger.Warn($"Abort precondition not met for OID {SensorState}. Value is 8.");
                    return null;
                }

                if (stateInt.ToInt32() != 4)
                {
                    Logger.Info($"State is not 'pendingConfigurationChange' for OID {SensorState}");
                    return false;
                }

                // The value 9 is the only write this method makes. True is returned as soon as the
                // agent answers the SET, without reading the state again.
                Logger.Info($"Setting OID {SensorSetStatus} to 9.");
                var setParams = new List<Variable>
                {
                    new Variable(new ObjectIdentifier(SensorSetStatus), new Integer32(9))
                };

                if (Messenger.Set(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    setParams,
                    client.GetTimeout()) == null)
                {
                    Logger.Warn($"Failed to set OID {SensorSetStatus}");
                    return null;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Exception occurred while aborting pending configuration: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Validates if the sensor has a pending configuration and takes appropriate action.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>
        /// Returns <c>true</c> if the sensor reaches the ready state after validation;
        /// <c>false</c> if the sensor reaches the failed state;
        /// <c>null</c> if the abort process is followed, a request fails or an exception occurs.
        /// </returns>
        public static bool? ValidateAPendingConfiguration(this ISnmpClientLextm client)
        {
            try
            {
                Logger.Info($"Requesting OID {SensorState}");
                // The state is read once up front. Apart from a missing or non-integer reply, only
                // the value 6 stops the method before a write.
                var response = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                    client.GetTimeout());

                if (response == null)
                {
                    Logger.Warn($"No response for OID {SensorState}");
                    return null;
                }

                if (!(response[0].Data is Integer32 valueInt))
                {
                    Logger.Warn($"Unexpected data type for OID {SensorState}");
                    return null;
                }

                Logger.Info($"Received value for OID {SensorState}: {valueInt.ToInt32()}");

                // These local names label the integers this method compares. buildingImageState is
                // both the value written to SensorSetStatus and the state the loop waits to leave.
                const int configPendingState = 6;
                const int buildingImageState = 5;
                const int readyState = 4;
                const int failedState = 8;

                // With state 6 nothing is written and null is returned, the same value a failed
                // request gives.
                if (valueInt.ToInt32() == configPendingState)
                {
                    Logger.Info($"Abort process for OID {SensorState}");
                    return null;
                }

                // Any state other than 6, including 4 or 8, still leads to writing 5.
                Logger.Info($"Setting OID {SensorSetStatus} to {buildingImageState}.");
                var setParams = new List<Variable>
                {
                    new Variable(new ObjectIdentifier(SensorSetStatus), new Integer32(buildingImageState))
                };

                if (Messenger.Set(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        setParams,
                        client.GetTimeout()) == null)
                {
                    Logger.Warn($"Failed to set OID {SensorSetStatus}");
                    return null;
                }

                // The loop polls until the state differs from 5, with no sleep between reads and
                // no pass limit. It ends on a non-5 integer, on no reply, on a non-integer reply,
                // or on an exception from Messenger.Get such as a timeout.
                do
                {
                    response = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable> { new Variable(new ObjectIdentifier(SensorState)) },
                        client.GetTimeout());

                    if (response == null)
                    {
                        Logger.Warn($"Lost connection while checking OID {SensorState}");
                        return null;
                    }

                    // valueInt is overwritten on each pass, so the checks after the loop see the
                    // last state read.
                    if (response[0].Data is Integer32 checkInt)
                    {
                        Logger.Info($"Received value for OID {SensorState} during validation: {checkInt.ToInt32()}");
                        valueInt = checkInt;
                    }
                    else
                    {
                        Logger.Warn($"Unexpected data type for OID {SensorState} during validation");
                        return null;
                    }

                } while (valueInt.ToInt32() == buildingImageState);

                // Reads of 5, 5, 4 end with true, reads of 5, 8 end with false, and reads of 5, 2
                // end with null through the abort log below.
                if (valueInt.ToInt32() == readyState)
                {
                    return true;
                }
                if (valueInt.ToInt32() == failedState)
                {
                    return false;
                }
                Logger.Info($"Abort process for OID {SensorState}");
                return null;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Exception occurred during ValidateAPendingConfiguration: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Retrieves all sensor zone information using SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>
        /// An array of <see cref="SensorZoneEntry"/> containing the zone codes and their corresponding sample periods,
        /// or <c>null</c> if the retrieval fails or any exception occurs.
        /// </returns>
        public static SensorZoneEntry[] GetAllSensorZones(this ISnmpClientLextm client)
        {
            try
            {
                // Zone codes are gathered in a first pass and sample periods in a second. A failed
                // code row therefore stops the method before any period request is sent.
                var zones = new List<int>();
                Logger.Info($"Requesting maximum number of sensor zones");
                var result = Messenger.Get(
                    VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    new List<Variable> { new Variable(new ObjectIdentifier(MaximumNumberOfZones)) },
                    client.GetTimeout());

                // DataToInt accepts Integer32 or a numeric OctetString, so both 4 and "4" mean
                // four zone rows. A value of 0 skips the loop, passes the count check and yields
                // an empty array; a negative value yields null.
                if (result == null || !DataToInt(result[0].Data, out var maxZones))
                {
                    Logger.Warn("Failed to fetch maximum number of sensor zones");
                    return null;
                }

                // Rows are read one GET at a time at indexes 1 to maxZones. With maxZones 3, the
                // OIDs are ZoneCodeTable + ".1", ".2" and ".3".
                for (var i = 1; i <= maxZones; i++)
                {
                    Logger.Info($"Requesting sensor zone number for index {i}");
                    var zoneResult = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable> { new Variable(new ObjectIdentifier($"{ZoneCodeTable}.{i}")) },
                        client.GetTimeout());

                    // A row that gives no reply or no integer is skipped here, which then makes
                    // the count check below fail.
                    if (zoneResult != null && DataToInt(zoneResult[0].Data, out var zone))
                    {
                        zones.Add(zone);
                    }
                }

                // Zone codes are all or nothing: with maxZones 3 and only two codes read, the
                // method returns null instead of a partial array.
                if (zones.Count != maxZones)
                {
                    Logger.Warn("Mismatch in expected and retrieved number of sensor zones");
                    return null;
                }

                var entries = new List<SensorZoneEntry>();

                foreach (var zone in zones)
                {
                    // The period column is indexed by the zone code value, not by the row index i.
                    // A zone whose code is 5 is looked up at ZoneSamplePeriodTable + ".5".
                    var sampleOid = $"{ZoneSamplePeriodTable}.{zone}";
                    Logger.Info($"Requesting sensor zone sample period for zone number {zone}");
                    var sampleResult = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable> { new Variable(new ObjectIdentifier(sampleOid)) },
                        client.GetTimeout());

                    // A missing or non-numeric period only drops that zone, so the returned array
                    // can hold fewer entries than maxZones.
                    if (sampleResult != null && DataToInt(sampleResult[0].Data, out var sample))
                    {
                        entries.Add(new SensorZoneEntry { Code = zone, Period = sample });
                    }
                }

                return entries.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Warn($"Exception occurred during {nameof(GetAllSensorZones)}: " + ex.Message + " -- client : " + client.GetHost());
                return null;
            }
        }

        /// <summary>
        /// Converts SNMP data (ISnmpData) to an integer value.
        /// </summary>
        /// <param name="data">The SNMP data to be converted.</param>
        /// <param name="intValue">The resulting integer value.</param>
        /// <returns><c>true</c> if the conversion is successful; otherwise, <c>false</c>.</returns>
        private static bool DataToInt(ISnmpData data, out int intValue)
        {
            // This converter serves GetAllSensorZones and accepts an Integer32 as is. An
            // OctetString must parse as a whole decimal int, so "12" gives 12, while "12a" gives
            // false with a warning. Any other type, such as TimeTicks, returns false silently with
            // intValue 0.
            if (data is Integer32 intVal)
            {
                intValue = intVal.ToInt32();
                return true;
            }

            if (data is OctetString octetStr)
            {
                if (int.TryParse(octetStr.ToString(), out intValue))
                {
                    return true;
                }

                Logger.Warn("Received unexpected OctetString value that cannot be converted to int: " + octetStr.ToString());
            }

            intValue = 0;
            return false;
        }

        /// <summary>
        /// Retrieves all sample data entries for a given sensor zone (detector).
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="detector">The sensor zone to retrieve sample data for.</param>
        /// <returns>A list of <see cref="SampleDataEntry"/> objects representing the sample data for the given sensor zone, or <c>null</c> if no data is available.</returns>
        public static List<SampleDataEntry> RetrieveAllSampleDataForASensorZone(this ISnmpClientLextm client, int detector)
        {
            try
            {
                (int firstSample, int numZoneClasses) GetStationInfo()
                {
                    // One GET carries both detector columns, and the reply is read by position.
                    // Index 0 belongs to DetectorEntry and index 1 to DetectorNumClasses, in the
                    // order they were added.
                    var result = Messenger.Get(
                        VersionCode.V1,
                        new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                        new OctetString(client.GetCommunity()),
                        new List<Variable>
                        {
                            new Variable(new ObjectIdentifier($"{DetectorEntry}.{detector}")),
                            new Variable(new ObjectIdentifier($"{DetectorNumClasses}.{detector}"))
                        },
                        client.GetTimeout());
                    // No reply or a non-numeric value collapses to 0, which the caller treats as
                    // failure. A genuine 0 from the agent is therefore handled the same as a
                    // failed read.
                    if (result == null)
                    {
                        return (0, 0);
                    }
                    if (!TryDataToInt(result[0].Data, out var firstSample))
                    {
                        firstSample = 0;
                    }
                    if (!TryDataToInt(result[1].Data, out var numZoneClasses))
                    {
                        numZoneClasses = 0;
                    }
                    return (firstSample, numZoneClasses);
                }

                // This converter matches the class-level DataToInt but logs nothing on a bad
                // string. Being a static local function, it cannot capture client or detector.
                static bool TryDataToInt(ISnmpData data, out int intValue)
                {
                    intValue = 0;
                    if (data is Integer32 intVal)
                    {
                        intValue = intVal.ToInt32();
                        return true;
                    }
                    return data is OctetString octetStr && int.TryParse(octetStr.ToString(), out intValue);
                }

                var (firstSample, numZoneClasses) = GetStationInfo();

                // Both values must be non-zero. A negative firstSample passes this check and makes
                // the loop below run zero times, which returns an empty list.
                if (firstSample == 0 || numZoneClasses == 0)
                {
                    Logger.Warn($"Detector {detector}. Can't get station info");
                    return null;
                }

                var result = new List<SampleDataEntry>();

                // Samples are read from firstSample down to 1. With firstSample 4, the order is 4,
                // 3, 2, 1, and entries are appended in that order.
                for (var sample = firstSample; sample >= 1; sample--)
                {
                    // GetSampleData throws on both a missing reply and a mixed sequence, and those
                    // throws are the failures the retry options act on. The options ask for 5
                    // retries one second apart. OnFailure logs each failed attempt at Debug and
                    // OnFinalFailure logs at Warn.
                    var listToRead = Retry.Execute(()
                            => GetSampleData(client, numZoneClasses, sample, detector),
                        new RetryOptions
                        {
                            NumRetries = 5,
                            RetryInterval = TimeSpan.FromSeconds(1),
                            OnFailure = (ex, r)
                                => Logger.Debug($"Detector {detector}. Sample {sample}. Error in attempt {r}: {ex.Message}"),
                            OnFinalFailure = ex
                                => Logger.Warn($"Detector {detector}. Can't get data for Sample {sample}: {ex.Message}")
                        });
                    // A null result for a sample is skipped, so the returned list can lack whole
                    // samples while the method still succeeds.
                    if (listToRead != null)
                    {
                        result.AddRange(listToRead);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Other exceptions, for example from IPAddress.Parse on a bad host string, return
                // null, and the message is logged with an empty prefix.
                Logger.Warn($"" + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieves sample data for a specific sensor zone and sample period.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="numZoneClasses">The number of zone classes (O) - number of lanes.</param>
        /// <param name="sample">Code for the sample.</param>
        /// <param name="detectorId">The detector (sensor zone) to retrieve data for.</param>
        /// <returns>A list of <see cref="SampleDataEntry"/> objects representing the sample data.</returns>
        private static List<SampleDataEntry> GetSampleData(this ISnmpClientLextm client, int numZoneClasses, int sample, int detectorId)
        {
            // One row is read per zone class, counting down from numZoneClasses to 1. Each row is
            // one GET carrying the six sample columns for the same zone class, sample and
            // detector.
            var result = new List<SampleDataEntry>();

            for (var r = numZoneClasses; r > 0; r--)
            {
                var version = VersionCode.V1;
                var endPoint = new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort());
                var community = new OctetString(client.GetCommunity());
                IList<Variable> entry;

                var variables = new List<Variable>();
                // With r 2, sample 7 and detectorId 3, the end-time OID is SampleEndTime +
                // ".2.7.3", and the other five columns use the same suffix.
                variables.Add(new Variable(new ObjectIdentifier($"{SampleEndTime}.{r}.{sample}.{detectorId}")));
                variables.Add(new Variable(new ObjectIdentifier($"{SampleVolume}.{r}.{sample}.{detectorId}")));
                variables.Add(new Variable(new ObjectIdentifier($"{SampleOccupancy}.{r}.{sample}.{detectorId}")));
                variables.Add(new Variable(new ObjectIdentifier($"{SampleSpeed}.{r}.{sample}.{detectorId}")));
                variables.Add(new Variable(new ObjectIdentifier($"{SampleStatus}.{r}.{sample}.{detectorId}")));
                variables.Add(new Variable(new ObjectIdentifier($"{SampleSequence}.{r}.{sample}.{detectorId}")));

                // The reply keeps request order, which the fixed indexes below rely on: 0 end
                // time, 1 volume, 2 occupancy, 3 speed, 4 status and 5 sequence.
                entry = Messenger.Get(version, endPoint, community, variables, client.GetTimeout());

                // Throwing here rather than returning lets the caller's retry repeat the whole
                // sample, dropping the rows already read for higher zone classes.
                if (entry == null)
                {
                    throw new InvalidOperationException($"Can't get data for zone class {r}");
                }

                result.Add(new SampleDataEntry
                {
                    Detector = detectorId,
                    Sample = sample,
                    ZoneClass = r,
                    Sequence = DataToInt(entry[5].Data),
                    EndTime = DataToInt(entry[0].Data),
                    Volume = DataToInt(entry[1].Data),
                    Occupancy = DataToInt(entry[2].Data),
                    Speed = DataToInt(entry[3].Data),
                    Status = DataToInt(entry[4].Data)
                });
            }

            // Every row must carry the same Sequence value. With three zone classes reading
            // sequences 41, 41 and 42, there are two groups, so the method throws and the retry
            // rereads the whole sample. A non-numeric sequence reads as 0 and forms its own group.
            if (result.GroupBy(a => a.Sequence).Count() != 1)
            {
                throw new InvalidOperationException("The buffer scrolled sometime during the read cycle");
            }

            // A value that is neither Integer32 nor a numeric OctetString becomes 0 silently, so a
            // bad volume or speed reads as 0 rather than failing the row.
            static int DataToInt(ISnmpData data)
            {
                if (data is Integer32 intVal)
                    return intVal.ToInt32();
                if (data is OctetString octetStr && int.TryParse(octetStr.ToString(), out var parsedValue))
                    return parsedValue;
                return 0; // Default value if conversion fails
            }

            return result;
        }

        /// <summary>
        /// Gets the maximum number of sensor zones supported by the system.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>
        /// The maximum number of sensor zones supported by the system, or <c>null</c> if the request fails or the result is invalid.
        /// </returns>
        public static int? GetMaxSensorZone(this ISnmpClientLextm client)
        {
            try
            {
                var oidList = new List<Variable>
                {
                    new Variable(new ObjectIdentifier(MaximumNumberOfZones))
                };

                Logger.Info($"Requesting maximum sensor zone using OID {MaximumNumberOfZones}");

                var result = Messenger.Get(VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    oidList, client.GetTimeout());

                // An empty list is treated the same as no reply.
                if (result == null || result.Count == 0)
                {
                    Logger.Warn("Received no results or empty results for maximum sensor zone request.");
                    return null;
                }

                // Only Integer32 is accepted here, so a numeric OctetString answer that
                // GetAllSensorZones would take gives null.
                if (!(result[0].Data is Integer32 maxSensorZone))
                {
                    Logger.Warn($"Unexpected data type returned for OID {MaximumNumberOfZones}. Expected Integer32.");
                    return null;
                }

                Logger.Info($"Successfully retrieved maximum sensor zone: {maxSensorZone.ToInt32()}");
                return maxSensorZone.ToInt32();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to retrieve maximum sensor zone. Error: {ex.Message}", ex);
                return null;
            }
        }

        /// <summary>
        /// Checks if the specified value is less than or equal to the value retrieved from a given SNMP OID.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="valueToCheck">The value to compare against the retrieved OID value.</param>
        /// <param name="oidThresholdValue">
        /// The OID string representing the threshold value.
        /// </param>
        /// <returns>
        /// <c>true</c> if <paramref name="valueToCheck"/> is less than or equal to the threshold value retrieved from the OID; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsLessThanOrEqual(this ISnmpClientLextm client, int valueToCheck, string oidThresholdValue)
        {
            try
            {
                // The threshold is read afresh from the agent on each call, from whatever OID the
                // caller passes.
                var oidList = new List<Variable>
                {
                    new Variable(new ObjectIdentifier(oidThresholdValue))
                };

                Logger.Info($"Checking if {valueToCheck} is less than or equal to the value of OID {oidThresholdValue}");

                var result = Messenger.Get(VersionCode.V1,
                    new IPEndPoint(IPAddress.Parse(client.GetHost()), client.GetPort()),
                    new OctetString(client.GetCommunity()),
                    oidList, client.GetTimeout());

                // Every failure path returns false, so false means either above the threshold or
                // unable to check. A valueToCheck of 5 against a threshold of 4 and a timed-out
                // GET both give false.
                if (result == null || result.Count == 0)
                {
                    Logger.Warn($"Received no results or empty results for OID {oidThresholdValue} request.");
                    return false;
                }

                if (!(result[0].Data is Integer32 thresholdValue))
                {
                    Logger.Warn($"Unexpected data type returned for OID {oidThresholdValue}. Expected Integer32.");
                    return false;
                }

                // Equality passes, so 4 against a threshold of 4 gives true.
                var isValid = valueToCheck <= thresholdValue.ToInt32();
                Logger.Info($"Value {valueToCheck} is {(isValid ? "" : "not ")}less than or equal to {thresholdValue.ToInt32()}");
                return isValid;
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to check if {valueToCheck} is less than or equal to the value of OID {oidThresholdValue}. Error: {ex.Message}", ex);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the external arming inputs via SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <returns>An array of bytes representing the external arming inputs, or <c>null</c> if the operation fails.</returns>
        public static byte[] RetrieveExternalArmingInputs(this ISnmpClientLextm client)
        {
            try
            {
                // This method and those below it use the client's request builder in the order
                // CreateRequest, CreatePdu, AddVariable, then Get or Set.
                if (client == null)
                {
                    Logger.Warn("Received null SNMP client instance.");
                    return null;
                }
                client.CreateRequest();
                client.CreatePdu(PduTypesLextm.GET);
                client.AddVariable(ExternalArmingInputs);

                var response = client.Get();

                // The reply is looked up by the same OID string that was added to the request.
                if (response != null && response.TryGetValue(ExternalArmingInputs, out var result))
                {
                    if ((result as byte[] ?? (result is string text ? System.Text.Encoding.Latin1.GetBytes(text) : null)) is byte[] inputBytes)
                    {
                        Logger.Info($"Successfully retrieved external arming inputs. Length: {inputBytes.Length}");
                        return inputBytes;
                    }

                    Logger.Warn("The retrieved external arming inputs data is not of type byte array.");
                }
                else
                {
                    Logger.Warn("Failed to retrieve external arming inputs or the result was null.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error while retrieving external arming inputs: " + ex.Message, ex);
            }

            // Every failure path, including a caught exception, ends here with null.
            return null;
        }

        /// <summary>
        /// Configures the external arming inputs via SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="input">The byte array representing the external arming inputs.</param>
        /// <returns>Returns <c>true</c> if successfully configured, <c>false</c> if failed, or <c>null</c> if an error or invalid input occurs.</returns>
        public static bool? ConfiguringExternalArmingInputs(this ISnmpClientLextm client, byte[] input)
        {
            try
            {
                if (client == null)
                {
                    Logger.Warn("Received null SNMP client instance.");
                    return null;
                }
                // An empty array is refused locally with null, so no SET is sent for it.
                if (input == null || input.Length == 0)
                {
                    Logger.Warn("Input byte array is null or empty.");
                    return null;
                }

                client.CreateRequest();
                client.CreatePdu(PduTypesLextm.SET);
                // The byte array is handed to AddVariable as the value, and its encoding on the
                // wire is left to the client.
                client.AddVariable(ExternalArmingInputs, input);

                var response = client.Set();

                // The client's nullable result is passed through: true and false are logged and
                // returned as they are, and no value gives null.
                if (response.HasValue)
                {
                    if (response.Value)
                    {
                        Logger.Info("Successfully configured external arming inputs.");
                    }
                    else
                    {
                        Logger.Warn("Failed to configure external arming inputs. SNMP client returned false.");
                    }
                    return response.Value;
                }
                else
                {
                    Logger.Warn("Received null response while configuring external arming inputs.");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error while configuring external arming inputs: " + ex.Message, ex);
            }

            // Reached only after a caught exception.
            return null;
        }

        /// <summary>
        /// Sets the parameters required to build an image for a specific sensor zone via SNMP.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="sensorZoneNumber">The sensor zone number to build the image for.</param>
        /// <param name="values">The image data including zone code, image type, overlay, format, and quality.</param>
        /// <returns>Returns the last image build status read, or <c>null</c> if any SNMP call fails or an error occurs.</returns>
        public static int? SetTheBuildImageParameter(this ISnmpClientLextm client, int sensorZoneNumber, ImageData values)
        {
            // result holds the last BuildImageStatus read and is what the method returns after the
            // loop. It stays null if the loop never reads a status.
            int? result = null;
            try
            {
                if (client == null)
                {
                    Logger.Warn("Received null SNMP client instance.");
                    return null;
                }
                if (values == null)
                {
                    Logger.Warn("ImageData values are null.");
                    return null;
                }

                // Get SensorTechnology
                client.CreateRequest();
                // The request is created once here, and the later PDUs in this method call
                // CreatePdu on that same request without a new CreateRequest.
                client.CreatePdu(PduTypesLextm.GET);
                client.AddVariable(SensorTechnology);

                var getResult = client.Get();

                if (getResult == null)
                {
                    Logger.Warn("Received null response for SensorTechnology request.");
                    return null;
                }

                if (!getResult.TryGetValue(SensorTechnology, out var value))
                {
                    Logger.Warn("Failed to retrieve SensorTechnology.");
                    return null;
                }

                int? sensorTechnologyReturned = value;

                // Only sensor technology 3 sends the build parameters and the start command. Any
                // other value goes straight to polling the build status without this call having
                // started a build.
                switch (sensorTechnologyReturned)
                {
                    case 3:

                        // Configure image build parameters
                        client.CreatePdu(PduTypesLextm.SET);
                        // The five ImageData fields and the value 1 for BuildImageCmd go out
                        // together in one SET PDU.
                        client.AddVariable($"{ImageZoneNumber}", values.ImageZoneNumber);
                        client.AddVariable($"{ImageType}", values.ImageType);
                        client.AddVariable($"{ImageOverlayType}", values.ImageOverlayType);
                        client.AddVariable($"{ImageFormat}", values.ImageFormat);
                        client.AddVariable($"{ImageQuality}", values.ImageQuality);
                        client.AddVariable($"{BuildImageCmd}", 1);

                        // Set must return exactly true; false and null both end the method with
                        // null before any polling.
                        if (client.Set() != true)
                        {
                            Logger.Warn("Failed to set values for image building.");
                            return null;
                        }

                        break;
                }

                // Monitor image build progress
                var loop = true;
                // The loop polls with no delay between GETs and no pass limit. It stops on status
                // 3, on any status other than 2 or 9, on a reply without the status, or on no
                // reply.
                do
                {
                    client.CreatePdu(PduTypesLextm.GET);
                    client.AddVariable($"{BuildImageStatus}");

                    getResult = client.Get();

                    if (getResult != null)
                    {
                        if (getResult.TryGetValue($"{BuildImageStatus}", out value))
                        {
                            result = value;

                            // Reads of 9, 2, 3 return 3 after the readiness log, and reads of 2, 7
                            // return 7 after a warning. A missing status after reading 2 returns
                            // 2, the last value kept in result.
                            switch (result)
                            {
                                case 3:
                                    // Image built successfully
                                    Logger.Info("Image is ready. You may want to retrieve it via FTP.");
                                    loop = false;
                                    break;

                                case 2:
                                case 9:
                                    // Image build in progress: read its status again
                                    break;

                                default:
                                    // Image building failed
                                    Logger.Warn($"An error occurred. ImageStatus: {result}");
                                    loop = false;
                                    break;
                            }
                        }
                        else
                        {
                            Logger.Warn($"Failed to retrieve {nameof(BuildImageStatus)}.");
                            loop = false;
                        }
                    }
                    else
                    {
                        Logger.Warn("Received null response while checking the image build status.");
                        loop = false;
                    }
                } while (loop);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in {nameof(SetTheBuildImageParameter)}: " + ex.Message, ex);
                // An exception discards any status already read and returns null.
                return null;
            }

            return result;
        }

        /// <summary>
        /// Sets the BuildImageCmd to cancel the build operation.
        /// </summary>
        /// <param name="client">The SNMP client instance.</param>
        /// <param name="sensorZoneNumber">The sensor zone number for which the build is being canceled.</param>
        /// <returns>
        /// Returns <c>true</c> if the BuildImageCmd is successfully set; 
        /// <c>false</c> if setting the BuildImageCmd fails; 
        /// <c>null</c> if the sensor technology is not 3, the build image status is neither 2 nor 9, an SNMP operation fails or an error occurs.
        /// </returns>
        public static bool? SetCancelBuildInProgress(this ISnmpClientLextm client, int sensorZoneNumber)
        {
            bool? result = null;
            try
            {
                if (client == null)
                {
                    Logger.Warn("Received null SNMP client instance.");
                    return null;
                }

                // Technology and build status come from one GET carrying two variables, and both
                // are looked up in the reply by OID string.
                client.CreateRequest();
                client.CreatePdu(PduTypesLextm.GET);
                client.AddVariable(SensorTechnology);
                client.AddVariable($"{BuildImageStatus}");

                var getResult = client.Get();

                if (getResult == null)
                {
                    Logger.Warn("Received null response from SNMP client.");
                    return null;
                }

                if (!getResult.TryGetValue(SensorTechnology, out var value))
                {
                    Logger.Warn("Failed to retrieve SensorTechnology.");
                    return null;
                }

                int? sensorTechnologyReturned = value;

                if (!getResult.TryGetValue($"{BuildImageStatus}", out value))
                {
                    Logger.Warn($"Failed to retrieve {nameof(BuildImageStatus)} for sensorZoneNumber {sensorZoneNumber}.");
                    return null;
                }
                int? buildImageStatusReturned = value;

                // The cancel is sent only when the technology is 3 and the build status is 2 or 9.
                // For example, technology 3 with status 3 logs a warning and returns null because
                // result was never set.
                if (sensorTechnologyReturned == 3
                    && (buildImageStatusReturned == 2 || buildImageStatusReturned == 9))
                {
                    client.CreatePdu(PduTypesLextm.SET);
                    client.AddVariable($"{BuildImageCmd}", 2);
                    // Whatever Set returns is passed on, so a failed cancel comes back as false or
                    // null depending on the client's answer.
                    result = client.Set();
                    if (result != true)
                    {
                        Logger.Warn($"Failed to set the {nameof(BuildImageCmd)} for cancelling the build in progress for sensorZoneNumber {sensorZoneNumber}.");
                    }
                }
                else
                {
                    Logger.Warn($"Sensor technology is not 3 or {nameof(BuildImageStatus)} is neither 2 nor 9 for sensorZoneNumber {sensorZoneNumber}. Skipping the setting of {nameof(BuildImageCmd)}.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error in {nameof(SetCancelBuildInProgress)} for sensorZoneNumber {sensorZoneNumber}: {ex.Message}", ex);
                return null;
            }

            // Null here means the precondition was not met; true or false come only from the SET.
            return result;
        }
    }
}
