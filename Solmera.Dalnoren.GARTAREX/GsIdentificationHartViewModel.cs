namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Wizard page for HART identification, gauging and order information; the parameter names must
    /// match the device's parameter definitions.
    /// </summary>
    public class GsIdentificationHartViewModel : WizardPageBase
    {
        public GsIdentificationHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_Identification";

            // Add parameters to be used on this page.
            this.Parameters.AddParameter("CM_HART-Tag");
            this.Parameters.AddParameter("CM_HART-Descriptor");
            this.Parameters.AddParameter("CM_HART-Date");
            this.Parameters.AddParameter("CM_HART-LongTag");
            this.Parameters.AddParameter("CM_HART-Message");
            
            // Gauging
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            
            // Order Information
            this.Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0");
            this.Parameters.AddParameter("CM_Factory-ModelCode_0");

            // Create commands. This is done like this because all of the validity checking code must
            // be avaiable. ParemeterViewModel contains it. These commands will not be rebinded on translate.
            this.TodayCommand = new RelayCommand<string>(
                delegate(string str)
                {
                    // Set HART Date to current date value
                    this.Parameters["CM_HART-Date"].DisplayValue = System.DateTime.Now.ToString();
                },
                delegate(object param)
                {
                    // Despite its name, this flag is returned as "can execute", so the command is
                    // enabled only when the date is not write protected.
                    bool disabled = false;
                    IParameterViewModel hartDate = this.Parameters["CM_HART-Date"];
                    // If the page has no date parameter, the command stays disabled.
                    if (hartDate != null)
                    {
                        disabled = !hartDate.DeviceParameter.Access.IsWriteProtected;
                    }

                    return disabled;
                });
        }

        public override string Name
        {
            get
            {
                return "Identification";
            }
        }

        public ICommand TodayCommand { get; private set; }

        public override bool CanMoveToPreviousPage()
        {
            // Going back is allowed only when SIS is enabled; the cast throws if the device
            // options are not R5408DeviceOptions.
            return ((R5408DeviceOptions)this.UipTools.Device.Options).IsSisEnabled;
        }
    }
}
