/*
 * Fluent builder for the HART identification page. The constructor creates the product and records
 * eight expected parts as false in Parts. Most methods register named device parameters in the
 * product's collection, assign the looked-up view models to the product's properties and mark
 * their part true. PageHeader, SetBluetoothParameters and SetMyAssetUrlParameter record no part.
 * The last two go through the private AddParameter helper, which always requests DirectData
 * handling.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builds <see cref="IdentificationHartViewModel"/> instances.
    /// </summary>
    public class IdentificationHartViewModelBuilder : PageBuilder<IdentificationHartViewModel>
    {
        public IdentificationHartViewModelBuilder( UipUiTools uipTools, IPage parentPage )
        {
            Parts[ "DeviceName" ] = false;
            Parts[ "Tags" ] = false;
            Parts[ "Antenna" ] = false;
            Parts[ "DeviceModel" ] = false;
            Parts[ "Descriptor" ] = false;
            Parts[ "Message" ] = false;
            Parts[ "Date" ] = false;
            Parts[ "DeviceControlInformation" ] = false;
            Product = new IdentificationHartViewModel( uipTools, parentPage );
        }

        public IdentificationHartViewModelBuilder DeviceName( string deviceName )
        {
            Product.DeviceName = new LocalizedString( deviceName );
            Parts[ "DeviceName" ] = true;
            return this;
        }

        /// <summary>
        /// The short tag is required. The long tag is added only when it is non-empty; otherwise
        /// LongTagParameter keeps its current value, which is null on a fresh product.
        /// </summary>
        public IdentificationHartViewModelBuilder Tags( string tag, string longTag )
        {
            // Tag, descriptor, message and date use the AddParameter overload without a handling
            // argument, unlike the antenna, model, asset and Bluetooth parameters.
            Product.Parameters.AddParameter( tag );
            Product.TagParameter = Product.Parameters[ tag ];

            if( !String.IsNullOrEmpty( longTag ) )
            {
                Product.Parameters.AddParameter( longTag );
                Product.LongTagParameter = Product.Parameters[ longTag ];
            }
            Parts[ "Tags" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder Antenna( string antennaType, string antennaExtension )
        {
            Product.Parameters.AddParameter( antennaType, ParameterHandling.DirectData );
            // Assigning this hooks the product's antenna recompute, which depends on the provider
            // that DeviceControlInformation supplies.
            Product.AntennaTypeParameter = Product.Parameters[ antennaType ];

            if( antennaExtension != null )
            {
                Product.Parameters.AddParameter( antennaExtension, ParameterHandling.DirectData );
                Product.AntennaExtensionLengthParameter = Product.Parameters[ antennaExtension ];
            }
            else
            {
                // A null extension attaches no handler, and the product's recompute then passes a
                // null extension length.
                Product.AntennaExtensionLengthParameter = null;
            }

            Parts[ "Antenna" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder DeviceModel( string serialNumber, string modelCode )
        {
            // Serial number comes first in the argument list, then model code.
            Product.Parameters.AddParameter( serialNumber, ParameterHandling.DirectData );
            Product.SerialNumberParameter = Product.Parameters[ serialNumber ];

            Product.Parameters.AddParameter( modelCode, ParameterHandling.DirectData );
            Product.ModelCodeParameter = Product.Parameters[ modelCode ];

            Parts[ "DeviceModel" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder Descriptor( string descriptor )
        {
            Product.Parameters.AddParameter( descriptor );
            Product.DescriptorParameter = Product.Parameters[ descriptor ];
            Parts[ "Descriptor" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder Message( string message )
        {
            Product.Parameters.AddParameter( message );
            Product.MessageParameter = Product.Parameters[ message ];
            Parts[ "Message" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder Date( string date )
        {
            Product.Parameters.AddParameter( date );
            // Also backs the product's TodayCommand, whose execute and can-execute handlers both
            // read this parameter.
            Product.DateParameter = Product.Parameters[ date ];
            Parts[ "Date" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder PageHeader( string pageHeader )
        {
            // Optional; it has no Parts entry and is translated later by the product's Translate.
            Product.PageHeader = new LocalizedString( pageHeader );
            return this;
        }
        public IdentificationHartViewModelBuilder DeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider )
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts[ "DeviceControlInformation" ] = true;
            return this;
        }

        public IdentificationHartViewModelBuilder SetBluetoothParameters( string bluetoothAvailabilityParameter, uint bluetoothAvailabilityMask, string bluetoothRadioParameter )
        {
            // The mask is stored first, so it is in place before the availability parameter's
            // change handler can run. For example, mask 4 reports Bluetooth available whenever the
            // parameter's value has that bit set.
            Product.BluetoothAvailabilityMask = bluetoothAvailabilityMask;
            Product.BluetoothRadioParameter = AddParameter( bluetoothRadioParameter );
            // Assigning a parameter different from the current one subscribes the Bluetooth
            // handler on it.
            Product.BluetoothAvailabilityParameter = AddParameter( bluetoothAvailabilityParameter );
            return this;
        }

        public IdentificationHartViewModelBuilder SetMyAssetUrlParameter( string myAssetParameter )
        {
            // Assigning through the product updates CopyAssetCommand, which then reports that it
            // can execute.
            Product.MyAssetParameter = AddParameter( myAssetParameter );
            return this;
        }

        private IParameterViewModel AddParameter( String parameterName )
        {
            // Registers the name with DirectData handling, then returns the view model that the
            // collection holds under that same name.
            Product.Parameters.AddParameter( parameterName, ParameterHandling.DirectData );

            return Product.Parameters[ parameterName ];
        }
    }
}
