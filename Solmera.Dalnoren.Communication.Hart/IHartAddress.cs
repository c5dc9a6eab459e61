namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Represents a hart address (short polling address or long unique address).
    /// </summary>
    public interface IHartAddress
    {
        /// <summary>
        /// Gets or sets burst flag.
        /// </summary>
        bool BurstFlag { get; set; }

        /// <summary>
        /// Gets or sets master address.
        /// </summary>
        MasterAddress MasterAddress { get; set; }

        /// <summary>
        /// Returns byte of the address specified by index.
        /// </summary>
        byte this[int index] { get; }

        /// <summary>
        /// Builds the complete address in a byte array.
        /// </summary>
        byte[] ToByteArray();

        /// <summary>
        /// Sets the next byte of the address (reads the address).
        /// </summary>
        void SetNextByte(byte nextByte);

        /// <summary>
        /// Checks if provided address is equal to this instance.
        /// </summary>
        bool IsTheSame(IHartAddress address);
    }
}
