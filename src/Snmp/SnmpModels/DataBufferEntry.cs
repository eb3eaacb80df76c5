/*
 * Holds one sensor zone's buffered readings as settable properties: an unsigned end time and
 * integer volume, occupancy, speed and status values.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class DataBufferEntry
    {
        public int SensorZoneNumber { get; set; }
        public uint EndTimeBuffer { get; set; }
        public int VolumeDataBuffer { get; set; }
        public int PercentOccupancyBuffer { get; set; }
        public int SpeedDataBuffer { get; set; }
        public int ZoneStatusBuffer { get; set; }
    }
}
