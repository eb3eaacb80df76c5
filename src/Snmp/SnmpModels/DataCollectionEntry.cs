/*
 * Holds one sensor zone's collected readings: an unsigned end time and integer volume, occupancy,
 * speed and zone status, with no logic of its own.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class DataCollectionEntry
    {
        public int SensorZoneNumber { get; set; }
        public uint EndTime { get; set; }
        public int VolumeData { get; set; }
        public int PercentOccupancy { get; set; }
        public int SpeedData { get; set; }
        public int ZoneStatus { get; set; }
    }
}
