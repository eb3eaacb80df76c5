/*
 * Two source-task kinds, numbered 0 and 1 by declaration order.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models
{
    public enum SourceTask
    {
        TaskConfigurator,
        TaskCommand
    }
}
