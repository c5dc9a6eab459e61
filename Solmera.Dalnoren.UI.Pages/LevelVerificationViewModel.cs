using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Verification page. It subscribes to live level, ullage, volume and variable readings and
    /// keeps Range0 and Range100 taken from either the level range or the ullage range. The choice
    /// depends on whether the PV is assigned to distance.
    /// </summary>
    public class LevelVerificationViewModel : DevicePageBase
    {
        /// <summary>
        /// Once set, this stops refresh and antenna handlers from doing further work, since
        /// callbacks can still arrive after Dispose.
        /// </summary>
        private bool disposed;

        #region Fields

        /// <summary>
        /// Backing fields go through Set, so bound views are notified when the values change.
        /// </summary>
        private bool isPvDistance;
        private double range0;
        private double range100;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;

        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;

        #endregion

        #region Constructor

        internal LevelVerificationViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // This is a resource key resolved by the label, not display text.
            Label.Reference = "STR_LevelVerification";
        }

        #endregion

        #region NotifyPropertyChanged

        public override string Name
        {
            get { return "LevelVerification"; }
        }

        /// <summary>Gets or sets the antenna type.</summary>
        /// <value>The antenna type.</value>
        public DeviceControlAntennaType AntennaType
        {
            get { return antennaType; }
            set { Set(nameof(AntennaType), ref antennaType, value); }
        }

        /// <summary>Gets or sets the seal type.</summary>
        /// <value>The seal type.</value>
        public DeviceControlSealType SealType
        {
            get { return sealType; }
            set { Set(nameof(SealType), ref sealType, value); }
        }

        /// <summary>Gets or sets the transmitter head type.</summary>
        /// <value>The transmitter head type.</value>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        /// <summary>Gets or sets the device control information provider.</summary>
        /// <value>The device control information provider.</value>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>Gets the variable mapping provider.</summary>
        /// <value>The variable mapping provider.</value>
        public VariableMappingProvider MappingProvider { get; internal set; }

        /// <summary>Gets a value indicating whether [is pv distance].</summary>
        public bool IsPvDistance
        {
            get { return isPvDistance; }
            private set { Set(nameof(IsPvDistance), ref isPvDistance, value); }
        }

        /// <summary>Gets the Range0.</summary>
        public double Range0
        {
            get { return range0; }
            private set { Set(nameof(Range0), ref range0, value); }
        }

        /// <summary>Gets the Range100.</summary>
        public double Range100
        {
            get { return range100; }
            private set { Set(nameof(Range100), ref range100, value); }
        }

        /// <summary>Gets the Percent of Range <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PercOfRangeValueParameter { get; internal set; }

        /// <summary>Gets the Percent of Range Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PercOfRangeStatusParameter { get; internal set; }

        /// <summary>Gets the Scaled Variable Name <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ScaledVarNameParameter { get; internal set; }

        /// <summary>Gets the User Defined Variable Name <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UserVarNameParameter { get; internal set; }

        /// <summary>Gets the PV Assignment <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PVAssignmentParameter { get; internal set; }

        /// <summary>Gets the PV Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        /// <summary>Gets the PV Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel CurrentStatusParameter { get; internal set; }

        /// <summary>Gets the Reference Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>Gets the Tank Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Tank Shape Width <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        /// <summary>Gets the Tank Bottom Offset <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>Gets the Tank Top Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Bottom Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Tank End Shape Length <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>Gets the Level Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel LevelValueParameter { get; internal set; }

        /// <summary>Gets the Tank Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>Gets the Tank Bottom Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>Gets the Tank Top Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>Gets the Tank End Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>Gets the Mounting Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>Gets the Product Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>Gets the Antenna Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get { return antennaTypeParameter; }
            internal set
            {
                // Each non-null value gets AntennaTypeChanged attached. Dispose detaches it only
                // from the parameter held at that time, so this should be assigned once.
                antennaTypeParameter = value;
                if (antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        /// <summary>Gets the Antenna Extension Length <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get { return antennaExtensionLengthParameter; }
            internal set
            {
                // Same pattern as the antenna type. Changes here recompute both antenna and seal
                // type.
                antennaExtensionLengthParameter = value;
                if (antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }

        /// <summary>Gets the Variable Map 1 <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel VarMap1Parameter { get; set; }

        /// <summary>Gets the Variable Map 2 <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel VarMap2Parameter { get; set; }

        /// <summary>Gets the Variable Map 3 <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel VarMap3Parameter { get; set; }

        /// <summary>Gets the Level Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel LevelStatusParameter { get; set; }

        /// <summary>Gets the Ullage Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UllageValueParameter { get; set; }

        /// <summary>Gets the Ullage Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UllageStatusParameter { get; set; }

        /// <summary>Gets the Level Rate Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel LevelRateValueParameter { get; set; }

        /// <summary>Gets the Level Rate Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel LevelRateStatusParameter { get; set; }

        /// <summary>Gets the Signal Strength Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel SignalStrengthValueParameter { get; set; }

        /// <summary>Gets the Signal Strength Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel SignalStrengthStatusParameter { get; set; }

        /// <summary>Gets the Volume Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel VolumeValueParameter { get; set; }

        /// <summary>Gets the Volume Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel VolumeStatusParameter { get; set; }

        /// <summary>Gets the Aux Percent of Range Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel AuxPercOfRangeValueParameter { get; set; }

        /// <summary>Gets the Aux Percent of Range Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel AuxPercOfRangeStatusParameter { get; set; }

        /// <summary>Gets the Signal Quality Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel SignalQualityValueParameter { get; set; }

        /// <summary>Gets the Signal Quality Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel SignalQualityStatusParameter { get; set; }

        /// <summary>Gets the Temperature Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel TemperatureValueParameter { get; set; }

        /// <summary>Gets the Temperature Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel TemperatureStatusParameter { get; set; }

        /// <summary>Gets the Scaled Variable Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel ScaledVariableValueParameter { get; set; }

        /// <summary>Gets the Scaled Variable Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel ScaledVariableStatusParameter { get; set; }

        /// <summary>Gets the Useer Defined Value <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UserDefVariableValueParameter { get; set; }

        /// <summary>Gets the Useer Defined Status <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UserDefVariableStatusParameter { get; set; }

        /// <summary>Gets the Level LRV <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel LevelLRVParameter { get; set; }

        /// <summary>Gets the Level URV <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel LevelURVParameter { get; set; }

        /// <summary>Gets the Ullage LRV <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UllageLRVParameter { get; set; }

        /// <summary>Gets the ullage URV <see cref="IParameterViewModel"/>.</summary>
        internal IParameterViewModel UllageURVParameter { get; set; }

        /// <summary>Gets distance assignment value.</summary>
        internal int DistanceAssignmentValue { private get; set; }

        #endregion

        #region Methods

        /// <summary>Subscribes all parameters for updates and then loads.</summary>
        public override void Load()
        {
            // The subscription is created only when none exists yet, so calling Load again reuses
            // it. The check does not create a second one. All fifteen parameters in the list must
            // be assigned before this point, because Info.Name is read through each without a null
            // check.
            if (!Subscriptions.Any())
            {
                List<string> subParams = new List<string>()
                {
                    LevelValueParameter.DeviceParameter.Info.Name,
                    LevelStatusParameter.DeviceParameter.Info.Name,
                    UllageValueParameter.DeviceParameter.Info.Name,
                    UllageStatusParameter.DeviceParameter.Info.Name,
                    VolumeValueParameter.DeviceParameter.Info.Name,
                    VolumeStatusParameter.DeviceParameter.Info.Name,
                    ScaledVarNameParameter.DeviceParameter.Info.Name,
                    ScaledVariableValueParameter.DeviceParameter.Info.Name,
                    ScaledVariableStatusParameter.DeviceParameter.Info.Name,
                    UserDefVariableValueParameter.DeviceParameter.Info.Name,
                    UserDefVariableStatusParameter.DeviceParameter.Info.Name,
                    PercOfRangeValueParameter.DeviceParameter.Info.Name,
                    PercOfRangeStatusParameter.DeviceParameter.Info.Name,
                    CurrentValueParameter.DeviceParameter.Info.Name,
                    CurrentStatusParameter.DeviceParameter.Info.Name,
                };

                // The returned id goes into Subscriptions, which is what the guard above tests.
                SubscriptionId subId = UipTools.Device.CreateSubscription(
                    subParams,
                    5000,
                    SubscriptionMode.AllImmediate,
                    null);

                Subscriptions.Add(subId);
            }

            // Runs after the subscription exists, whether it was just created or kept from an
            // earlier Load.
            base.Load();
        }

        /// <summary>Refreshes the values callback.</summary>
        protected override void RefreshValuesCallback()
        {
            // Variable data is updated before the range ends, and both complete before the base
            // callback runs.
            this.UpdateVariables();
            this.UpdatePvRangeInfo();
            base.RefreshValuesCallback();
        }

        /// <summary>Forces the refresh values callback.</summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same order as the regular refresh callback.
            this.UpdateVariables();
            this.UpdatePvRangeInfo();
            base.ForceRefreshValuesCallback();
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. The flag then makes sure the handlers are detached
            // at most once, even if Dispose is called repeatedly.
            base.Dispose(disposing);

            if (!this.disposed)
            {
                if (antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
                }

                if (antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
                }

                this.disposed = true;
            }
        }

        private void UpdateVariables()
        {
            if (!this.disposed)
            {
                // MappingProvider must be assigned before the first refresh, since it is used
                // without a null check.
                this.MappingProvider.UpdateVariableData(Parameters);
            }
        }

        private void UpdatePvRangeInfo()
        {
            if (!this.disposed)
            {
                // Level is the default. A missing or non-integer PV assignment display value keeps
                // the level range. For example, with DistanceAssignmentValue 3, a display value of
                // "3" selects the ullage range, while "2" or "abc" keeps the level range.
                bool isPvDistance = false;

                int pvAssignmentValue;
                if (this.PVAssignmentParameter.DisplayValue != null && int.TryParse(this.PVAssignmentParameter.DisplayValue, out pvAssignmentValue))
                {
                    if (pvAssignmentValue == this.DistanceAssignmentValue)
                    {
                        isPvDistance = true;
                    }
                }

                // Assigned before choosing the sources, because the branch below reads the
                // property rather than the local.
                this.IsPvDistance = isPvDistance;

                // Each end defaults to 0 and is replaced only when its converted value is a boxed
                // float. For example, an LRV of 0.5f with an URV that converts to null or to a
                // double gives Range0 0.5 and Range100 0.
                double lrv = 0;
                double urv = 0;

                IParameterViewModel lrvSource = this.LevelLRVParameter;
                IParameterViewModel urvSource = this.LevelURVParameter;

                if (this.IsPvDistance)
                {
                    lrvSource = this.UllageLRVParameter;
                    urvSource = this.UllageURVParameter;
                }

                float flt_lrv;
                float flt_urv;
                // The unbox to float happens only after the type test. A double or any other type
                // leaves the default in place instead of throwing.
                object value = lrvSource.ValidatedDisplayValueConverted;
                if (value is float)
                {
                    flt_lrv = (float)value;
                    lrv = flt_lrv;
                }

                value = urvSource.ValidatedDisplayValueConverted;
                if (value is float)
                {
                    flt_urv = (float)value;
                    urv = flt_urv;
                }

                // Both ends are written on every refresh, so a source that stops converting resets
                // its end to 0.
                this.Range0 = lrv;
                this.Range100 = urv;
            }
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except DisplayValueText recomputes antenna and seal type.
            if (e.PropertyName != nameof(IParameterViewModel.DisplayValueText))
            {
                this.UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except ValidatedDisplayValueConverted recomputes antenna and
            // seal type.
            if (e.PropertyName != nameof(IParameterViewModel.ValidatedDisplayValueConverted))
            {
                this.UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                // Both calls take the same two inputs. The extension value is passed as null when
                // no extension parameter was assigned. DeviceControlInformationProvider and
                // AntennaTypeParameter must both be set before any change event arrives.
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }

        #endregion
    }
}
