/*
 * Backs a page that configures a smart echo for a tank display, exposing tank, antenna and range
 * parameters assigned from outside and deriving display values from them. Changes on the smart
 * echo level parameter update SmartEchoLevel. Changes on the antenna type or extension parameters
 * recompute AntennaType and SealType through DeviceControlInformationProvider. Every value refresh
 * recomputes the 0 % and 100 % range ends and enables tank rendering. Apply shows a progress
 * dialog that the apply callback hides, and disposal detaches the event handlers.
 */
using System;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ConfigureSmartEchoViewModel : DevicePageBase
    {
        #region Fields
        private double smartLevel;
        private bool isPvDistance;
        private double range0;
        private double range100;
        /// <summary>
        /// Stays false until the first refresh callback sets it true.
        /// </summary>
        private bool tankControlRenderEnabled;
        /// <summary>
        /// Set once by Dispose; after that, UpdatePvDistanceAndRanges and UpdateAntennaType do
        /// nothing.
        /// </summary>
        private bool disposed;
        private IParameterViewModel smartEchoLevelParameter;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;
        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;
        #endregion // Fields
        public ConfigureSmartEchoViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ConfigureSmartEcho";
        }

        public override string Name
        {
            get
            {
                return "ConfigureSmartEcho";
            }
        }

        public DeviceControlAntennaType AntennaType
        {
            get
            {
                return antennaType;
            }

            set
            {
                Set(nameof(AntennaType), ref antennaType, value);
            }
        }

        public DeviceControlSealType SealType
        {
            get
            {
                return sealType;
            }

            set
            {
                Set(nameof(SealType), ref sealType, value);
            }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        #region parameters
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return antennaTypeParameter;
            }

            // Each assignment of a non-null parameter subscribes AntennaTypeChanged to it. Dispose
            // unsubscribes whatever the field holds at that time.
            internal set
            {
                antennaTypeParameter = value;
                if (antennaTypeParameter != null)
                {
                    antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return antennaExtensionLengthParameter;
            }

            // Each assignment of a non-null parameter subscribes AntennaExtensionChanged to it.
            // Dispose unsubscribes whatever the field holds at that time.
            internal set
            {
                antennaExtensionLengthParameter = value;
                if (antennaExtensionLengthParameter != null)
                {
                    antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        public IParameterViewModel ProductTypeParameter { get; internal set; }

        public IParameterViewModel TankShapeParameter { get; internal set; }

        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        public IParameterViewModel TankBottomShapeParameter { get; internal set; }
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        public IParameterViewModel TankHeightParameter { get; internal set; }

        public IParameterViewModel TankWidthParameter { get; internal set; }

        public IParameterViewModel TankLengthParameter { get; internal set; }

        public IParameterViewModel TopHeightParameter { get; internal set; }

        public IParameterViewModel BottomHeightParameter { get; internal set; }

        public IParameterViewModel EndLengthParameter { get; internal set; }

        public IParameterViewModel LevelLrvParameter { get; internal set; }

        public IParameterViewModel LevelUrvParameter { get; internal set; }

        public IParameterViewModel DistanceLrvParameter { get; internal set; }

        public IParameterViewModel DistanceUrvParameter { get; internal set; }

        public IParameterViewModel PrimaryVariableParameter { get; internal set; }

        public IParameterViewModel SmartEchoLevelParameter
        {
            get
            {
                return smartEchoLevelParameter;
            }

            internal set
            {
                // Subscribes only when a different instance is assigned, so assigning the same
                // parameter again adds no second handler.
                if (value != smartEchoLevelParameter)
                {
                    smartEchoLevelParameter = value;
                    SmartEchoLevelParameter.PropertyChanged += SmartEchoLevelChanged;
                }
            }
        }
        #endregion // parameters

        /// <summary>
        /// Mirrors the smart echo level parameter's validated value and is updated by
        /// SmartEchoLevelChanged.
        /// </summary>
        public double SmartEchoLevel
        {
            get
            {
                return smartLevel;
            }

            set
            {
                Set(nameof(SmartEchoLevel), ref smartLevel, value);
            }
        }

        public bool IsPvDistance
        {
            get
            {
                return isPvDistance;
            }

            private set
            {
                Set(nameof(IsPvDistance), ref isPvDistance, value);
            }
        }

        /// <summary>
        /// Lower end of the displayed range, taken from the level or the distance LRV depending on
        /// IsPvDistance.
        /// </summary>
        public double Range0
        {
            get
            {
                return range0;
            }

            private set
            {
                Set(nameof(Range0), ref range0, value);
            }
        }

        /// <summary>
        /// Upper end of the displayed range, taken from the level or the distance URV depending on
        /// IsPvDistance.
        /// </summary>
        public double Range100
        {
            get
            {
                return range100;
            }

            private set
            {
                Set(nameof(Range100), ref range100, value);
            }
        }

        public bool TankControlRenderEnabled
        {
            get
            {
                return tankControlRenderEnabled;
            }

            private set
            {
                Set(nameof(TankControlRenderEnabled), ref tankControlRenderEnabled, value);
            }
        }

        protected override void RefreshValuesCallback()
        {
            // Ranges are recomputed before rendering is enabled and before the base callback runs;
            // the forced refresh below does the same.
            UpdatePvDistanceAndRanges();
            TankControlRenderEnabled = true;
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            UpdatePvDistanceAndRanges();
            TankControlRenderEnabled = true;
            base.ForceRefreshValuesCallback();
        }

        protected override void Dispose(bool disposing)
        {
            // The base dispose runs first, then the disposed flag makes the unsubscription run
            // only once. The smart echo handler is removed only when disposing; the antenna
            // handlers are removed whenever their parameters are set.
            base.Dispose(disposing);

            if (!disposed)
            {
                if (disposing)
                {
                    SmartEchoLevelParameter.PropertyChanged -= SmartEchoLevelChanged;
                }

                if (antennaTypeParameter != null)
                {
                    antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
                }

                if (antennaExtensionLengthParameter != null)
                {
                    antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
                }

                disposed = true;
            }
        }

        protected override void ApplyChangesCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            // Hides the progress dialog opened in ApplyChangesCommandExecute.
            UipTools.Dialog.Progress.Hide();
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Reacts only to DisplayValueText and DisplayValue changes, reads the stored parameter
        /// rather than the sender, and skips null values. A non-null value must be a boxed float
        /// for the cast to succeed.
        /// </summary>
        private void SmartEchoLevelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValueText" ||
                e.PropertyName == "DisplayValue")
            {
                if (sender is IParameterViewModel)
                {
                    if (SmartEchoLevelParameter.ValidatedDisplayValueConverted != null)
                    {
                        SmartEchoLevel = Convert.ToDouble((float)SmartEchoLevelParameter.ValidatedDisplayValueConverted);
                    }
                }
            }
        }

        /// <summary>
        /// A primary variable display value that parses to 1 selects the distance LRV/URV pair. Any
        /// other number, null or unparsable text selects the level pair. Each end stays 0 unless
        /// the chosen parameter's validated value is a float; for example, PV "1" with a distance
        /// URV of 12.5 gives Range100 12.5.
        /// </summary>
        private void UpdatePvDistanceAndRanges()
        {
            if (!disposed)
            {
                bool isPvDist = false;
                int pvType;
                if (PrimaryVariableParameter.DisplayValue != null)
                {
                    if (Int32.TryParse(PrimaryVariableParameter.DisplayValue, out pvType))
                    {
                        if (pvType == 1)
                        {
                            isPvDist = true;
                        }
                    }
                }

                IsPvDistance = isPvDist;

                float lrv = 0;
                float urv = 0;
                IParameterViewModel lrvParameter = LevelLrvParameter;
                IParameterViewModel urvParameter = LevelUrvParameter;

                if (IsPvDistance)
                {
                    lrvParameter = DistanceLrvParameter;
                    urvParameter = DistanceUrvParameter;
                }

                if (lrvParameter.ValidatedDisplayValueConverted is float)
                {
                    lrv = (float)lrvParameter.ValidatedDisplayValueConverted;
                }

                if (urvParameter.ValidatedDisplayValueConverted is float)
                {
                    urv = (float)urvParameter.ValidatedDisplayValueConverted;
                }

                Range0 = lrv;
                Range100 = urv;
            }
        }

        private void AntennaTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change except DisplayValueText triggers a recompute.
            if (e.PropertyName != "DisplayValueText")
            {
                UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change except ValidatedDisplayValueConverted triggers a recompute.
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            if (!disposed)
            {
                // Without an extension length parameter, null is passed to both provider calls.
                // AntennaTypeParameter and DeviceControlInformationProvider must both be set
                // before this runs.
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                SealType = DeviceControlInformationProvider.ProvideSealType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
