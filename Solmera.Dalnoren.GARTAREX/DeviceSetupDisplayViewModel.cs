/*
 * Backs the display setup page. It registers the LCD display items parameter and offers a command
 * that puts that parameter's validation default into its shown value. It also decides once, at
 * construction, whether the device's GSW revision ranks at or above the ini file info named for
 * 1C0. The command can run only while the device options do not report write protection.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public class DeviceSetupDisplayViewModel : DevicePageBase
    {
        // Constructors
        public DeviceSetupDisplayViewModel(UipUiTools uipTools, IPage parentPage) 
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Display";
            Parameters.AddParameter("CM_Display-LCDDisplayItems");

            DefaultCommand = new RelayCommand<string>(DefaultCommandExecute, DefaultCommandCanExecute);

            // The hard casts throw InvalidCastException if UipTools or the device information is
            // of another type.
            SolmeraFieldDeviceInfo fieldDeviceInfo = (SolmeraFieldDeviceInfo)((Solmera.Dalnoren.Framework.UipTools)this.UipTools).Device.DeviceInformation;
            string gswRev = fieldDeviceInfo.GswRevision;
            IniFileInfo iniFileInfo = new IniFileInfo("File_" + gswRev + ".ini");
            IniFileInfo iniFileInfo1c0 = new IniFileInfo("File_1C0.ini");
            // True when the revision's ini info compares equal to or above the 1C0 one. It is
            // computed only here, so a later change of revision is not reflected.
            Ini1C0OrBigger = iniFileInfo.CompareTo(iniFileInfo1c0) >= 0;
        }

        // Commands
        public ICommand DefaultCommand { get; }

        public override string Name
        {
            get
            {
                return "Display";
            }
        }

        public bool Ini1C0OrBigger { get; }


        // Private command execute functions
        private void DefaultCommandExecute(string str)
        {
            // Only DisplayValue changes here. The default is read from the parameter's uint
            // validation, and the nested casts throw if the validation is of another type.
            Parameters["CM_Display-LCDDisplayItems"].DisplayValue = ((ValueParameterValidation<uint>)((ValueWithItemsParameterValidation<uint>)Parameters["CM_Display-LCDDisplayItems"].DeviceParameter.Validation)).DefaultValue.ToString();
        }

        private bool DefaultCommandCanExecute(object param)
        {
            // A write-protected device disables the reset, so the button's state follows the
            // options flag each time the command is queried.
            return !((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options.IsWriteProtected;
        }
    }
}
