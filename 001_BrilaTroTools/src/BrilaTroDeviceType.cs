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
        ObsteCare = 6
    }
}
