/*
 * Assembles a ConfigStartupHistoryDatabaseEagleViewModel through chained calls. The constructor
 * creates the product and marks five named parts as not yet supplied. Each fluent method writes
 * onto that product and returns the builder, so calls can be chained in any order. Tag,
 * DeviceModel, DeviceRevision and OperationTime register named parameters for reading and keep the
 * resulting entries in product properties. DeviceInformation stores two numeric ids directly, and
 * ConvertFromLegacyFormat only sets a flag.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ConfigStartupHistoryDatabaseEagleViewModelBuilder : PageBuilder<ConfigStartupHistoryDatabaseEagleViewModel>
    {
        public ConfigStartupHistoryDatabaseEagleViewModelBuilder(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo) : base()
        {
            // Every tracked part starts as false and becomes true only when its fluent method
            // runs.
            this.Parts["Tag"] = false;
            this.Parts["DeviceModel"] = false;
            this.Parts["DeviceRevision"] = false;
            this.Parts["OperationTime"] = false;
            this.Parts["DeviceInformation"] = false;
            // The product is created here, so the fluent methods below can use it straight away.
            this.Product = new ConfigStartupHistoryDatabaseEagleViewModel(uipTools, parentPage, initInfo);
        }

        public ConfigStartupHistoryDatabaseEagleViewModelBuilder Tag(string tag)
        {
            // The parameter is registered first and then looked up by the same name, so
            // TagParameter holds the collection's entry for that name.
            this.Product.Parameters.AddParameter(tag, ParameterHandling.Read);
            this.Product.TagParameter = this.Product.Parameters[tag];
            this.Parts["Tag"] = true;
            return this;
        }

        /// <summary>
        /// Both parameters are registered and stored, but they share a single "DeviceModel" part
        /// flag.
        /// </summary>
        public ConfigStartupHistoryDatabaseEagleViewModelBuilder DeviceModel(string serialNumber, string modelCode)
        {
            this.Product.Parameters.AddParameter(serialNumber, ParameterHandling.Read);
            this.Product.SerialNumberParameter = this.Product.Parameters[serialNumber];
            this.Product.Parameters.AddParameter(modelCode, ParameterHandling.Read);
            this.Product.ModelCodeParameter = this.Product.Parameters[modelCode];
            this.Parts["DeviceModel"] = true;
            return this;
        }

        public ConfigStartupHistoryDatabaseEagleViewModelBuilder DeviceRevision(string deviceRevision)
        {
            this.Product.Parameters.AddParameter(deviceRevision, ParameterHandling.Read);
            this.Product.DeviceRevisionParameter = this.Product.Parameters[deviceRevision];
            this.Parts["DeviceRevision"] = true;
            return this;
        }

        public ConfigStartupHistoryDatabaseEagleViewModelBuilder OperationTime(string operationTime)
        {
            this.Product.Parameters.AddParameter(operationTime, ParameterHandling.Read);
            this.Product.OperationTimeParameter = this.Product.Parameters[operationTime];
            this.Parts["OperationTime"] = true;
            return this;
        }

        /// <summary>
        /// Unlike the other parts, no parameters are registered here; the two ids are copied onto
        /// the product as given.
        /// </summary>
        public ConfigStartupHistoryDatabaseEagleViewModelBuilder DeviceInformation(int manufacturer, int deviceType)
        {
            this.Product.ManufacturerId = manufacturer;
            this.Product.DeviceType = deviceType;
            this.Parts["DeviceInformation"] = true;
            return this;
        }

        /// <summary>
        /// This option has no entry in Parts, so calling it or leaving it out changes no part flag.
        /// </summary>
        public ConfigStartupHistoryDatabaseEagleViewModelBuilder ConvertFromLegacyFormat(bool isEnabled)
        {
            this.Product.IsConversionEnabled = isEnabled;
            return this;
        }
    }
}
