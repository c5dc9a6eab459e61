namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A <see cref="DeviceSetupUnitsViewModel" /> which provides support for the
    /// <see cref="DeviceSetupUnitsView" /> page.
    /// </summary>
    public class DeviceSetupUnitsViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupUnitsViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The uipTools object created by <see cref="UipAppBase.PerformInit(string, bool)" /> call.</param>
        /// <param name="parentPage">The parent page.</param>
        internal DeviceSetupUnitsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Sets a string reference key for the label, not display text.
            this.Label.Reference = "STR_Units";
        }

        /// <summary>
        /// Gets this page's name.
        /// </summary>
        public override string Name
        {
            get
            {
                // Fixed page name. It does not change with the label text.
                return "Units";
            }
        }

        /// <summary>
        /// Gets the length units parameter.
        /// </summary>
        public IParameterViewModel LengthUnitsParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the volume units parameter.
        /// </summary>
        public IParameterViewModel VolumeUnitsParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the temperature units parameter.
        /// </summary>
        public IParameterViewModel TemperatureUnitsParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the velocity units parameter.
        /// </summary>
        public IParameterViewModel VelocityUnitsParameter
        {
            get; internal set;
        }

        /// <inheritdoc/>
        protected override void ApplyChangesCallback()
        {
            // Updates presentation units before the base apply runs. The null-conditional skips
            // this when PresentationUnits is null.
            this.UipTools.PresentationUnits?.Update();
            base.ApplyChangesCallback();
        }

        /// <inheritdoc/>
        protected override void ForceRefreshValuesCallback()
        {
            // Refreshes presentation units before the base refresh, the same way
            // ApplyChangesCallback does.
            this.UipTools.PresentationUnits?.Update();
            base.ForceRefreshValuesCallback();
        }
    }
}
