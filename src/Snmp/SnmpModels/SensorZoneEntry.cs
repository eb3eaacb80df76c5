namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    /// <summary>A sensor zone of the unit: its code and sample period, and the uid of its detector asset.</summary>
    public class SensorZoneEntry
    {
        /// <summary>
        /// Matched against a detector asset's Code after that Code is parsed as an int.
        /// </summary>
        public int Code { get; set; }

        public int Period { get; set; }

        public string Uid { get; set; }
    }
}
