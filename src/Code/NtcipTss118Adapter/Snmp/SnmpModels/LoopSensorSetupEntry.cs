using Lextm.SharpSnmpLib.Pipeline;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.AbstractSnmpObjects;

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
