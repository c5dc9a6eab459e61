/*
 * Fluent builder that assembles a fieldbus revisions page. The constructor creates the product and
 * records the revision parts as not yet supplied in Parts. Each method registers a named parameter
 * in the product's parameter collection, stores the resulting view model in the matching product
 * property and marks its part true. Every method returns the builder, so calls can be chained.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builds <see cref="DeviceInfoRevisionsFieldbusViewModel"/> instances.
    /// </summary>
    public class DeviceInfoRevisionsFieldbusViewModelBuilder : PageBuilder<DeviceInfoRevisionsFieldbusViewModel>
    {
        public DeviceInfoRevisionsFieldbusViewModelBuilder( UipUiTools uipTools, IPage parentPage )
        {
            // A false entry means the part hasn't been supplied yet; the matching fluent method
            // flips it to true.
            Parts[ "DeviceRevision" ] = false;
            Parts[ "DeviceSoftwareRevision" ] = false;
            Parts[ "DeviceHardwareRevision" ] = false;
            Parts[ "FieldbusSoftwareRevision" ] = false;
            Parts[ "FieldbusSoftwareRevision" ] = false;
            // The product exists from construction onward, so each fluent method can write to it
            // directly.
            Product = new DeviceInfoRevisionsFieldbusViewModel( uipTools, parentPage );
        }

        public DeviceInfoRevisionsFieldbusViewModelBuilder DeviceRevision( string deviceRevision )
        {
            // Registers the parameter by name, then reads it back under that same name to get the
            // view model the collection created for it.
            Product.Parameters.AddParameter( deviceRevision );
            Product.DeviceRevisionParameter = Product.Parameters[ deviceRevision ];
            Parts[ "DeviceRevision" ] = true;
            return this;
        }

        public DeviceInfoRevisionsFieldbusViewModelBuilder DeviceSoftwareRevision( string softwareRevision )
        {
            Product.Parameters.AddParameter( softwareRevision );
            Product.DeviceSoftwareRevisionParameter = Product.Parameters[ softwareRevision ];
            Parts[ "DeviceSoftwareRevision" ] = true;
            return this;
        }

        public DeviceInfoRevisionsFieldbusViewModelBuilder DeviceHardwareRevision( string hardwareRevision )
        {
            Product.Parameters.AddParameter( hardwareRevision );
            Product.DeviceHardwareRevisionParameter = Product.Parameters[ hardwareRevision ];
            Parts[ "DeviceHardwareRevision" ] = true;
            return this;
        }

        public DeviceInfoRevisionsFieldbusViewModelBuilder FieldbusSoftwareRevision( string softwareRevision )
        {
            Product.Parameters.AddParameter( softwareRevision );
            Product.FieldbusSoftwareRevisionParameter = Product.Parameters[ softwareRevision ];
            Parts[ "FieldbusSoftwareRevision" ] = true;
            return this;

        }

        public DeviceInfoRevisionsFieldbusViewModelBuilder FieldbusITKRevision( string revision )
        {
            Product.Parameters.AddParameter( revision );
            Product.FieldbusITKRevisionParameter = Product.Parameters[ revision ];
            // Records this part under its own key, the same way the other revision methods do.
            Parts[ "FieldbusITKRevision" ] = true;
            return this;
        }
    }
}
