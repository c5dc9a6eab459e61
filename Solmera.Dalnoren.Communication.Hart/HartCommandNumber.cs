namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Hart command numbers with a special meaning in the frame.
    /// </summary>
    public enum HartCommandNumber : byte
    {
        /// <summary>
        /// With this number, the real command number travels in the data bytes.
        /// </summary>
        ExpandedHartCommand = 31
    }
}
