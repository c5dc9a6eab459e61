namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// The physical layer type bits of a hart start delimiter.
    /// </summary>
    public enum PhysicalLayerType : byte
    {
        /// <summary>
        /// Byte values match the physical layer bits of the delimiter.
        /// </summary>
        Asynch = 0,
        Synch = 1
    }
}
