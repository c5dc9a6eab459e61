/*
 * Holds the values shown by the status bar as settable properties, plus an info class used to seed
 * them. One constructor keeps the field defaults: empty strings, a not-connected protocol name and
 * an alert status of -1. The other copies every value from a StatusBarViewModelInfo, whose
 * defaults match those fields. Setters route through the base Set helper with the property name,
 * and nothing here reads the device.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class StatusBarViewModel : DevicePageBase
    {
        /// <summary>
        /// Both flags start false under the first constructor.
        /// </summary>
        private bool isAlertStatusShown;
        private bool isWriteProtected;

        private string tag = string.Empty;
        private string deviceType = string.Empty;
        /// <summary>
        /// Starts as the provider's name for ProtocolType.NotConnected.
        /// </summary>
        private string protocol = ProtocolTypeProvider.GetName(ProtocolType.NotConnected);
        private string serialNumber = string.Empty;
        private string softwareRevision = string.Empty;
        private string modelCode = string.Empty;
        private string uipVersion = string.Empty;
        /// <summary>
        /// -1 is the value before any alert status is assigned.
        /// </summary>
        private int alertStatus = -1;
        private string iniVersion = string.Empty;

        public StatusBarViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_StatusBar";
        }

        /// <summary>
        /// initInfo must not be null. Each value is copied as is, so a null string set on the info
        /// object stays null here.
        /// </summary>
        public StatusBarViewModel(UipUiTools uipTools, IPage parentPage, StatusBarViewModelInfo initInfo) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_StatusBar";

            tag = initInfo.Tag;
            deviceType = initInfo.DeviceType;
            protocol = initInfo.Protocol;
            serialNumber = initInfo.SerialNumber;
            softwareRevision = initInfo.SoftwareRevision;
            modelCode = initInfo.ModelCode;
            uipVersion = initInfo.UipVersion;
            alertStatus = initInfo.AlertStatus;
            isAlertStatusShown = initInfo.IsAlertStatusShown;
            isWriteProtected = initInfo.IsWriteProtected;
            iniVersion = initInfo.IniVersion;
        }

        /// <summary>
        /// Same page name as the configurable status bar view model.
        /// </summary>
        public override string Name
        {
            get { return "StatusBar"; }
        }

        public string Tag
        {
            get { return tag; }
            set { Set(nameof(Tag), ref tag, value); }
        }

        public string DeviceType
        {
            get { return deviceType; }
            set { Set(nameof(DeviceType), ref deviceType, value); }
        }

        public string Protocol
        {
            get { return protocol; }
            set { Set(nameof(Protocol), ref protocol, value); }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(nameof(SerialNumber), ref serialNumber, value); }
        }

        public string SoftwareRevision
        {
            get { return softwareRevision; }
            set { Set(nameof(SoftwareRevision), ref softwareRevision, value); }
        }

        public string ModelCode
        {
            get { return modelCode; }
            set { Set(nameof(ModelCode), ref modelCode, value); }
        }

        public string UipVersion
        {
            get { return uipVersion; }
            set { Set(nameof(UipVersion), ref uipVersion, value); }
        }

        public int AlertStatus
        {
            get { return alertStatus; }
            set { Set(nameof(AlertStatus), ref alertStatus, value); }
        }

        public bool IsAlertStatusShown
        {
            get { return isAlertStatusShown; }
            set { Set(nameof(IsAlertStatusShown), ref isAlertStatusShown, value); }
        }

        public bool IsWriteProtected
        {
            get { return isWriteProtected; }
            set { Set(nameof(IsWriteProtected), ref isWriteProtected, value); }
        }

        public string IniVersion
        {
            get { return iniVersion; }
            set { Set(nameof(IniVersion), ref iniVersion, value); }
        }

        /// <summary>
        /// Only Tag is re-announced on translation, and this happens before the base translation
        /// runs.
        /// </summary>
        public override void Translate()
        {
            RaisePropertyChanged(nameof(Tag));
            base.Translate();
        }
    }

    /// <summary>
    /// Plain carrier for the second constructor. Each default equals the matching field default in
    /// the view model, so an untouched info object reproduces the default state.
    /// </summary>
    public class StatusBarViewModelInfo
    {
        public string Tag { get; set; } = string.Empty;

        public string DeviceType { get; set; } = string.Empty;

        public string Protocol { get; set; } = ProtocolTypeProvider.GetName(ProtocolType.NotConnected);

        public string SerialNumber { get; set; } = string.Empty;

        public string SoftwareRevision { get; set; } = string.Empty;

        public string ModelCode { get; set; } = string.Empty;

        public string UipVersion { get; set; } = string.Empty;

        /// <summary>
        /// -1 matches the view model's starting alert status.
        /// </summary>
        public int AlertStatus { get; set; } = -1;

        public bool IsAlertStatusShown { get; set; }

        public bool IsWriteProtected { get; set; }

        public string IniVersion { get; set; } = string.Empty;
    }
}
