/*
 * Turns a SystemSensorStatus into readable text and into an up-or-down verdict. Both mappings are
 * plain switch statements with no shared state, so they can be called in any order.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
    internal static class SystemSensorStatusExtensions
    {
        /// <summary>
        /// Ok, DiagStart, DiagOn and DiagComplete have no case here and fall through to the
        /// default, so callers must handle a null description for those statuses.
        /// </summary>
        public static string GetDescription(this SystemSensorStatus status)
        {
            switch (status)
            {
                case SystemSensorStatus.NotReachable:
                    return "TSS not reachable";
                case SystemSensorStatus.Other:
                    return "TSS is not operating normally";
                case SystemSensorStatus.Initializing:
                    return "TSS is initializing";
                case SystemSensorStatus.PendingConfigurationChange:
                    return "TSS is in pending configuration change phase";
                case SystemSensorStatus.ValidatingPendingConfiguration:
                    return "TSS is in validating pending configuration phase";
                case SystemSensorStatus.DiagError:
                    return "TSS hardware malfunction has been identified";
                case SystemSensorStatus.ActiveConfigError:
                    return "Active configuration file contains errors";
                case SystemSensorStatus.PendingConfigError:
                    return "Pending configuration file contains errors";
                // Any status without a message, listed or not, yields null rather than an empty
                // string.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reports down for an unreachable sensor, a diagnostic error and errors in either
        /// configuration file. Every other named status counts as up, including Other and the
        /// initializing, configuration and diagnostic phases.
        /// </summary>
        public static bool IsUp(this SystemSensorStatus status)
        {
            switch (status)
            {
                case SystemSensorStatus.NotReachable:
                case SystemSensorStatus.DiagError:
                case SystemSensorStatus.ActiveConfigError:
                case SystemSensorStatus.PendingConfigError:
                    return false;
                case SystemSensorStatus.Other:
                case SystemSensorStatus.Ok:
                case SystemSensorStatus.Initializing:
                case SystemSensorStatus.PendingConfigurationChange:                    
                case SystemSensorStatus.ValidatingPendingConfiguration:                    
                case SystemSensorStatus.DiagStart:                    
                case SystemSensorStatus.DiagOn:
                case SystemSensorStatus.DiagComplete:                    
                    return true;
                // A value outside the listed cases, such as an integer cast to the enum, is
                // treated as down.
                default:
                    return false;
            }
        }
    }
}
