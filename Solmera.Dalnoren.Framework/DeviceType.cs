namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The Solmera device types the UIPs serve.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Not a known device type.
        /// </summary>
        Unspecified,

        /// <summary>
        /// The GARTAREX radar level transmitter (R5408), HART and Foundation Fieldbus.
        /// </summary>
        GARTAREX,

        /// <summary>
        /// The FENVANOR (R3408), HART.
        /// </summary>
        FENVANOR,

        /// <summary>
        /// Same as <see cref="GARTAREX"/> (its Pelvato 5408 name).
        /// </summary>
        Pelvato5408 = GARTAREX,

        /// <summary>
        /// Same as <see cref="FENVANOR"/> (the device of the Main part).
        /// </summary>
        Main = FENVANOR
    }
}
