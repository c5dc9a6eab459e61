using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// UIP tool for passing SMV results to the print page.
    /// </summary>
    internal class SmvResultsTool : IUipTool
    {
        /// <summary>
        /// Makes an instance of the SmvResultsTool utility class.
        /// </summary>
        /// <param name="record">The results record; can be null</param>
        /// <param name="testResults">The test results - may include re-test results</param>
        internal SmvResultsTool(SmartMeterVerificationRecord record,
                                IEnumerable<SummaryEntryBase> testResults)
        {
            Record = record;
            // Only SummaryEntryItem entries are kept and other SummaryEntryBase types are dropped.
            // The list is built once, so later changes to testResults are not seen. OfType throws
            // if testResults is null.
            TestResults = testResults.OfType<SummaryEntryItem>().ToList();
        }

        /// <summary>
        /// Gets the record containing both test results
        /// and final readings.
        /// </summary>
        internal SmartMeterVerificationRecord Record { get; }

        /// <summary>
        /// Gets the test results - may include re-test results.
        /// </summary>
        internal IEnumerable<SummaryEntryItem> TestResults { get; }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        /// <inheritdoc />
        public void Init(UipTools uipTools)
        {
        }
    }
}
