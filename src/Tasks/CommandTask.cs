/*
 * Maps a requested command type and its key/value parameters to one call on the SNMP client, then
 * hands the call's result and a text label to NewResponse to build the returned status and
 * response pair. The class keeps no state of its own; every dependency is passed straight to
 * CommandResponseTaskBase, and the only behaviour added here is the CreateResponse override. Each
 * case reads its inputs from the parameter list by key, casts them to the type the client method
 * expects, and makes exactly one client call. Command types with no case fall through to a default
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Abstractions.Data;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.Command;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Tasks
{
    /// <summary>
    /// Command task whose only specialisation of CommandResponseTaskBase is the switch in
    /// CreateResponse that chooses which SNMP client method to invoke.
    /// </summary>
    public class CommandTask : CommandResponseTaskBase
    {
        /// <summary>
        /// All six dependencies, including the command response repository, are forwarded unchanged
        /// to the base constructor, and nothing is stored here.
        /// </summary>
        public CommandTask(IStatusMap statusMap, IConnectionConfig connectionParameters, IDependencyResolver dependencyResolver,
            IMessageBroker messageBroker, ICommandTaskConfig config, IRepository<CommandResponseDb> repository)
            : base(statusMap, connectionParameters, dependencyResolver, messageBroker, config, repository) {}

        /// <summary>
        /// Returns the status and response pair built by NewResponse for the matched command, or
        /// the default tuple when nothing matches. Parameters are found by key, so their order in
        /// the list does not matter, and with duplicate keys the first match wins. A missing key
        /// makes First throw InvalidOperationException. An (int) cast throws InvalidCastException
        /// unless the boxed value is exactly an int.
        /// </summary>
        protected override (ResponseStatusType status, Parameter response) CreateResponse(CommandType type,
            List<Parameter> parameters, ISnmpLextmClientNtcip snmpClient)
        {
            // Every case follows the same pattern of reading parameters, making one client call
            // and wrapping the result under a label. Labels are passed as literals, so renaming an
            // enum member does not change what the response carries.
            switch (type)
            {
                // The restart, reinitialise, factory-default, retune, resynchronise and both
                // diagnostic commands all go through ResetAndSynchronize. They differ only in the
                // integer literal passed, so that literal alone decides which operation the device
                // performs.
                case CommandType.TssRestart:
                {
                    var response = snmpClient.ResetAndSynchronize(1);
                    return NewResponse("TssRestart", response);
                }
                case CommandType.TssReinitializeUserSettings:
                {
                    var response = snmpClient.ResetAndSynchronize(2);
                    return NewResponse("TssReinitializeUserSettings", response);
                }
                case CommandType.TssRestoreFactoryDefaults:
                {
                    var response = snmpClient.ResetAndSynchronize(3);
                    return NewResponse("TssRestoreFactoryDefaults", response);
                }
                case CommandType.TssRetune:
                {
                    var response = snmpClient.ResetAndSynchronize(4);
                    return NewResponse("TssRetune", response);
                }
                // The execute, abort and validate pending-configuration commands each use their
                // own dedicated client method, and none of them reads any parameters.
                case CommandType.TssExecutePendingConfiguration:
                {
                    var response = snmpClient.ExecutePendingConfigurationChange();
                    return NewResponse("TssExecutePendingConfiguration", response);
                }
                case CommandType.TssAbortPendingConfiguration:
                {
                    var response = snmpClient.AbortPendingConfiguration();
                    return NewResponse("TssAbortPendingConfiguration", response);
                }
                case CommandType.TssValidatePendingConfiguration:
                {
                    var response = snmpClient.ValidateAPendingConfiguration();
                    return NewResponse("TssValidatePendingConfiguration", response);
                }
                case CommandType.TssShortDiagnostic:
                {
                    var response = snmpClient.ResetAndSynchronize(6);
                    return NewResponse("TssShortDiagnostic", response);
                }
                case CommandType.TssFullDiagnostic:
                {
                    var response = snmpClient.ResetAndSynchronize(7);
                    return NewResponse("TssFullDiagnostic", response);
                }
                // This case passes 5, while the two diagnostic cases above it pass 6 and 7. The
                // literals are not in case order, so each value must be checked against its own
                // case when editing.
                case CommandType.TssResynchronizeSamplingPeriod:
                {
                    var response = snmpClient.ResetAndSynchronize(5);
                    return NewResponse("TssResynchronizeSamplingPeriod", response);
                }
                case CommandType.TssGetExternalArmingInputs:
                {
                    var response = snmpClient.RetrieveExternalArmingInputs();
                    return NewResponse("TssGetExternalArmingInputs", response);
                }
                case CommandType.TssSetExternalArmingInputs:
                {
                    var input = parameters.Where(x => x.Key == "input").First();
                    // Unlike the integer casts elsewhere, "as byte[]" does not throw on a
                    // mismatched type. If "input" holds anything other than a byte array, the
                    // client receives null instead.
                    var response = snmpClient.ConfiguringExternalArmingInputs(input.Value as byte[]);
                    return NewResponse("TssSetExternalArmingInputs", response);
                }
                case CommandType.TssSetDisableDetection:
                {
                    // The state is looked up before the camera, but the client call takes the
                    // camera number first and the state second. Matching is by key, so a list such
                    // as {cameraDetectionState: 1, cameraNumber: 2} results in
                    // SetDisableDetection(2, 1).
                    var state = parameters.Where(x => x.Key == "cameraDetectionState").First();
                    var camera = parameters.Where(x => x.Key == "cameraNumber").First();
                    var response = snmpClient.SetDisableDetection((int)camera.Value, (int)state.Value);
                    return NewResponse("TssSetDisableDetection", response);
                }
                case CommandType.TssGetDisableDetection:
                {
                    var camera = parameters.Where(x => x.Key == "cameraNumber").First();
                    var response = snmpClient.GetDisableDetection((int)camera.Value);
                    return NewResponse("TssGetDisableDetection", response);
                }
                case CommandType.TssSetBuildImageParameter:
                {
                    var values = parameters.Where(x => x.Key == "values").First();
                    var zoneNumber = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    // The "values" parameter must already hold an Snmp.SnmpModels.ImageData
                    // instance. The direct cast throws if it holds anything else, and the zone
                    // number is passed as the first argument.
                    var response = snmpClient.SetTheBuildImageParameter((int)zoneNumber.Value, (Snmp.SnmpModels.ImageData)values.Value);
                    return NewResponse("TssSetBuildImageParameter", response);
                }
                case CommandType.TssSetCancelBuildInProgress:
                {
                    var zoneNumber = parameters.Where(x => x.Key == "sensorZoneNumber").First();
                    var response = snmpClient.SetCancelBuildInProgress((int)zoneNumber.Value);
                    return NewResponse("TssSetCancelBuildInProgress", response);
                }
                case CommandType.TssGetBaselineImageStatus:
                {
                    var number = parameters.Where(x => x.Key == "cameraNumber").First();
                    var response = snmpClient.GetBaselineImageStatus((int)number.Value);
                    return NewResponse("TssGetBaselineImageStatus", response);
                }
                case CommandType.TssGetCameraImageFormatsSupported:
                {   
                    var number = parameters.Where(x => x.Key == "cameraNumber").First();
                    var response = snmpClient.GetCameraImageFormatsSupported((int)number.Value);
                    return NewResponse("TssGetCameraImageFormatsSupported", response);
                }
                case CommandType.TssSetImageZoneNumber:
                {
                    var imageNumber = parameters.Where(x => x.Key == "imageZoneNumber").First();
                    var response = snmpClient.SetImageZoneNumber((int)imageNumber.Value);
                    return NewResponse("TssSetImageZoneNumber", response);
                }
                case CommandType.TssGetImageZoneNumber:
                {
                    var response = snmpClient.GetImageZoneNumber();
                    return NewResponse("TssGetImageZoneNumber", response);
                }
                // The set and get image-format commands call SetImageType and GetImageType. They
                // pass "TssSetImageType" and "TssGetImageType" as labels rather than the enum
                // member names, so anything that reads the label sees those strings.
                case CommandType.TssSetImageFormat:
                {
                    var imageType = parameters.Where(x => x.Key == "imageType").First();
                    var response = snmpClient.SetImageType((int)imageType.Value);
                    return NewResponse("TssSetImageType", response);
                }
                case CommandType.TssGetImageFormat:
                {
                    var response = snmpClient.GetImageType();
                    return NewResponse("TssGetImageType", response);
                }
                case CommandType.TssSetImageOverlayType:
                {
                    var overlayType = parameters.Where(x => x.Key == "imageOverlayType").First();
                    var response = snmpClient.SetImageOverlayType((int)overlayType.Value);
                    return NewResponse("TssSetImageOverlayType", response);
                }
                case CommandType.TssGetImageOverlayType:
                {
                    var response = snmpClient.GetImageOverlayType();
                    return NewResponse("TssGetImageOverlayType", response);
                }
                case CommandType.TssSetImageQuality:
                {
                    var quality = parameters.Where(x => x.Key == "imageQuality").First();
                    var response = snmpClient.SetImageQuality((int)quality.Value);
                    return NewResponse("TssSetImageQuality", response);
                }
                case CommandType.TssGetImageQuality:
                {
                    var response = snmpClient.GetImageQuality();
                    return NewResponse("TssGetImageQuality", response);
                }
                case CommandType.TssSetCameraImageFormat:
                {
                    var format = parameters.Where(x => x.Key == "imageFormat").First();
                    var response = snmpClient.SetCameraImageFormat((int)format.Value);
                    return NewResponse("TssSetCameraImageFormat", response);
                }
                case CommandType.TssGetCameraImageFormat:
                {
                    var response = snmpClient.GetCameraImageFormat();
                    return NewResponse("TssGetCameraImageFormat", response);
                }
                case CommandType.TssGetCameraNameLabel:
                {
                    var number = parameters.Where(x => x.Key == "cameraNumber").First();
                    var response = snmpClient.GetCameraNameLabel((int)number.Value);
                    return NewResponse("TssGetCameraNameLabel", response);
                }
                case CommandType.TssSetCameraNameLabel:
                {
                    var text = parameters.Where(x => x.Key == "cameraNameLabel").First();
                    var number = parameters.Where(x => x.Key == "cameraNumber").First();
                    // The camera number comes first and the label text second. A direct (string)
                    // cast accepts a null value but throws for any other non-string type.
                    var response = snmpClient.SetCameraNameLabel((int)number.Value, (string)text.Value);
                    return NewResponse("TssSetCameraNameLabel", response);
                }
                case CommandType.TssGetMaximumCameraCount:
                {
                    var response = snmpClient.GetMaximumCameraCount();
                    return NewResponse("TssGetMaximumCameraCount", response);
                }
                case CommandType.TssSetDateAndTime:
                {
                    // These three lookups read .Value right away, so each local holds the boxed
                    // object rather than the Parameter. Each one is unboxed as an int in the
                    // client call, in the order global time, standard time zone, local time.
                    var globalTime = parameters.Where(x => x.Key == "globalTime").First().Value;
                    var controllerTime = parameters.Where(x => x.Key == "controllerStandardTimeZone").First().Value;
                    var localTime = parameters.Where(x => x.Key == "controllerLocalTime").First().Value;
                    var response = snmpClient.SetDateAndTime((int)globalTime, (int)controllerTime, (int)localTime);
                    return NewResponse("TssSetDateAndTime", response);
                }
                case CommandType.TssGetDateAndTime:
                {
                    var response = snmpClient.GetDateAndTime();
                    return NewResponse("TssGetDateAndTime", response);
                }
                case CommandType.TssSetDaylightSavingTimeMode:
                {
                    // The daylight saving setting is read from the "globalDaylightSaving" key and
                    // must be a boxed int.
                    var value = parameters.Where(x => x.Key == "globalDaylightSaving").First();
                    var response = snmpClient.SetDaylightSavingTimeMode((int)value.Value);
                    return NewResponse("TssSetDaylightSavingTimeMode", response);
                }
                case CommandType.TssGetDaylightSavingTimeMode:
                {
                    var response = snmpClient.GetDaylightSavingTimeMode();
                    return NewResponse("TssGetDaylightSavingTimeMode", response);
                }
                // An unhandled command type does not throw. It returns the default tuple, which is
                // the status enum's zero value paired with a null response, so callers have to
                // cope with a null Parameter.
                default:
                    return default;
            }
        }
    }
}
