namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The life cycle state of a UIP as the FDI host drives it.
    /// </summary>
    public enum UipState
    {
        /// <summary>
        /// Created, Init not called yet.
        /// </summary>
        Uninitialized = 0,

        /// <summary>
        /// Init has run; the UIP is shown and working.
        /// </summary>
        Initialized,

        /// <summary>
        /// The UIP has been closed.
        /// </summary>
        Closed
    }
}
