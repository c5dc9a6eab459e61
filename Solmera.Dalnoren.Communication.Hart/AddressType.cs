namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// The address type bit of a hart start delimiter.
    /// </summary>
    public enum AddressType : byte
    {
        /// <summary>
        /// Byte values match the address type bit of the start delimiter.
        /// </summary>
        Polling = 0,
        Uniquie = 1
    }
}
