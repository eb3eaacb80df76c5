/*
 * Exposes a retry limit and the name of an alarm queue.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    public interface ICircuitBreakerConfiguration
    {
        int MaxNumberOfTries { get; }

        string AlarmQueue { get; }
    }
}
