using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Holds all settings for the __complete__ Proof-Test module.
    /// </summary>
    internal class ProofTestTool : IUipTool
    {
        internal PtType PtType;
        internal ProofTestTool(IEnumerable<SummaryEntryBase> testResults, PtType ptType)
        {
            // Only SummaryEntryItem entries are kept and other SummaryEntryBase types are dropped.
            // The result is copied into a list once, so reading TestResults never re-runs the
            // source sequence.
            TestResults = testResults.OfType<SummaryEntryItem>().ToList();
            PtType = ptType;
        }

        internal IEnumerable<SummaryEntryItem> TestResults { get; }

        /// <summary>
        /// Implements the <see cref="IUipTool"/> interface.
        /// </summary>
        /// <param name="uipTools"></param>
        public void Init(UipTools uipTools)
        {
        }

        /// <summary>
        /// Dispose - very important to implement this, when tool is registered with minimum ScopeType = Procedure
        /// </summary>
        public void Dispose()
        {
        }
    }
}
