namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// The values of the Fieldbus resource block's write lock ("RB.WRITE_LOCK"), the software write protection of
    /// the R5408 Fieldbus device.
    /// </summary>
    public enum R5408WriteLockValue : uint
    {
        /// <summary>
        /// Writing is allowed.
        /// </summary>
        Unlocked = 1,

        /// <summary>
        /// Writing is locked (write protected).
        /// </summary>
        Locked = 2
    }
}
