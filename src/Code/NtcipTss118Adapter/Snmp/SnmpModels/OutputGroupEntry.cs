using Lextm.SharpSnmpLib.Pipeline;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.AbstractSnmpObjects;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class OutputGroupEntry
    {
        public int OutputGroupNumber { get; set; }
        public byte[] OutputGroupOutputState { get; set; }
    }
}
