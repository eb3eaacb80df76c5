/*
 * Read-only settings for a collection task: enable switch, timer, separate live and offline output
 * queues, recovery interval and test asset IDs.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    public interface ICollectDataFromTssTaskConfig
    {
        bool Enabled { get; }

        TimerOptions Timer { get; }

        string OutcomingQueueLive { get; }

        string OutcomingQueueOffline { get; }

        int RecoveryTimerInterval { get; }

        int[] TestAssetID { get; }

        bool UseServerTime { get; }
    }
}
