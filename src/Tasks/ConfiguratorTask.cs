/*
 * Turns one numeric command code and its named parameters into one call on the SNMP client, then
 * wraps the call's result in a response under a fixed name. The constructor passes its
 * dependencies unchanged to CommandResponseTaskBase, so connection settings, configuration,
 * messaging and storage all live in the base class. The only logic here is CreateResponse: it
 * casts the command type to a number and selects a switch branch. The branch reads zero, one or
 * two entries from the parameter list by key, casts their values, and calls the matching client
 * method. The inherited NewResponse helper builds the returned status and parameter pair from a
 * name string and the boxed result.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using IDependencyResolver = Braroro.Elvovia.Libs.DependencyInjection.IDependencyResolver;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    /// <summary>
    /// Holds no state of its own; each CreateResponse call depends only on its arguments and the
    /// client passed in, so calls for different commands do not affect each other through this
    /// class.
    /// </summary>
    public class ConfiguratorTask : CommandResponseTaskBase
    {
        /// <summary>
        /// All six dependencies go to the base constructor as they are, so whatever the base class
        /// checks on null or invalid arguments also applies here.
        /// </summary>
        public ConfiguratorTask(IStatusMap statusMap,
            IConnectionConfig connectionParameters,
            IDependencyResolver dependencyResolver,
            IMessageBroker messageBroker,
            IConfiguratorTaskConfig config,
            IRepository<CommandResponseDb> repository)
            : base(statusMap, connectionParameters, dependencyResolver, messageBroker, config, repository)
        { }
        /// <summary>
        /// The result comes from a lookup table written as a switch, keyed by the numeric value of
        /// type. For example, type 37 with one parameter whose Key is "moduleNumberParameter" and
        /// whose Value is a boxed 2 runs DetermineManufacturer(2) and returns
        /// NewResponse("TssDetermineManufacturer", result). An exception from the client call or
        /// from a parameter lookup passes straight out of this method, because no branch catches
        /// anything.
        /// </summary>
        protected override (ResponseStatusType status, Parameter response) CreateResponse(CommandType type, List<Parameter> parameters, ISnmpLextmClientNtcip snmpClient)
        {
            // Both locals are reused by every branch: param1 holds the index argument (a module,
            // sensor zone or output number) and param2 holds the value to write. In a branch that
            // never assigns one of them, that variable is simply never read.
            Parameter param1, param2;
            // Typed as object so each client return type, whether a string, number or other value,
            // can go to the one NewResponse signature; value types are boxed at this assignment.
            object result;

            // Matching is on the raw unsigned number, not on enum member names. Any other number,
            // including one outside the enum's declared members, falls through to default. Codes
            // are not grouped by range, so the order of the cases has no effect on which branch
            // runs.
            switch ((uint)type)
            {
                // Branches that take no argument never touch parameters, so for these codes the
                // list may be empty, or even null, without an exception here.
                case 46:
                    result = snmpClient.DetermineSensorTechnology();
                    return (NewResponse("TssDetermineSensorTechnology", result));
                case 37:
                    // First throws InvalidOperationException when no entry has this key. The
                    // comparison is an ordinal, case-sensitive string equality, and if the key
                    // appears more than once the earliest entry wins. The (int) cast on Value then
                    // needs the stored value to be a boxed int; another boxed numeric type such as
                    // long, or a null, throws during unboxing.
                    param1 = parameters.Where(x => x.Key == "moduleNumberParameter").First();
                    result = snmpClient.DetermineManufacturer((int)param1.Value);
                    return (NewResponse("TssDetermineManufacturer", result));
                // Same lookup rules as the manufacturer branch: the caller must supply
                // "moduleNumberParameter", and its value must unbox to int.
                case 43:
                    param1 = parameters.Where(x => x.Key == "moduleNumberParameter").First();
                    result = snmpClient.DetermineModel((int)param1.Value);
                    return (NewResponse("TssDetermineModel", result));
                // Four different codes share this one branch and all give the same response name.
                // The response therefore does not show which of the four codes was received; only
                // the module number sent in changes the call.
                case 34:
                case 35:
                case 45:
                case 47:
                    param1 = parameters.Where(x => x.Key == "moduleNumberParameter").First();
                    result = snmpClient.DetermineModuleVersion((int)param1.Value);
                    return (NewResponse("TssDetermineModuleVersion", result));
                // Device-wide capability queries like this one take no index and read no
                // parameters.
                case 42:
                    result = snmpClient.DetermineMaximumNumberOfSensorZones();
                    return (NewResponse("TssDetermineMaximumNumberOfSensorZones", result));
                // Also reads no parameters. The response name here lacks the "Determine" word used
                // by the neighbouring capability queries, so a consumer that matches names must
                // use this exact string.
                case 101:
                    result = snmpClient.MaximumNumberOfHistoricalDataEntriesPerSensorZone();
                    return (NewResponse("TssMaximumNumberOfHistoricalDataEntriesPerSensorZone", result));
                // Capability queries from here to the optional-features branch follow one pattern:
                // a no-argument client call whose result is returned under a fixed "Tss" name.
                case 41:
                    result = snmpClient.DetermineMaximumNumberOfOutputs();
                    return (NewResponse("TssDetermineMaximumNumberOfOutputs", result));
                case 40:
                    result = snmpClient.DetermineMaximumNumberOfOutputGroups();
                    return (NewResponse("TssDetermineMaximumNumberOfOutputGroups", result));
                case 48:
                    result = snmpClient.DetermineTypeOfOccupancyUsed();
                    return (NewResponse("TssDetermineTypeOfOccupancyUsed", result));
                case 33:
                    result = snmpClient.DetermineAvailabilityOfARealTimeClock();
                    return (NewResponse("TssDetermineAvailabilityOfARealTimeClock", result));
                case 36:
                    result = snmpClient.DetermineIfRealTimeClockSupportsDaylightSavingTime();
                    return (NewResponse("TssDetermineIfRealTimeClockSupportsDaylightSavingTime", result));
                // From here on, most branches use "sensorZoneNumber" as the index key instead of
                // "moduleNumberParameter". Sending the module key to one of these codes makes
                // First throw.
                case 39:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.DetermineMaximumNumberOfClasses((int)param1.Value);
                    return (NewResponse("TssDetermineMaximumNumberOfClasses", result));
                case 38:
                    result = snmpClient.DetermineMaximumNumberOfCharactersForLabels();
                    return (NewResponse("TssDetermineMaximumNumberOfCharactersForLabels", result));
                case 44:
                    result = snmpClient.DetermineOptionalFeatures();
                    return (NewResponse("TssDetermineOptionalFeatures", result));
                // Zone-indexed getters read only the zone number. Any extra entries in parameters,
                // such as a value meant for a setter, are ignored.
                case 62:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetHistoricalSequenceNumber((int)param1.Value);
                    return (NewResponse("TssGetHistoricalSequenceNumber", result));
                case 61:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetHistoricalSampleEndTime((int)param1.Value);
                    return (NewResponse("TssGetHistoricalSampleEndTime", result));
                case 94:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneOptions((int)param1.Value);
                    return (NewResponse("TssGetZoneOptions", result));
                // Setter branches look up two keys, and both must be present: a missing second key
                // throws after the first lookup has already succeeded, and the client call never
                // happens. The zone value must unbox to int, while the new options value is cast
                // to string. A null Value casts to string without error and is passed on as null.
                case 146:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOptions").First();
                    result = snmpClient.SetZoneOptions((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetZoneOptions", result));
                // The zone-status getter has no setter branch beside it, unlike the options getter
                // and setter pair just above.
                case 95:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneOptionsStatus((int)param1.Value);
                    return (NewResponse("TssGetZoneOptionsStatus", result));
                case 98:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneSamplePeriod((int)param1.Value);
                    return (NewResponse("TssGetZoneSamplePeriod", result));
                // Here the written value is cast to int, not string, so a numeric sample period
                // sent as text (for example "60") throws InvalidCastException rather than being
                // parsed.
                case 149:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneSamplePeriod").First();
                    result = snmpClient.SetZoneSamplePeriod((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetZoneSamplePeriod", result));
                case 93:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneLabel((int)param1.Value);
                    return (NewResponse("TssGetZoneLabel", result));
                // Label writes cast to string. No length check happens here, so any limit such as
                // the one reported by the label-character query is left to the client call.
                case 145:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneLabel").First();
                    result = snmpClient.SetZoneLabel((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetZoneLabel", result));
                case 91:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneBooleanAndZones((int)param1.Value);
                    return (NewResponse("TssGetZoneBooleanAndZones", result));
                // The AND and OR zone-combination setters take their operands as strings under
                // separate keys, so a caller setting both must send two commands.
                case 143:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneAndOperator").First();
                    result = snmpClient.SetZoneBooleanAndZones((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetZoneBooleanAndZones", result));
                case 92:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneBooleanOrZones((int)param1.Value);
                    return (NewResponse("TssGetZoneBooleanOrZones", result));
                case 144:
                    // Paired-zone number and spacing are written as ints, while paired-zone
                    // options are written as a string, so the value type depends on the command
                    // code as well as the key.
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOrOperator").First();
                    result = snmpClient.SetZoneBooleanOrZones((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetZoneBooleanOrZones", result));
                case 83:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetPairedZone((int)param1.Value);
                    return (NewResponse("TssGetPairedZone", result));
                case 135:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZonePairedZone").First();
                    result = snmpClient.SetPairedZone((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetPairedZone", result));
                case 84:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetPairedZoneOptions((int)param1.Value);
                    return (NewResponse("TssGetPairedZoneOptions", result));
                case 136:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZonePairedZoneOptions").First();
                    result = snmpClient.SetPairedZoneOptions((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetPairedZoneOptions", result));
                case 85:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetPairedZoneSpacing((int)param1.Value);
                    return (NewResponse("TssGetPairedZoneSpacing", result));
                // This key begins with an uppercase S while the other zone keys begin with
                // lowercase s. Because the matching is case-sensitive, the sender must use exactly
                // this spelling.
                case 137:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "SensorZonePairedZoneSpacing").First();
                    result = snmpClient.SetPairedZoneSpacing((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetPairedZoneSpacing", result));
                case 90:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetSpeedCorrectionFactor((int)param1.Value);
                    return (NewResponse("TssGetSpeedCorrectionFactor", result));
                // Speed correction factor, average vehicle length, zone length and loop layout
                // setters all write int values under their own "sensorZone..." keys, following the
                // same two-lookup pattern.
                case 142:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneSpeedCorrectionFactor").First();
                    result = snmpClient.SetSpeedCorrectionFactor((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetSpeedCorrectionFactor", result));
                case 86:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetSensorZoneAverageVehicleLength((int)param1.Value);
                    return (NewResponse("TssGetSensorZoneAverageVehicleLength", result));
                case 138:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneAvgVehicleLength").First();
                    result = snmpClient.SetSensorZoneAverageVehicleLength((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetSensorZoneAverageVehicleLength", result));
                case 88:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetSensorZoneLength((int)param1.Value);
                    return (NewResponse("TssGetSensorZoneLength", result));
                case 140:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneLength").First();
                    result = snmpClient.SetSensorZoneLength((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetSensorZoneLength", result));
                case 89:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetSensorZoneLoopLayout((int)param1.Value);
                    return (NewResponse("TssGetSensorZoneLoopLayout", result));
                case 141:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneLoopLayout").First();
                    result = snmpClient.SetSensorZoneLoopLayout((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetSensorZoneLoopLayout", result));
                // Sensitivity mode and sensitivity are separate settings, each with its own getter
                // and setter code. Their value keys lack the "sensorZone" prefix used by most of
                // the other zone keys.
                case 100:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneSensitivityMode((int)param1.Value);
                    return (NewResponse("TssGetZoneSensitivityMode", result));
                case 151:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "zoneSensitivityMode").First();
                    result = snmpClient.SetZoneSensitivityMode((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetZoneSensitivityMode", result));
                case 99:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneSensitivity((int)param1.Value);
                    return (NewResponse("TssGetZoneSensitivity", result));
                case 150:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "zoneSensitivity").First();
                    result = snmpClient.SetZoneSensitivity((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetZoneSensitivity", result));
                case 87:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetSensorZoneFrequencyRange((int)param1.Value);
                    return (NewResponse("TssGetSensorZoneFrequencyRange", result));
                // The frequency range is written as a string under "zoneFrequencyRange", unlike
                // the numeric sensitivity values just above.
                case 139:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "zoneFrequencyRange").First();
                    result = snmpClient.SetSensorZoneFrequencyRange((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetSensorZoneFrequencyRange", result));
                case 96:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneOutputMode((int)param1.Value);
                    return (NewResponse("TssGetZoneOutputMode", result));
                // Output-mode and output-timing setters below cast their values to int, except the
                // delay-enables and extension-enables setters, which cast to string.
                case 147:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputMode").First();
                    result = snmpClient.SetZoneOutputMode((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetZoneOutputMode", result));
                case 80:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputMaxPresenceTime((int)param1.Value);
                    return (NewResponse("TssGetOutputMaxPresenceTime", result));
                case 133:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneMaxPresenceTime").First();
                    result = snmpClient.SetOutputMaxPresenceTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputMaxPresenceTime", result));
                case 74:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputDelayTime((int)param1.Value);
                    return (NewResponse("TssGetOutputDelayTime", result));
                // In each get/set pair the setter's response name swaps only "Get" for "Set". The
                // result returned is whatever the client's set method reports, not a fresh read of
                // the setting.
                case 127:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputDelayTime").First();
                    result = snmpClient.SetOutputDelayTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputDelayTime", result));
                case 77:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputExtensionTime((int)param1.Value);
                    return (NewResponse("TssGetOutputExtensionTime", result));
                case 130:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputExtendTime").First();
                    result = snmpClient.SetOutputExtensionTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputExtensionTime", result));
                case 72:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputDelayEnables((int)param1.Value);
                    return (NewResponse("TssGetOutputDelayEnables", result));
                // Enable flags travel as strings, so whatever encoding the client expects must
                // already be in the parameter value; nothing here converts it.
                case 125:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputDelayEnables").First();
                    result = snmpClient.SetOutputDelayEnables((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetOutputDelayEnables", result));
                case 75:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputExtensionEnables((int)param1.Value);
                    return (NewResponse("TssGetOutputExtensionEnables", result));
                case 128:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputExtendEnables").First();
                    result = snmpClient.SetOutputExtensionEnables((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetOutputExtensionEnables", result));
                case 73:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputDelayMode((int)param1.Value);
                    return (NewResponse("TssGetOutputDelayMode", result));
                case 126:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputDelayMode").First();
                    result = snmpClient.SetOutputDelayMode((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputDelayMode", result));
                case 76:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetOutputExtensionMode((int)param1.Value);
                    return (NewResponse("TssGetOutputExtensionMode", result));
                case 129:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputExtendMode").First();
                    result = snmpClient.SetOutputExtensionMode((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputExtensionMode", result));
                // The sequenced-output setting is keyed by zone number like the other zone
                // settings, even though its name mentions output.
                case 97:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetZoneOutputSequenced((int)param1.Value);
                    return (NewResponse("TssGetZoneOutputSequenced", result));
                case 148:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneOutputSequenced").First();
                    result = snmpClient.SetZoneOutputSequenced((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetZoneOutputSequenced", result));
                // The fault-time and erratic-count branches that follow keep to the zone-indexed
                // pattern, with the written values cast to int.
                case 69:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetNoActivityFaultTime((int)param1.Value);
                    return (NewResponse("TssGetNoActivityFaultTime", result));
                case 122:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneNoActivityFaultTime").First();
                    result = snmpClient.SetNoActivityFaultTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetNoActivityFaultTime", result));
                case 68:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetMaxPresenceFaultTime((int)param1.Value);
                    return (NewResponse("TssGetMaxPresenceFaultTime", result));
                case 121:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneMaxPresenceFaultTime").First();
                    result = snmpClient.SetMaxPresenceFaultTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetMaxPresenceFaultTime", result));
                case 58:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetErraticCountsFaultTime((int)param1.Value);
                    return (NewResponse("TssGetErraticCountsFaultTime", result));
                case 114:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneErraticCountsFaultTime").First();
                    result = snmpClient.SetErraticCountsFaultTime((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetErraticCountsFaultTime", result));
                case 59:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    result = snmpClient.GetErraticCountsThreshold((int)param1.Value);
                    return (NewResponse("TssGetErraticCountsThreshold", result));
                case 115:
                    param1 = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    param2 = parameters.Where(x => x.Key == "sensorZoneErraticCountsThreshold").First();
                    result = snmpClient.SetErraticCountsThreshold((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetErraticCountsThreshold", result));
                // Reads no parameters. The external arming inputs are a single device-level value,
                // not indexed by zone or output.
                case 60:
                    result = snmpClient.GetExternalArmingInputs();
                    return (NewResponse("TssGetExternalArmingInputs", result));
                // Only param2 is assigned in this branch. The single lookup means the list must
                // hold "externalArmingInputs" with a string or null value, and no index entry is
                // needed.
                case 116:
                    param2 = parameters.Where(x => x.Key == "externalArmingInputs").First();
                    result = snmpClient.SetExternalArmingInputs((string)param2.Value);
                    return (NewResponse("TssSetExternalArmingInputs", result));
                // From here on, the index key is "outputNumber" rather than "sensorZoneNumber". A
                // zone number sent under the zone key does not satisfy these branches.
                case 71:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputArmingMode((int)param1.Value);
                    return (NewResponse("TssGetOutputArmingMode", result));
                case 124:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    param2 = parameters.Where(x => x.Key == "outputArmingEnables").First();
                    result = snmpClient.SetOutputArmingMode((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetOutputArmingMode", result));
                case 82:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputSensorZone((int)param1.Value);
                    return (NewResponse("TssGetOutputSensorZone", result));
                // Links an output to a zone: both the output index and the zone number written
                // must unbox to int.
                case 134:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    param2 = parameters.Where(x => x.Key == "outputSensorZoneNumber").First();
                    result = snmpClient.SetOutputSensorZone((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputSensorZone", result));
                case 78:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputFailsafeMode((int)param1.Value);
                    return (NewResponse("TssGetOutputFailsafeMode", result));
                case 131:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    param2 = parameters.Where(x => x.Key == "outputFailsafeMode").First();
                    result = snmpClient.SetOutputFailsafeMode((int)param1.Value, (int)param2.Value);
                    return (NewResponse("TssSetOutputFailsafeMode", result));
                case 79:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputLabel((int)param1.Value);
                    return (NewResponse("TssGetOutputLabel", result));
                // Output labels are written as strings, in the same way as zone labels, with no
                // length check here.
                case 132:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    param2 = parameters.Where(x => x.Key == "outputLabel").First();
                    result = snmpClient.SetOutputLabel((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetOutputLabel", result));
                case 70:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputArmingEnables((int)param1.Value);
                    return (NewResponse("TssGetOutputArmingEnables", result));
                case 123:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    param2 = parameters.Where(x => x.Key == "outputArmingEnables").First();
                    result = snmpClient.SetOutputArmingEnables((int)param1.Value, (string)param2.Value);
                    return (NewResponse("TssSetOutputArmingEnables", result));
                // The output-mode status read has no setter branch in this switch; only a get is
                // dispatched for it.
                case 81:
                    param1 = parameters.Where(x => x.Key == "outputNumber").First();
                    result = snmpClient.GetOutputModeStatus((int)param1.Value);
                    return (NewResponse("TssGetOutputModeStatus", result));
                // An unmatched code calls no client method and returns the default tuple, with
                // each element at its type's default value. Callers must treat that default as the
                // signal for an unknown code, since no exception is thrown.
                default:
                    return default;
            }
        }
    }
}
