namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The transmitter head the device picture (<see cref="DeviceControl" />) draws, chosen by the page that shows it.
    /// </summary>
    public enum DeviceControlTransmitterHeadType
    {
        /// <summary>
        /// Standard transmitter head.
        /// </summary>
        TransmitterHead = 0,

        /// <summary>
        /// Transmitter head of non-magnetic housing.
        /// </summary>
        NonMagneticTransmitterHead,

        /// <summary>
        /// Guided wave radar transmitter head.
        /// </summary>
        GWRTransmitter,

        /// <summary>
        /// Guided wave radar transmitter head (short name).
        /// </summary>
        Gwr = GWRTransmitter,

        /// <summary>
        /// Transmitter head of the Foundation Fieldbus device.
        /// </summary>
        Fieldbus,

        /// <summary>
        /// Two-wire transmitter head.
        /// </summary>
        TwoWire,

        /// <summary>
        /// Two-wire transmitter head (short name).
        /// </summary>
        TW = TwoWire,

        /// <summary>
        /// Large picture of the transmitter head.
        /// </summary>
        Large,

        /// <summary>
        /// Small picture of the transmitter head.
        /// </summary>
        Small,

        /// <summary>
        /// Medium-size picture of the transmitter head.
        /// </summary>
        Average,

        /// <summary>
        /// Transmitter head drawn with its seal and antenna as one device.
        /// </summary>
        Combined,

        /// <summary>
        /// Transmitter head drawn rotated (level measurement view).
        /// </summary>
        RotatedLm,

        /// <summary>
        /// Transmitter head of the RTT15 housing.
        /// </summary>
        Rtt15,

        /// <summary>
        /// Transmitter head of the R5 model.
        /// </summary>
        ModelR5,

        /// <summary>
        /// Transmitter head of housing type 1.
        /// </summary>
        Type1,

        /// <summary>
        /// Transmitter head with push buttons.
        /// </summary>
        WithPush,

        /// <summary>
        /// Transmitter head for a tab page picture.
        /// </summary>
        Tab,

        /// <summary>
        /// Transmitter head for a printed report (plain colours).
        /// </summary>
        Report,

        /// <summary>
        /// Transmitter head as shown in the user interface.
        /// </summary>
        UI_type,
    }
}
