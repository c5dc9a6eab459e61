using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Категории пиков по их классификации (коду, который сообщает устройство): поверхность и подавленные ложные эхо.
    /// </summary>
    public class PeakCategories
    {
        /// <summary>
        /// Классификация пика поверхности (Surface).
        /// </summary>
        private const uint SurfaceClassification = 2;

        /// <summary>
        /// Классификация подавленного ложного эхо (FalseEcho).
        /// </summary>
        private const uint FalseEchoClassification = 3;

        /// <summary>
        /// Классификации, означающие пик поверхности.
        /// </summary>
        private readonly List<uint> surfaceClassifications = new List<uint> { SurfaceClassification };
        /// <summary>
        /// Returns the list itself, not a copy, so adding a code changes every check made against
        /// this instance.
        /// </summary>
        public List<uint> SurfaceClassifications => this.surfaceClassifications;

        /// <summary>
        /// Классификации, означающие уже подавленный пик (ложное эхо).
        /// </summary>
        private readonly List<uint> suppressedClassifications = new List<uint> { FalseEchoClassification };
        /// <summary>
        /// Same shared list; Peaks draws peaks with these codes grey unless they also carry a
        /// surface code.
        /// </summary>
        public List<uint> SuppressedClassifications => this.suppressedClassifications;
    }
}
