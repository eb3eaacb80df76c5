using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    /// <summary>
    /// Alignment task settings; unlike its read-only siblings, TestAssetID here also has a setter,
    /// so callers may replace the array.
    /// </summary>
    public interface IAssetsAlignmentTaskConfig
    {
        bool Enabled { get; }

        TimerOptions Timer { get; }

        /// <summary>
        /// Where are Assets posted
        /// </summary>
        string OutComingQueue { get; }

        /// <summary>
        /// Name of my SubSystem
        /// </summary>
        string SystemUid { get; }

        /// <summary>
        /// Type of Detector
        /// </summary>
        int DetectorTypeId { get; }

        /// <summary>
        /// Array of assetID which are automatically aligned
        /// </summary>
        int[] TestAssetID { get; set; }
    }
}
