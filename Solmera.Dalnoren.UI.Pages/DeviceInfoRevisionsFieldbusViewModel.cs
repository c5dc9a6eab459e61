/*
 * Page view model that exposes up to five revision parameters of a fieldbus device, plus the
 * device's UIP version string. DeviceInfoRevisionsFieldbusViewModelBuilder fills in the parameter
 * properties, and any it doesn't set stay null. The label reference and UipVersion are fixed at
 * construction.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class DeviceInfoRevisionsFieldbusViewModel : DevicePageBase
    {
        internal DeviceInfoRevisionsFieldbusViewModel( UipUiTools uipTools, IPage parentPage )
            : base( uipTools, parentPage )
        {
            Label.Reference = "STR_Revisions";
            // Read once from the device information; UipVersion has no setter, so later changes to
            // the device's value don't reach this page.
            UipVersion = uipTools.Device.DeviceInformation.UipVersion;
        }

        public IParameterViewModel DeviceRevisionParameter { get; internal set; }

        public IParameterViewModel DeviceSoftwareRevisionParameter { get; internal set; }

        public IParameterViewModel FieldbusSoftwareRevisionParameter { get; internal set; }

        public IParameterViewModel DeviceHardwareRevisionParameter { get; internal set; }

        public IParameterViewModel FieldbusITKRevisionParameter { get; internal set; }

        public override string Name
        {
            get { return "Revisions"; }
        }

        public string UipVersion { get; }
    }
}
