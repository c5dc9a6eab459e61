// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (progress.Invoke(new ProgressInfo(10))).

namespace Fdi
{
    /// <summary>
    /// Receives progress reports of a long operation of the UIP.
    /// </summary>
    /// <param name="progressInfo">The progress.</param>
    public delegate void ProgressCallback(ProgressInfo progressInfo);
}
