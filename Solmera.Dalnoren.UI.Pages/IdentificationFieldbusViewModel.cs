/*
 * Identification page view model for fieldbus devices. It holds parameter view models for tag,
 * model code, serial number, asset and antenna data, which the builder assigns through internal
 * setters. Change handlers on the antenna type and extension length parameters recompute
 * AntennaType and SealType through DeviceControlInformationProvider, and both values are stored
 * through the base class's Set. The asset parameter lives inside CopyAssetCommand rather than in a
 * field here. Dispose detaches the antenna handlers and sets a flag that stops later recomputes.
 */
using Solmera.Dalnoren.UI.Controls;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
    public class IdentificationFieldbusViewModel : DevicePageBase
    {
        private IParameterViewModel antennaTypeParameter;
        private DeviceControlAntennaType antennaType;
        private IParameterViewModel antennaExtensionLengthParameter;
        private DeviceControlSealType sealType;
        private bool disposed;

        /// <summary>
        /// Holds the asset parameter: MyAssetParameter reads and writes CopyAssetCommand.Parameter,
        /// so assigning the asset also updates whether the copy command can execute.
        /// </summary>
        public CopyParameterValueCommand CopyAssetCommand { get; } = new CopyParameterValueCommand( );

        internal IdentificationFieldbusViewModel( UipUiTools uipTools, IPage parentPage )
            : base( uipTools, parentPage )
        {
            Label.Reference = "STR_Identification";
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

        public LocalizedString DeviceName { get; internal set; }

        public LocalizedString PageHeader { get; internal set; }

        public IParameterViewModel TagParameter { get; internal set; }

        public IParameterViewModel AntennaTypeParameter
        {
            get { return antennaTypeParameter; }
            // Subscribes AntennaTypeChanged on each non-null assignment; Dispose removes the
            // handler from whichever parameter is held at that point.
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

        public IParameterViewModel MyAssetParameter
        {
            get
            {
                return CopyAssetCommand.Parameter;
            }
            internal set
            {
                // Skips the write when the value is unchanged; the command's setter performs the
                // same check before raising CanExecuteChanged.
                if( MyAssetParameter != value )
                {
                    CopyAssetCommand.Parameter = value;
                }
            }
        }

        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get { return antennaExtensionLengthParameter; }
            // Like AntennaTypeParameter, this subscribes its handler on each non-null assignment;
            // a null value, used when no extension exists, subscribes nothing.
            internal set
            {
                antennaExtensionLengthParameter = value;

                if( antennaExtensionLengthParameter != null )
                {
                    antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }

        /// <summary>
        /// Translates the page-specific strings, then the base class's. Either string may be null
        /// when the builder's DeviceName or PageHeader wasn't called.
        /// </summary>
        public override void Translate( )
        {
            DeviceName?.Translate( );
            PageHeader?.Translate( );
            base.Translate( );
        }

        /// <summary>
        /// The disposed guard means a second call neither unsubscribes again nor reaches
        /// base.Dispose twice. Handlers are removed only when disposing is true, but disposed is
        /// set in both cases, and that also makes UpdateAntennaType do nothing afterwards.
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
            }
            disposed = true;

            base.Dispose( disposing );
        }

        private void AntennaTypeChanged( object sender, PropertyChangedEventArgs e )
        {
            // Any change except DisplayValueText triggers a recompute. For example, a DisplayValue
            // change, or a null name meaning all properties, updates AntennaType and SealType,
            // while a text-only notification is ignored.
            if( e.PropertyName != nameof( IParameterViewModel.DisplayValueText ) )
            {
                UpdateAntennaType( );
            }
        }

        private void AntennaExtensionChanged( object sender, PropertyChangedEventArgs e )
        {
            // Reacts to every property change except ValidatedDisplayValueConverted itself, which
            // is the value UpdateAntennaType reads from this parameter.
            if( e.PropertyName != nameof( IParameterViewModel.ValidatedDisplayValueConverted ) )
            {
                UpdateAntennaType( );
            }
        }

        private void UpdateAntennaType( )
        {
            if( !disposed )
            {
                // Both results come from the same two inputs: the antenna type's display value and
                // the validated extension length. The extension is passed as null when no
                // extension parameter was configured. DeviceControlInformationProvider and
                // AntennaTypeParameter must already be set, through the builder's
                // DeviceControlInformation and Antenna calls, before any handler fires.
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType( AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted );
                SealType = DeviceControlInformationProvider.ProvideSealType( AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted );
            }
        }
    }
}
