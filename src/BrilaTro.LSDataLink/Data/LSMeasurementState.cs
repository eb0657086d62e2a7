namespace BrilaTro.LSDataLink.Data
{
    /// <summary>
    /// State of a reading, bits 0 to 3 of a record's flag byte.
    /// </summary>
    public enum LSMeasurementState
    {
        Valid = 0,
        BelowRange = 1,
        AboveRange = 2,
        Error = 3
    }
}
