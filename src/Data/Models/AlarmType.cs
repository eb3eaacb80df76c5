/*
 * Enumerates three alarm kinds, which take the default values 0, 1 and 2.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models
{
    public enum AlarmType
    {
        Diagnostic,
        CollectMeasures,
        AlignAsset
    }
}
