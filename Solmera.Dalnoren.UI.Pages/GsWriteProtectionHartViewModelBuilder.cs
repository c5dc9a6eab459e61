/*
 * Fluent builder for the write-protection page. It creates the view model; DeviceStatus registers
 * the status parameter as read-only and stores its name for rereading after a change. SisOptions
 * stores the option name that CheckValidity checks. Parts entries for both steps start as false
 * and become true when each is called.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    public class GsWriteProtectionHartViewModelBuilder : PageBuilder<GsWriteProtectionHartViewModel>
    {
        #region Constructors
        public GsWriteProtectionHartViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Parts["DeviceStatus"] = false;
            Parts["SisOptions"] = false;

            Product = new GsWriteProtectionHartViewModel(uipTools, parentPage, isOptional);

        }
        #endregion

        #region Public Methods
        public GsWriteProtectionHartViewModelBuilder DeviceStatus(string writeProtectStatus)
        {
            Product.WriteProtectStatus = writeProtectStatus;
            // The returned entry is discarded; only the registration and the stored name are used.
            AddParameter(writeProtectStatus, ParameterHandling.Read);

            Parts["DeviceStatus"] = true;

            return this;
        }

        public GsWriteProtectionHartViewModelBuilder SisOptions(string safetyModeOption)
        {
            Product.SafetyModeOption = safetyModeOption;

            Parts["SisOptions"] = true;

            return this;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds the name to the product's parameter collection and returns that collection's entry
        /// by name.
        /// </summary>
        IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
        #endregion
    }
}
