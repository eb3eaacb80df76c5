/*
 * Holds five integer image settings keyed by an image zone number, as plain settable properties
 * with no behaviour.
 */
using Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Snmp.SnmpModels
{
    public class ImageData
    {
        public int ImageZoneNumber { get; set; }
        public int ImageType { get; set; }
        public int ImageOverlayType { get; set; }
        public int ImageFormat { get; set; }
        public int ImageQuality { get; set; }
    }
}
