/*
 * Fluent builder for the fieldbus identification page. The constructor creates the product and
 * records six expected parts as false in Parts. Each method supplies one part: it registers named
 * device parameters in the product's collection, assigns the looked-up view models to the
 * product's properties, then marks the part true. Antenna and DeviceModel pass
 * ParameterHandling.DirectData, while Tag and SetMyAssetUrlParameter use the overload without a
 * handling argument. PageHeader is optional and has no Parts entry.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builds <see cref="IdentificationFieldbusViewModel"/> instances.
    /// </summary>
    public class IdentificationFieldbusViewModelBuilder : PageBuilder<IdentificationFieldbusViewModel>
    {
        public IdentificationFieldbusViewModelBuilder( UipUiTools uipTools, IPage parentPage )
        {
            Parts[ "DeviceName" ] = false;
            Parts[ "Antenna" ] = false;
            Parts[ "DeviceModel" ] = false;
            Parts[ "Tag" ] = false;
            Parts[ "SetMyAssetUrlParameter" ] = false;
            Parts[ "DeviceControlInformation" ] = false;
            Product = new IdentificationFieldbusViewModel( uipTools, parentPage );
        }

        public IdentificationFieldbusViewModelBuilder DeviceName( string deviceName )
        {
            // Wraps the value in a LocalizedString; the product's Translate translates it later.
            Product.DeviceName = new LocalizedString( deviceName );
            Parts[ "DeviceName" ] = true;
            return this;
        }

        /// <summary>
        /// The antenna type is required. The extension is optional, and null leaves
        /// AntennaExtensionLengthParameter null, so the product passes a null extension length to
        /// the provider.
        /// </summary>
        public IdentificationFieldbusViewModelBuilder Antenna( string antennaType, string antennaExtension )
        {
            Product.Parameters.AddParameter( antennaType, ParameterHandling.DirectData );
            // Assigning this property hooks the product's recompute handler. That handler calls
            // DeviceControlInformationProvider, which the DeviceControlInformation method
            // supplies.
            Product.AntennaTypeParameter = Product.Parameters[ antennaType ];

            if( antennaExtension != null )
            {
                Product.Parameters.AddParameter( antennaExtension, ParameterHandling.DirectData );
                Product.AntennaExtensionLengthParameter = Product.Parameters[ antennaExtension ];
            }
            else
            {
                // Assigning null attaches no handler.
                Product.AntennaExtensionLengthParameter = null;
            }

            Parts[ "Antenna" ] = true;
            return this;
        }

        /// <summary>
        /// Argument order is serial number first, then model code, even though the properties are
        /// set in that same order below.
        /// </summary>
        public IdentificationFieldbusViewModelBuilder DeviceModel( string serialNumber, string modelCode )
        {
            Product.Parameters.AddParameter( serialNumber, ParameterHandling.DirectData );
            Product.SerialNumberParameter = Product.Parameters[ serialNumber ];

            Product.Parameters.AddParameter( modelCode, ParameterHandling.DirectData );
            Product.ModelCodeParameter = Product.Parameters[ modelCode ];

            Parts[ "DeviceModel" ] = true;
            return this;
        }

        public IdentificationFieldbusViewModelBuilder Tag( string tag )
        {
            Product.Parameters.AddParameter( tag );
            Product.TagParameter = Product.Parameters[ tag ];
            Parts[ "Tag" ] = true;
            return this;
        }
        public IdentificationFieldbusViewModelBuilder SetMyAssetUrlParameter( string myAssetParameter )
        {
            Product.Parameters.AddParameter( myAssetParameter );
            // Stored through CopyAssetCommand, so the copy command becomes executable once this is
            // set.
            Product.MyAssetParameter = Product.Parameters[ myAssetParameter ];
            Parts[ "SetMyAssetUrlParameter" ] = true;
            return this;
        }

        public IdentificationFieldbusViewModelBuilder PageHeader( string pageHeader )
        {
            Product.PageHeader = new LocalizedString( pageHeader );
            return this;
        }

        /// <summary>
        /// Supplies the provider that the product's antenna recompute calls. The transmitter head
        /// type is only stored on the product.
        /// </summary>
        public IdentificationFieldbusViewModelBuilder DeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider )
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts[ "DeviceControlInformation" ] = true;
            return this;
        }
    }
}
