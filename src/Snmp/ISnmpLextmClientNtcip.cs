using Braroro.Elvovia.TC.Libs.Abstractions.Lextm.SharpSnmpLib.SnmpClient;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp
{
    /// <summary>The SNMP client of an NTCIP 1209 detection unit.</summary>
    public interface ISnmpLextmClientNtcip : ISnmpClientLextm
    {
    }
}
