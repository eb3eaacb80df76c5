/*
 * Holds one sensor zone's output conditioning settings: output mode, maximum presence time, delay
 * and extend times with their modes, and a sequenced flag, all as integers. The delay and extend
 * enables are kept as raw byte arrays whose layout this class does not interpret.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class OutputConditioningEntry
    {
        public int SensorZoneNumber { get; set; }
        public int SensorZoneOutputMode { get; set; }
        public int SensorZoneMaxPresenceTime { get; set; }
        public int SensorZoneOutputDelayTime { get; set; }
        public int SensorZoneOutputDelayMode { get; set; }
        public byte[] SensorZoneOutputDelayEnables { get; set; }
        public int SensorZoneOutputExtendTime { get; set; }
        public int SensorZoneOutputExtendMode { get; set; }
        public byte[] SensorZoneOutputExtendEnables { get; set; }
        public int SensorZoneOutputSequenced { get; set; }
    }
}
