/*
 * Read-only settings for a command-response task: which SourceTask it serves, an enable switch,
 * input and output queues, and two timer intervals.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Data.Models;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    public interface ICommandResponseTaskConfig
    {
        SourceTask Source { get; }

        bool Enabled { get; }

        string IncomingQueue { get; }
        
        string OutcomingQueue { get; }

        int RecoveryTimerInterval { get; }

        int StoreTimerInterval { get; }
    }
}
