// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (new ProgressInfo(10), new ProgressInfo(100)).

namespace Fdi
{
    /// <summary>
    /// One progress report.
    /// </summary>
    public class ProgressInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressInfo"/> class.
        /// </summary>
        /// <param name="percent">Progress in percent (0 to 100).</param>
        public ProgressInfo(int percent)
        {
            this.Percent = percent;
        }

        /// <summary>
        /// Gets the progress in percent.
        /// </summary>
        public int Percent { get; }
    }
}
