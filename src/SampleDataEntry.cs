namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
    /// <summary>One row of a sensor zone's sample table, for one zone class.</summary>
    public class SampleDataEntry
    {
        /// <summary>Values of <see cref="Status"/>.</summary>
        public static class DataQuality
        {
            public const int LOW = 1;
            public const int MEDIUM = 2;
            public const int HIGH = 3;
            public const int NO_SIGNAL = 4;
            public const int ERROR = 5;
        }

        public int Detector { get; set; }

        public int Sample { get; set; }

        public int ZoneClass { get; set; }

        public int Sequence { get; set; }

        /// <summary>Unix time in seconds.</summary>
        public int EndTime { get; set; }

        /// <summary>Vehicles; -1 for no value.</summary>
        public int Volume { get; set; }

        /// <summary>Tenths of percent; -1 for no value.</summary>
        public int Occupancy { get; set; }

        /// <summary>Tenths of km/h; -1 for no value.</summary>
        public int Speed { get; set; }

        /// <summary>
        /// Holds one of the DataQuality constants. The conversions to samples never read it; only
        /// the three measured values use -1.
        /// </summary>
        public int Status { get; set; }
    }
}
