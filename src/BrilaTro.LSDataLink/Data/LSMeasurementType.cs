namespace BrilaTro.LSDataLink.Data
{
    /// <summary>
    /// Kind of a reading, bits 4 and 5 of a record's flag byte.
    /// </summary>
    public enum LSMeasurementType
    {
        Blood = 0,
        Step = 1,
        Control = 2,
        Reserved = 3
    }
}
