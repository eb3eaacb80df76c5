using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Rest.Model
{
    /// <summary>The body that OmniaServerRestClient posts: the alarms of one asset.</summary>
    public class AlarmPost
    {
        public string Asset { get; set; }

        public AssetType Type { get; set; }

        /// <summary>
        /// Property names become the JSON field names when Newtonsoft serializes them.
        /// </summary>
        public List<Alarm> Alarms { get; set; }
    }
}
