/*
 * Holds one sensor zone's loop output settings: integer mode, presence, delay and extend times,
 * with the delay and extend enables kept as raw byte arrays.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class LoopOutputConditioningEntry
    {
        public int SensorZoneNumber { get; set; }
        public int ZoneOutputMode { get; set; }
        public int ZoneMaxPresenceTime { get; set; }
        public int ZoneOutputDelayTime { get; set; }
        public int ZoneOutputExtendTime { get; set; }
        public byte[] ZoneOutputExtendEnable { get; set; }
        public byte[] ZoneOutputDelayEnable { get; set; }
    }
}
