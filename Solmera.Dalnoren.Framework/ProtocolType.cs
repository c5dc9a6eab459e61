namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The field bus protocol of a device.
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// UnSpecified is 0, the value before any device is known. NotConnected, Invalid and
        /// Unspecified are the same value, so none of them can be told apart.
        /// </summary>
        UnSpecified,
        Hart,
        /// <summary>
        /// Fieldbus is 2, and the other protocols are pinned from 100 up, so values added here stay
        /// clear of them. ProtocolTypeProvider names only Hart and Fieldbus.
        /// </summary>
        Fieldbus,

        /// <summary>
        /// No device connected (the status bar before a device is): same as <see cref="UnSpecified"/>.
        /// </summary>
        NotConnected = UnSpecified,

        /// <summary>
        /// No protocol known yet (the status bar's start value): same as <see cref="UnSpecified"/>.
        /// </summary>
        Invalid = UnSpecified,

        /// <summary>
        /// Foundation Fieldbus: same as <see cref="Fieldbus"/>.
        /// </summary>
        FF = Fieldbus,

        /// <summary>
        /// HART: same as <see cref="Hart"/>.
        /// </summary>
        HART = Hart,

        /// <summary>
        /// Foundation Fieldbus: same as <see cref="Fieldbus"/>.
        /// </summary>
        FOUNDATION_FIELDBUS = Fieldbus,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="UnSpecified"/>.
        /// </summary>
        Unspecified = UnSpecified,

        /// <summary>
        /// Foundation Fieldbus: same as <see cref="Fieldbus"/>.
        /// </summary>
        Foundation = Fieldbus,

        /// <summary>
        /// Foundation Fieldbus (the GARTAREX Fieldbus device, whose unit parameters sit in its transducer block): same as <see cref="Fieldbus"/>.
        /// </summary>
        HartFoundationFieldbus = Fieldbus,

        /// <summary>
        /// PROFIBUS, a protocol of other products: no UIP here speaks it, so the branches of the pages for it never run.
        /// </summary>
        Profibus = 100,

        /// <summary>
        /// The RNIM interface of other products: no UIP here speaks it, so the branches of the pages for it never run.
        /// </summary>
        RNim = 101,

        /// <summary>
        /// The FlexLevel product line of other products: no UIP here is one, so the branches of the pages for it never run.
        /// </summary>
        FlexLevel = 102
    }
}
