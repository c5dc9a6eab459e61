/*
 * Identification page view model for HART devices. The builder assigns its tag, descriptor,
 * message, date, model and asset parameters. It keeps two kinds of derived value in sync.
 * AntennaType and SealType are recomputed through DeviceControlInformationProvider when the
 * antenna parameters change. BluetoothAvailable is derived from a numeric availability parameter
 * masked with BluetoothAvailabilityMask. TodayCommand writes the current time into the date
 * parameter. Dispose detaches the change handlers from the parameters it currently holds and sets
 * a flag that stops later antenna updates.
 */
using Solmera.Dalnoren.UI.Controls;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// View model for the identification page
    /// </summary>
    public class IdentificationHartViewModel : DevicePageBase
    {
        private IParameterViewModel antennaTypeParameter;
        private DeviceControlAntennaType antennaType;
        private IParameterViewModel antennaExtensionLengthParameter;
        private DeviceControlSealType sealType;
        private bool disposed;

        /// <summary>
        /// Derived value, written by OnBluetoothAvailabilityChanged from the availability parameter
        /// and the mask; false until a parseable value arrives.
        /// </summary>
        private bool bluetoothAvailable;
        private IParameterViewModel bluetoothAvailabilityParameter;

        public CopyParameterValueCommand CopyAssetCommand { get; } = new CopyParameterValueCommand( );

        internal IdentificationHartViewModel( UipUiTools uipTools, IPage parentPage )
            : base( uipTools, parentPage )
        {
            Label.Reference = "STR_Identification";
            // Both the execute and can-execute handlers read DateParameter, so the builder's Date
            // call has to have run before the command is used.
            TodayCommand = new RelayCommand<String>( TodayCommandExecute, TodayCommandCanExecute );
        }

        public override string Name
        {
            get { return "Identification"; }
        }

        public DeviceControlAntennaType AntennaType
        {
            get { return antennaType; }
            set { Set( nameof( AntennaType ), ref antennaType, value ); }
        }

        public DeviceControlSealType SealType
        {
            get { return sealType; }
            set { Set( nameof( SealType ), ref sealType, value ); }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }
        
        public IParameterViewModel TagParameter { get; internal set; }

        public IParameterViewModel LongTagParameter { get; internal set; }

        public IParameterViewModel DescriptorParameter { get; internal set; }

        public IParameterViewModel MessageParameter { get; internal set; }

        public IParameterViewModel DateParameter { get; internal set; }

        public bool BluetoothAvailable
        {
            get { return bluetoothAvailable; }
            set { Set( nameof( BluetoothAvailable ), ref bluetoothAvailable, value ); }
        }

        public IParameterViewModel BluetoothRadioParameter { get; internal set; }

        public IParameterViewModel AntennaTypeParameter
        {
            get { return antennaTypeParameter; }
            internal set
            {
                antennaTypeParameter = value;

                if( antennaTypeParameter != null )
                {
                    antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        public IParameterViewModel ModelCodeParameter { get; internal set; }

        public IParameterViewModel SerialNumberParameter { get; internal set; }

        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get { return antennaExtensionLengthParameter; }
            internal set
            {
                antennaExtensionLengthParameter = value;

                if( antennaExtensionLengthParameter != null )
                {
                    antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }

        public IParameterViewModel MyAssetParameter
        {
            get
            {
                return CopyAssetCommand.Parameter;
            }
            internal set
            {
                // Skips the write when unchanged; CopyAssetCommand raises CanExecuteChanged only
                // for a real change.
                if( MyAssetParameter != value )
                {
                    CopyAssetCommand.Parameter = value;
                }
            }
        }

        public LocalizedString DeviceName { get; set; }

        public LocalizedString PageHeader { get; internal set; }

        public ICommand TodayCommand { get; }

        internal IParameterViewModel BluetoothAvailabilityParameter
        {
            private get { return bluetoothAvailabilityParameter; }
            // Subscribes OnBluetoothAvailabilityChanged only when a different instance is
            // assigned, so assigning the same parameter again doesn't attach the handler twice.
            // The getter is private, so only this class reads it.
            set
            {
                if( bluetoothAvailabilityParameter != value )
                {
                    bluetoothAvailabilityParameter = value;
                    value.PropertyChanged += OnBluetoothAvailabilityChanged;
                }
            }
        }

        /// <summary>
        /// Bit mask ANDed with the parsed availability value. SetBluetoothParameters assigns it
        /// before it assigns the availability parameter.
        /// </summary>
        internal UInt32 BluetoothAvailabilityMask { private get; set; }

        public override void Translate( )
        {
            DeviceName?.Translate( );
            PageHeader?.Translate( );
            base.Translate( );
        }

        /// <summary>
        /// Same pattern as the fieldbus page, plus the Bluetooth handler. The disposed flag blocks
        /// repeated disposal and stops UpdateAntennaType; the handlers are removed only when
        /// disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposed )
                return;

            if( disposing )
            {
                if( antennaTypeParameter != null )
                {
                    antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
                }

                if( antennaExtensionLengthParameter != null )
                {
                    antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
                }

                if( BluetoothAvailabilityParameter != null )
                {
                    BluetoothAvailabilityParameter.PropertyChanged -= OnBluetoothAvailabilityChanged;
                }
            }
            disposed = true;

            base.Dispose( disposing );
        }

        private void TodayCommandExecute( String str )
        {
            // Uses DateTime.Now.ToString() with no format, so the text follows the current
            // culture's default date and time pattern; the string argument is ignored.
            DateParameter.DisplayValue = DateTime.Now.ToString( );
        }

        private bool TodayCommandCanExecute( object param )
        {
            // Enabled only while the date's device parameter isn't write protected.
            return ( !DateParameter.DeviceParameter.Access.IsWriteProtected );
        }

        private void AntennaTypeChanged( object sender, PropertyChangedEventArgs e )
        {
            // Any change except DisplayValueText triggers a recompute, including a null name
            // meaning all properties changed.
            if( e.PropertyName != nameof( IParameterViewModel.DisplayValueText ) )
            {
                UpdateAntennaType( );
            }
        }

        private void AntennaExtensionChanged( object sender, PropertyChangedEventArgs e )
        {
            // Ignores only ValidatedDisplayValueConverted, the value that UpdateAntennaType reads
            // from this parameter.
            if( e.PropertyName != nameof( IParameterViewModel.ValidatedDisplayValueConverted ) )
            {
                UpdateAntennaType( );
            }
        }

        private void UpdateAntennaType( )
        {
            if( !disposed )
            {
                // Both calls take the antenna type's display value and the validated extension
                // length, which is null when no extension parameter exists. The provider and the
                // antenna type parameter must both be set before a handler fires.
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType( AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted );
                SealType = DeviceControlInformationProvider.ProvideSealType( AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted );
            }
        }

        private void OnBluetoothAvailabilityChanged( object sender, PropertyChangedEventArgs e )
        {
            // Only DisplayValue changes count. The text is parsed as an unsigned 32-bit value and
            // ANDed with the mask. For example, value 6 with mask 4 gives 4, so Bluetooth is
            // available, while value 6 with mask 1 gives 0, so it is not. Non-numeric or
            // out-of-range text counts as unavailable.
            if( e.PropertyName == nameof( IParameterViewModel.DisplayValue ) )
            {
                if( UInt32.TryParse( BluetoothAvailabilityParameter.DisplayValue, out UInt32 result ) )
                {
                    BluetoothAvailable = ( result & BluetoothAvailabilityMask ) != 0;
                }
                else
                {
                    BluetoothAvailable = false;
                }
            }
        }
    }
}
