namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The antenna the device picture (<see cref="DeviceControl" />) draws below the seal.
    /// </summary>
    public enum DeviceControlAntennaType
    {
        /// <summary>
        /// Antenna type not known: drawn as a plain horn.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Antenna type not determined from the device (no antenna drawn).
        /// </summary>
        Undetermined,

        /// <summary>
        /// Horn (cone) antenna.
        /// </summary>
        HornAntenna,

        /// <summary>
        /// Heavy duty antenna with threaded extension.
        /// </summary>
        ThreadedHeavyDuty,

        /// <summary>
        /// Standard horn antenna on a block.
        /// </summary>
        StandardHornBlock,

        /// <summary>
        /// Nozzle mounted (rod) antenna.
        /// </summary>
        NozzleMounted,

        /// <summary>
        /// Blind horn retrofit antenna, 39.37 x 36.9.
        /// </summary>
        BlindHornRetroFit39_37x36_9,

        /// <summary>
        /// Flanged antenna with Arlon Duroid window.
        /// </summary>
        FlangedArleDuroid,

        /// <summary>
        /// Horn antenna with extension, 8.3 x 6.1.
        /// </summary>
        IsoflexPopeHornExtension8_3x6_1,

        /// <summary>
        /// High temperature antenna with Viton seal.
        /// </summary>
        HighTemperatureVitonODxy,
    }
}
