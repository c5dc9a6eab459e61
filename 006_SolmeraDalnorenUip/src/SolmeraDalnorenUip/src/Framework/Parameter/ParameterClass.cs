namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Where a parameter lives: in the device or only in the UIP.
    /// </summary>
    public enum ParameterClass
    {
        Device,
        Local,

        /// <summary>
        /// A setting the page keeps itself, not read from the device (same as <see cref="Local"/>).
        /// </summary>
        Configuration = Local,

        /// <summary>
        /// A value the page keeps itself within its own limits, not read from the device (same as <see cref="Local"/>).
        /// </summary>
        Limited = Local
    }
}
