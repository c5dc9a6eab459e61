namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Model for the MoreSoftwareRevisionsHartViewModel page view.
    /// </summary>
    public class MoreSoftwareRevisionsHartViewModel : DevicePageBase
    {
        /// <summary>
        /// Internal, so the page is made through its builder. Each parameter property stays null
        /// until the matching builder method runs.
        /// </summary>
        internal MoreSoftwareRevisionsHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The label resource is shared with the fieldbus variant of this page.
            this.Label.Reference = "STR_MoreSoftwareRevisions";
        }

        /// <summary>
        /// Gets the Transmitter Application Revision.
        /// </summary>
        public IParameterViewModel TransmitterApplicationRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the Transmitter Boot Revision.
        /// </summary>
        public IParameterViewModel TransmitterBootRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the Sensor Module Application Revision.
        /// </summary>
        public IParameterViewModel SensorModuleApplicationRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the Sensor Module Boot Revision.
        /// </summary>
        public IParameterViewModel SensorModuleBootRevisionParameter { get; internal set; }

        /// <summary>
        /// Analog Output Application Revision.
        /// </summary>
        public IParameterViewModel AnalogOutputApplicationRevisionParameter { get; internal set; }

        /// <inheritdoc />
        public override string Name
        {
            // The same name is used by MoreSoftwareRevisionsFieldbusViewModel.
            get { return "MoreSoftwareRevisions"; }
        }
    }
}
