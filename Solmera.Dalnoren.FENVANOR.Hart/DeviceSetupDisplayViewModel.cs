/*
 * Sets up the display settings page with three display parameters and a command that resets the
 * displayed items to their validation default. The language choices are sorted by localized label
 * at construction and again after every translation.
 */
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Fdi.UI;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;

namespace Solmera.Dalnoren.FENVANOR.Hart {
    public class DeviceSetupDisplayViewModel : DevicePageBase {

        public DeviceSetupDisplayViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage) {
            Label.Reference = "STR_Display";
            Parameters.AddParameter("CM_Display-LCDDisplayItems");
            Parameters.AddParameter("CM_Display-Language");
            // Sorting needs the language parameter, so this runs after it is added.
            ReorderDisplayLanguageList();
            Parameters.AddParameter("CM_Display-FlipScreen");
            DefaultCommand = new RelayCommand<string>(DefaultCommandExecute, DefaultCommandCanExecute);
        }

        public override string Name => "Display";

        public ICommand DefaultCommand { get; }
        public override void Translate() {
            base.Translate();
            // Translation changes label text, so the language order must be rebuilt afterwards.
            ReorderDisplayLanguageList();
        }

        private void DefaultCommandExecute(string str) {
            // Expects this parameter's validation to be ValueWithItemsParameterValidation<uint>,
            // or the cast throws.
            Parameters["CM_Display-LCDDisplayItems"].DisplayValue = ((ValueWithItemsParameterValidation<uint>)Parameters["CM_Display-LCDDisplayItems"].DeviceParameter.Validation).DefaultValue.ToString();
        }

        private bool DefaultCommandCanExecute(object param) {
            // The reset stays disabled while the device is write-protected.
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void ReorderDisplayLanguageList() {
            if (Parameters["CM_Display-Language"].ValidationInfo is ValueWithItemsParameterValidation<uint> validation) {
                // Each item must be a LocalizedEnumeratedParameterEntry.
                validation.Items = validation.Items.OrderBy(x => ((LocalizedEnumeratedParameterEntry)x).Label.Value).ToList();
            }

        }
    }


}
