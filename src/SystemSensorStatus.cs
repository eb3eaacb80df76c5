namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter
{
    /// <summary>The sensor's system status: NTCIP 1209's numbering, and NotReachable when it did not answer.</summary>
    public enum SystemSensorStatus
    {
        /// <summary>
        /// 0 is also the enum's default, so an unset status reads as NotReachable.
        /// </summary>
        NotReachable = 0,
        Other = 1,
        Ok = 2,
        Initializing = 3,
        PendingConfigurationChange = 4,
        ValidatingPendingConfiguration = 5,
        DiagStart = 6,
        DiagOn = 7,
        DiagComplete = 8,
        DiagError = 9,
        ActiveConfigError = 10,
        PendingConfigError = 11,
    }
}
