namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Where a parameter lives: in the device or only in the UIP.
    /// </summary>
    public enum ParameterClass
    {
        /// <summary>
        /// Device is 0 and Local is 1. Every other name is an alias of one of them. A switch can
        /// list only Device and Local, and ToString may give any alias.
        /// </summary>
        Device,
        Local,

        /// <summary>
        /// A setting the page keeps itself, not read from the device (same as <see cref="Local"/>).
        /// </summary>
        Configuration = Local,

        /// <summary>
        /// A value the page keeps itself within its own limits, not read from the device (same as <see cref="Local"/>).
        /// </summary>
        Limited = Local,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Device"/>.
        /// </summary>
        DeviceClass = Device,

        /// <summary>
        /// The class of the values a proof test page computes beside the device's: same as <see cref="Device"/>.
        /// </summary>
        Class3 = Device,

        /// <summary>
        /// A value the user enters on the page: same as <see cref="Local"/>.
        /// </summary>
        ReadWrite = Local,

        /// <summary>
        /// A setting of the page's run (such as the registers to read): same as <see cref="Local"/>.
        /// </summary>
        Run = Local
    }
}
