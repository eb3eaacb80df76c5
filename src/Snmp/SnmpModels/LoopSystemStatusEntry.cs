/*
 * Holds one sensor zone's loop status readings: inductance, frequency and their changes as
 * integers, a fault count, and a fault history kept as raw bytes.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class LoopSystemStatusEntry
    {
        public int SensorZoneNumber { get; set; }
        public int ZoneInductance { get; set; }
        public int ZoneFrequency { get; set; }
        public int ZoneInductanceChange { get; set; }
        public int ZonePercentInductanceChange { get; set; }
        public byte[] ZoneFaultHistory { get; set; }
        public int ZoneFaultCount { get; set; }
    }
}
