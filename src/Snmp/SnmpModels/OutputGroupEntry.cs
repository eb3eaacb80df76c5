/*
 * Pairs an output group number with that group's output state as raw bytes.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class OutputGroupEntry
    {
        public int OutputGroupNumber { get; set; }
        public byte[] OutputGroupOutputState { get; set; }
    }
}
