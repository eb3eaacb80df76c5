/*
 * Holds one numbered output's configuration: its sensor zone and failsafe and arming modes as
 * integers, with mode status, label and arming enables kept as raw byte arrays.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class OutputConfigurationEntry
    {
        public int OutputNumber { get; set; }
        public int OutputSensorZoneNumber { get; set; }
        public int OutputFailsafeMode { get; set; }
        public byte[] OutputModeStatus { get; set; }
        public byte[] OutputLabel { get; set; }
        public byte[] OutputArmingEnables { get; set; }
        public int OutputArmingMode { get; set; }
    }
}
