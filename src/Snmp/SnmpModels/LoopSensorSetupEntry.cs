/*
 * Holds one sensor zone's loop setup: an integer sensitivity mode and loop layout, with
 * sensitivity and frequency range kept as raw byte arrays.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class LoopSensorSetupEntry
    {
        public int SensorZoneNumber { get; set; }
        public int ZoneSensitivityMode { get; set; }
        public byte[] ZoneSensitivity { get; set; }
        public byte[] ZoneFrequencyRange { get; set; }
        public int SensorZoneLoopLayout { get; set; }
    }
}
