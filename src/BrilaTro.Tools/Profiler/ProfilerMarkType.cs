namespace BrilaTro.Tools.Profiler
{
    /// <summary>
    /// Different types of profiler marks
    /// </summary>
    public enum ProfilerMarkType
    {
        /// <summary>
        /// Default type
        /// </summary>
        Default = 0,
        /// <summary>
        /// Start of the profiled section
        /// </summary>
        Start = 1,
        /// <summary>
        /// End of the profiled section
        /// </summary>
        Stop = 2,
    }
}
