namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Data model of the Overview pages that show all variables of a Foundation Fieldbus device (AllVariables,
    /// PrimaryVariables): besides the variables, the mode of the resource and transducer blocks. The tank shows
    /// the range from the tank bottom to the reference height.
    /// </summary>
    public class AllVariablesFieldbusViewModel : AllVariablesViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Bit of the actual block mode that means "out of service".
        /// </summary>
        private const uint OutOfServiceMask = 8;

        /// <summary>
        /// Each setter goes through Listen with OnBlockModeChanged, so replacing a parameter also
        /// changes which parameter drives IsOutOfService.
        /// </summary>
        private IParameterViewModel rbBlockModeParameter;
        private IParameterViewModel mtbBlockModeParameter;
        private IParameterViewModel rtbBlockModeParameter;
        private bool isOutOfService;
        private bool disposed;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="AllVariablesFieldbusViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="pageName">The internal name of the page.</param>
        public AllVariablesFieldbusViewModel(UipUiTools uipTools, IPage parentPage, string pageName)
            : base(uipTools, parentPage, pageName)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the resource, measurement and transducer blocks are all out of service.
        /// </summary>
        public bool IsOutOfService
        {
            get { return this.isOutOfService; }
            private set { this.Set(nameof(this.IsOutOfService), ref this.isOutOfService, value); }
        }

        /// <summary>
        /// Gets the actual mode parameter of the resource block.
        /// </summary>
        public IParameterViewModel RbBlockModeParameter
        {
            get { return this.rbBlockModeParameter; }
            internal set { this.Listen(ref this.rbBlockModeParameter, value, this.OnBlockModeChanged); }
        }

        /// <summary>
        /// Gets the actual mode parameter of the measurement transducer block.
        /// </summary>
        public IParameterViewModel MtbBlockModeParameter
        {
            get { return this.mtbBlockModeParameter; }
            internal set { this.Listen(ref this.mtbBlockModeParameter, value, this.OnBlockModeChanged); }
        }

        /// <summary>
        /// Gets the actual mode parameter of the radar transducer block.
        /// </summary>
        public IParameterViewModel RtbBlockModeParameter
        {
            get { return this.rtbBlockModeParameter; }
            internal set { this.Listen(ref this.rtbBlockModeParameter, value, this.OnBlockModeChanged); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the parameters the page subscribes: the variables and the block modes.
        /// </summary>
        /// <returns>The parameters; null entries are skipped.</returns>
        protected override IEnumerable<IParameterViewModel> GetSubscribedParameters()
        {
            foreach (IParameterViewModel parameter in base.GetSubscribedParameters())
            {
                yield return parameter;
            }

            // These may be null before they are set and after Dispose. The caller skips null
            // entries.
            yield return this.RbBlockModeParameter;
            yield return this.MtbBlockModeParameter;
            yield return this.RtbBlockModeParameter;
        }

        /// <summary>
        /// Updates the range: 0 to the reference height.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            if (this.disposed)
            {
                return;
            }

            this.Range0 = 0d;
            // When the reference height is missing or not a float, the upper end is 0, which gives
            // an empty range.
            this.Range100 = this.ReferenceHeightParameter?.ValidatedDisplayValueConverted is float high ? high : 0d;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                // Cleared through the setters while disposed is still false.
                this.RbBlockModeParameter = null;
                this.MtbBlockModeParameter = null;
                this.RtbBlockModeParameter = null;
            }

            // Set even when disposing is false, so handlers and range updates stop after any
            // dispose call.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when a block mode has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnBlockModeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != nameof(IParameterViewModel.DisplayValue))
            {
                return;
            }

            // All three modes must parse as numbers. If any is missing or not numeric,
            // IsOutOfService keeps its last value.
            if (uint.TryParse(this.RbBlockModeParameter?.DisplayValue, out uint actualRb)
                && uint.TryParse(this.MtbBlockModeParameter?.DisplayValue, out uint actualMtb)
                && uint.TryParse(this.RtbBlockModeParameter?.DisplayValue, out uint actualRtb))
            {
                // Only the mask bit is tested. For example, 24 (binary 11000) has it and 16 does
                // not. The page counts as out of service only if all three blocks have it.
                this.IsOutOfService = (actualRb & OutOfServiceMask) == OutOfServiceMask
                    && (actualMtb & OutOfServiceMask) == OutOfServiceMask
                    && (actualRtb & OutOfServiceMask) == OutOfServiceMask;
            }
        }

        #endregion
    }
}
