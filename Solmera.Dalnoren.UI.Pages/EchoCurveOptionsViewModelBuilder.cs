namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Builder class for creating a view-model for the echo curve options page; each step offers one option.
    /// </summary>
    public class EchoCurveOptionsViewModelBuilder : PageBuilder<EchoCurveOptionsViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EchoCurveOptionsViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        public EchoCurveOptionsViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The page view model is created up front; each step below only adds parameters to it
            // and makes one option visible.
            this.Product = new EchoCurveOptionsViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Offers the distance range of the chart.
        /// </summary>
        /// <param name="fromParameter">The local parameter of the range start.</param>
        /// <param name="toParameter">The local parameter of the range end.</param>
        /// <param name="useDefaultParameter">The local parameter that tells whether the default range is used.</param>
        /// <param name="referenceHeightParameter">The reference height parameter.</param>
        /// <param name="referenceOffsetParameter">The reference offset parameter.</param>
        /// <param name="bottomOffsetParameter">The bottom offset parameter.</param>
        /// <returns>Builder instance.</returns>
        public EchoCurveOptionsViewModelBuilder Range(string fromParameter, string toParameter, string useDefaultParameter, string referenceHeightParameter, string referenceOffsetParameter, string bottomOffsetParameter)
        {
            // Range start and end both accept -1000 to 1000 with default 0; the end gets its own
            // validation object built from this one rather than sharing the instance.
            var lengthValidation = new ValueParameterValidation<float>(-1000.0f, 1000.0f, 0.0f);
            this.Product.DistanceRangeFromParameter = this.Product.AddLocalParameter(fromParameter, ParameterType.Float, lengthValidation, 0.0f);
            this.Product.DistanceRangeToParameter = this.Product.AddLocalParameter(toParameter, ParameterType.Float, new ValueParameterValidation<float>(lengthValidation), 0.0f);
            // Stored as an unsigned 0/1 flag with default 1, so the default range is in use until
            // the user changes it.
            this.Product.UseDefaultDistanceRangeParameter = this.Product.AddLocalParameter(useDefaultParameter, ParameterType.UnsignedInteger, new ValueParameterValidation<uint>(0u, 1u, 1u), 1u);

            // Unlike the three local parameters above, these are added to the page's parameter set
            // with read handling, so their values come from the device.
            this.Product.ReferenceHeightParameter = this.Product.Parameters.AddParameter(referenceHeightParameter, ParameterHandling.Read);
            this.Product.ReferenceOffsetParameter = this.Product.Parameters.AddParameter(referenceOffsetParameter, ParameterHandling.Read);
            this.Product.BottomOffsetParameter = this.Product.Parameters.AddParameter(bottomOffsetParameter, ParameterHandling.Read);

            // Range has no effect on the page until this flag is set; the builder is returned so
            // steps can be chained.
            this.Product.IsRangeVisible = true;
            return this;
        }

        /// <summary>
        /// Offers the table of the suppressed echoes.
        /// </summary>
        /// <returns>Builder instance.</returns>
        public EchoCurveOptionsViewModelBuilder FalseEchoSuppression()
        {
            // Takes no parameters; it only makes the suppressed echo table visible.
            this.Product.IsFalseEchoSuppressionVisible = true;
            return this;
        }

        /// <summary>
        /// Offers the resolution of the history timeline (in hours shown at once).
        /// </summary>
        /// <param name="timelineResolutionParameter">The local parameter of the resolution.</param>
        /// <returns>Builder instance.</returns>
        public EchoCurveOptionsViewModelBuilder TimelineResolution(string timelineResolutionParameter)
        {
            // Hours shown at once, from 0.1 to 720 (30 days), default 3.
            this.Product.TimelineResolutionParameter = this.Product.AddLocalParameter(timelineResolutionParameter, ParameterType.Float, new ValueParameterValidation<float>(0.1f, 720.0f, 3.0f), 3.0f);
            this.Product.IsTimelineResolutionVisible = true;
            return this;
        }

        /// <summary>
        /// Offers the playback speed of a history database.
        /// </summary>
        /// <returns>Builder instance.</returns>
        public EchoCurveOptionsViewModelBuilder PlaybackSpeed()
        {
            this.Product.IsPlaybackSpeedVisible = true;
            return this;
        }

        /// <summary>
        /// Offers to show the curve also above the reference point.
        /// </summary>
        /// <returns>Builder instance.</returns>
        public EchoCurveOptionsViewModelBuilder ShowExtendedEchoCurve()
        {
            this.Product.IsShowExtendedEchoCurveVisible = true;
            return this;
        }
    }
}
