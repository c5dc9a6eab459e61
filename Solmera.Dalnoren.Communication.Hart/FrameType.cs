namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// The frame type bits of a hart start delimiter.
    /// </summary>
    public enum FrameType : byte
    {
        /// <summary>
        /// ToHartCommand treats Back and Ack as responses, anything else as a request.
        /// </summary>
        Back = 1,
        Stx = 2,
        Ack = 6
    }
}
