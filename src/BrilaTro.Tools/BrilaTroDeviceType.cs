namespace BrilaTro.Tools
{
    public enum BrilaTroDeviceType
    {
        /// <summary>
        /// Internal is the zero value, so an unset type reads as Internal.
        /// </summary>
        Internal = 0,
        LactateScout = 1,
        LactateScoutPlus = 2,
        LactateScoutBT = 3,
        GlucoLine = 4,
        LactateScoutBT5V = 5,
        ObsteCare = 6,
        /// <summary>
        /// Meter types of the data link: the type digit of a meter's ID selects LACTATESCAN (7) or
        /// LAB_SENSOR (8), the two types whose readings are downloaded.
        /// </summary>
        LACTATESCAN = 7,
        LAB_SENSOR = 8,
        PRO = 9,
        SensorDevice = 10,
        Undefined = 11,
        SLMobileNode = 12,
        SLCricNode = 13,
        SLLabNode = 14,
        SLAsis = 15,
        SLSolarNode = 16
    }
}
