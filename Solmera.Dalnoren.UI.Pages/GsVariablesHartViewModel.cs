namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;

    /// <summary>
    ///   Represents the Variables page in the General-Start button.
    /// </summary>
    /// <seealso cref="WizardPageBase" />
    public class GsVariablesHartViewModel : WizardPageBase
    {
        private bool disposed;

        private IList<IParameterViewModel> variableAssignments;
        private IDictionary<string, bool> variableUnitAvailabilityMap;
        private bool pvUnitAvailable;
        private bool svUnitAvailable;
        private bool tvUnitAvailable;
        private bool qvUnitAvailable;
        private IDictionary<int, object> variableUnitsMap;
        /// <summary>
        /// Stays true until LoopCurrentMode first yields parseable values. While it is true, a mode
        /// change updates the label and enabled state but never rewrites AddressLocal.
        /// </summary>
        private bool isInitialRead = true;
        private bool isPollingAddressEnabled = true;

        internal GsVariablesHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_Variables";
            PrimaryVariableLabel = new LocalizedString("STR_PrimaryVariable");
            // Fixed slots by index: 0 PV, 1 SV, 2 TV, 3 QV. Each holds a resolved unit parameter,
            // a LocalizedString, another mapped object or null.
            UnitsMapping = new object[4];

            // Address and loop current mode are kept apart from Parameters because they are read
            // and written with dedicated HART commands here.
            this.LocalParameters = new ParameterCache(this.UipTools.Device);
            this.LocalParameters.AddParameter("AddressLocal");
            this.LocalParameters.AddParameter("LoopCurrentMode");

            this.LocalParameters["LoopCurrentMode"].PropertyChanged += this.LoopCurrentModeChanged;

            int loopCurrentModeValue;

            // Only a cached value of exactly 1 switches to the 4-20 label and disables the polling
            // address. Unparseable or other values keep the defaults.
            if (int.TryParse(this.LocalParameters["LoopCurrentMode"].DisplayValue, out loopCurrentModeValue) &&
                loopCurrentModeValue == 1)
            {
                PrimaryVariableLabel.Reference = "STR_PrimaryVariable4_20";
                this.isPollingAddressEnabled = false;
            }
        }

        public override string Name
        {
            get { return "Variables"; }
        }

        public ParameterCache LocalParameters { get; }

        /// <summary>
        ///   Gets the variable assignments.
        /// </summary>
        /// <value>
        ///   The variable assignments.
        /// </value>
        public IList<IParameterViewModel> VariableAssignments
        {
            get
            {
                return this.variableAssignments;
            }

            internal set
            {
                // A non-null list must hold at least four entries, because indexes 0 to 3 are
                // subscribed directly.
                if (!ReferenceEquals(VariableAssignments, value))
                {
                    this.variableAssignments = value;

                    if (value != null)
                    {
                        this.VariableAssignments[0].PropertyChanged += this.PvChanged;
                        this.VariableAssignments[1].PropertyChanged += this.SvChanged;
                        this.VariableAssignments[2].PropertyChanged += this.TvChanged;
                        this.VariableAssignments[3].PropertyChanged += this.QvChanged;

                        // Both updates do nothing until their map is also set. Each map setter
                        // re-runs its update, so assignment order does not matter.
                        this.UpdateUnitsMapping();
                        this.UpdateUnitsAvailability();
                    }
                }
            }
        }

        /// <summary>
        ///   Gets a value indicating whether the PV unit is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the PV unit is available; otherwise, <c>false</c>.
        /// </value>
        public bool PvUnitAvailable
        {
            get
            {
                return this.pvUnitAvailable;
            }

            private set
            {
                Set(nameof(PvUnitAvailable), ref this.pvUnitAvailable, value);
            }
        }

        /// <summary>
        ///   Gets a value indicating whether the SV unit is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the SV unit is available; otherwise, <c>false</c>.
        /// </value>
        public bool SvUnitAvailable
        {
            get
            {
                return this.svUnitAvailable;
            }

            private set
            {
                Set(nameof(SvUnitAvailable), ref this.svUnitAvailable, value);
            }
        }

        /// <summary>
        ///   Gets a value indicating whether the TV unit is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the TV unit is available; otherwise, <c>false</c>.
        /// </value>
        public bool TvUnitAvailable
        {
            get
            {
                return this.tvUnitAvailable;
            }

            private set
            {
                Set(nameof(TvUnitAvailable), ref this.tvUnitAvailable, value);
            }
        }

        /// <summary>
        ///   Gets a value indicating whether the QV unit is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the QV unit is available; otherwise, <c>false</c>.
        /// </value>
        public bool QvUnitAvailable
        {
            get
            {
                return this.qvUnitAvailable;
            }

            private set
            {
                Set(nameof(QvUnitAvailable), ref this.qvUnitAvailable, value);
            }
        }

        public object[] UnitsMapping { get; }

        public LocalizedString PrimaryVariableLabel { get; }

        public bool IsPollingAddressEnabled
        {
            get
            {
                return this.isPollingAddressEnabled;
            }

            private set
            {
                Set(nameof(IsPollingAddressEnabled), ref this.isPollingAddressEnabled, value);
            }
        }

        /// <summary>
        ///   Gets the length unit parameter.
        /// </summary>
        /// <value>
        ///   The length unit parameter.
        /// </value>
        internal IParameterViewModel LengthUnitParameter { get; set; }

        /// <summary>
        ///   Gets the velocity unit parameter.
        /// </summary>
        /// <value>
        ///   The velocity unit parameter.
        /// </value>
        internal IParameterViewModel VelocityUnitParameter { get; set; }

        /// <summary>
        ///   Gets the volume unit parameter.
        /// </summary>
        /// <value>
        ///   The volume unit parameter.
        /// </value>
        internal IParameterViewModel VolumeUnitParameter { get; set; }

        /// <summary>
        ///   Gets the temperature unit parameter.
        /// </summary>
        /// <value>
        ///   The temperature unit parameter.
        /// </value>
        internal IParameterViewModel TemperatureUnitParameter { get; set; }

        /// <summary>
        ///   Gets the user variable unit parameter.
        /// </summary>
        /// <value>
        ///   The user variable unit parameter.
        /// </value>
        internal IParameterViewModel UserVarUnitParameter { get; set; }

        /// <summary>
        ///   Gets the scaled variable unit parameter.
        /// </summary>
        /// <value>
        ///   The scaled variable unit parameter.
        /// </value>
        internal IParameterViewModel ScaledVarUnitParameter { get; set; }

        /// <summary>
        ///   Gets the software function active parameter.
        /// </summary>
        internal IParameterViewModel SoftwareFuncActiveParameter { get; set; }
        /// <summary>
        ///   Gets the variable units map.
        /// </summary>
        /// <value>
        ///   The variable units map.
        /// </value>
        internal IDictionary<int, object> VariableUnitsMap
        {
            get
            {
                return this.variableUnitsMap;
            }

            set
            {
                if (!ReferenceEquals(VariableUnitsMap, value))
                {
                    this.variableUnitsMap = value;

                    UpdateUnitsMapping();
                }
            }
        }

        /// <summary>
        ///   Gets the variable unit availability map.
        /// </summary>
        /// <value>
        ///   The variable unit availability map.
        /// </value>
        internal IDictionary<string, bool> VariableUnitAvailabilityMap
        {
            get
            {
                return this.variableUnitAvailabilityMap;
            }

            set
            {
                if (!ReferenceEquals(VariableUnitAvailabilityMap, value))
                {
                    this.variableUnitAvailabilityMap = value;

                    this.UpdateUnitsAvailability();
                }
            }
        }

        /// <summary>
        ///   Translates all view-model strings to the current language.
        /// </summary>
        public override void Translate()
        {
            // Base translations.
            base.Translate();
            PrimaryVariableLabel.Translate();
            this.LocalParameters.Translate();
            // Only LocalizedString slots need translating. Parameter entries and null slots are
            // skipped.
            foreach (object units in UnitsMapping)
            {
                LocalizedString localizedString = units as LocalizedString;

                if (localizedString != null)
                {
                    localizedString.Translate();
                }
            }
        }

        /// <summary>
        ///   Checks whether any of the underlying parameters has an error with the specified status.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>
        ///   <c>true</c> if any of the underlying parameters has the specified status; otherwise, false.
        /// </returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            bool checkResult = this.LocalParameters.CheckStatusError(errorStatus);

            return checkResult ? true : base.CheckStatusError(errorStatus);
        }

        /// <summary>
        ///   Checks for a communication error in any of the underlying parameters.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if any of the underlying parameters has a communication error; otherwise, false.
        /// </returns>
        protected override bool CheckStatusError()
        {
            bool checkResult = this.LocalParameters.HasStatusError;

            return checkResult ? true : base.CheckStatusError();
        }

        /// <summary>
        ///   Retrieves the current values for the underlying parameters.
        /// </summary>
        /// <param name="operationCallback">
        ///   The callback to be executed when the operation ends; if all parameters have been initialized and have valid readings.
        /// </param>
        /// <remarks>
        ///   Should be executed within the context of an asynchronous method.
        /// </remarks>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Generic parameters are disabled first. ReadLoopConfiguration then disables the local
            // ones before any HART read.
            this.Parameters.DisableParameters();

            // false lets a cached, good-quality loop configuration be reused. true forces the 100
            // ms age check.
            this.ReadLoopConfiguration(false);

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        ///   Updates the current values for the underlying device parameters.
        /// </summary>
        /// <param name="operationCallback">
        ///   The callback to be executed when the operation ends; if all parameters have been initialized and have valid readings.
        /// </param>
        /// <remarks>
        ///   Should be executed within the context of an asynchronous method.
        /// </remarks>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            this.Parameters.DisableParameters();

            this.ReadLoopConfiguration(true);

            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        ///   Applies the configuration to the underlying device parameters.
        /// </summary>
        /// <param name="operationCallback">The optional operation callback to be invoked when the changes are applied successfully.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Loop configuration goes out through its own HART command before the generic
            // parameters are applied.
            this.WriteLoopConfiguration();

            this.Parameters.ApplyChanges(false);

            // Update the presentation units and number of decimals for the Level, Vessel, and Volume.
            this.UipTools.PresentationUnits?.Update();

            // Unlocking and the callback are done here, since this override does not call
            // base.ApplyChangesSync.
            this.UnlockCommunication();

            // The callback is skipped if the page was disposed while the write was running.
            if (!this.disposed)
            {
                operationCallback?.Invoke();
            }
        }

        /// <summary>
        ///   Checks for a validation error in any of the underlying parameters.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if any of the underlying parameters has a validation error; otherwise, false.
        /// </returns>
        protected override bool CheckValidationError()
        {
            bool checkResult = this.LocalParameters.HasValidationError;

            return checkResult ? true : base.CheckValidationError();
        }

        /// <summary>
        ///   Checks whether the device parameters have been updated.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if there is at least one device value updated; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CheckValuesUpdated()
        {
            bool checkResult = this.LocalParameters.HasValuesUpdated;

            return checkResult ? true : base.CheckValuesUpdated();
        }

        /// <summary>
        ///   Checks whether the display value has been updated.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if there is at least one device value updated compared to the display value; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CheckUnsavedChanges()
        {
            bool checkResult = this.LocalParameters.HasValuesUpdated;

            return checkResult ? true : base.CheckUnsavedChanges();
        }

        /// <summary>
        ///   Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
        ///   unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early, so the handlers are removed only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Mirrors the four subscriptions made in the VariableAssignments setter.
                if (VariableAssignments != null)
                {
                    this.VariableAssignments[0].PropertyChanged -= this.PvChanged;
                    this.VariableAssignments[1].PropertyChanged -= this.SvChanged;
                    this.VariableAssignments[2].PropertyChanged -= this.TvChanged;
                    this.VariableAssignments[3].PropertyChanged -= this.QvChanged;
                }

                // Detached before disposing the cache, so no mode change reaches this page
                // afterwards.
                this.LocalParameters["LoopCurrentMode"].PropertyChanged -= this.LoopCurrentModeChanged;
                this.LocalParameters.Dispose();
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        private void LoopCurrentModeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != nameof(IParameterViewModel.DisplayValue))
            {
                return;
            }

            if (sender != null)
            {
                IParameterViewModel loopCurrentModeParameter = sender as IParameterViewModel;

                if (loopCurrentModeParameter != null)
                {
                    int addrLocal = -1;
                    // An unparseable value returns before isInitialRead is cleared. The first
                    // parseable pair is therefore still treated as the initial read.
                    if (!int.TryParse(this.LocalParameters["AddressLocal"].DisplayValue, out addrLocal))
                    {
                        return;
                    }

                    int loopCurrentMode = -1;
                    if (!int.TryParse(loopCurrentModeParameter.DisplayValue, out loopCurrentMode))
                    {
                        return;
                    }

                    if (loopCurrentMode == 0)
                    {
                        // Address 0 is only valid in 4-20 mode. Outside the initial read it is
                        // bumped to 1 when loop current mode is turned off.
                        if (addrLocal == 0 && !this.isInitialRead)
                        {
                            LocalParameters["AddressLocal"].DisplayValue = "1";
                        }

                        PrimaryVariableLabel.Reference = "STR_PrimaryVariable";
                        IsPollingAddressEnabled = true;
                    }
                    else
                    {
                        // When Polling Address is not 0, the Operating Mode should be Multidrop, and Loop Current Mode is Disabled.
                        if (!this.isInitialRead)
                        {
                            LocalParameters["AddressLocal"].DisplayValue = "0";
                        }

                        PrimaryVariableLabel.Reference = "STR_PrimaryVariable4_20";
                        IsPollingAddressEnabled = false;
                    }

                    // Later changes come from the user, so from here on the address is adjusted to
                    // match the mode.
                    if (this.isInitialRead)
                    {
                        this.isInitialRead = false;
                    }
                }
            }
        }

        /// <summary>
        ///   Updates the units mapping array between PV, SV, TV, and QV with their respective unit parameter values.
        /// </summary>
        private void UpdateUnitsMapping()
        {
            if (this.VariableAssignments != null && this.VariableUnitsMap != null)
            {
                this.SetUnitsMapping(0, this.VariableAssignments[0].DisplayValue);

                this.SetUnitsMapping(1, this.VariableAssignments[1].DisplayValue);

                this.SetUnitsMapping(2, this.VariableAssignments[2].DisplayValue);

                this.SetUnitsMapping(3, this.VariableAssignments[3].DisplayValue);
            }
        }

        /// <summary>
        ///   Updates the availability state for the PV, SV, TV, and QV units.
        /// </summary>
        private void UpdateUnitsAvailability()
        {
            if (this.VariableAssignments != null && this.VariableUnitAvailabilityMap != null)
            {
                bool available;
                // A display value missing from the map leaves available false, so an unknown
                // assignment shows its unit as unavailable.
                this.VariableUnitAvailabilityMap.TryGetValue(this.VariableAssignments[0].DisplayValue, out available);
                this.PvUnitAvailable = available;

                this.VariableUnitAvailabilityMap.TryGetValue(this.VariableAssignments[1].DisplayValue, out available);
                this.SvUnitAvailable = available;

                this.VariableUnitAvailabilityMap.TryGetValue(this.VariableAssignments[2].DisplayValue, out available);
                this.TvUnitAvailable = available;

                this.VariableUnitAvailabilityMap.TryGetValue(this.VariableAssignments[3].DisplayValue, out available);
                this.QvUnitAvailable = available;
            }
        }

        /// <summary>
        ///   Invoked when the PV-mapping value has changed.
        /// </summary>
        /// <param name="sender">The event's source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PvChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                IParameterViewModel pvParameter = sender as IParameterViewModel;

                if (pvParameter != null)
                {
                    SetUnitsMapping(0, pvParameter.DisplayValue);

                    bool available;
                    // As in UpdateUnitsAvailability, a missing key yields false.
                    this.VariableUnitAvailabilityMap.TryGetValue(pvParameter.DisplayValue, out available);
                    this.PvUnitAvailable = available;
                }
            }
        }

        /// <summary>
        ///   Invoked when the SV-mapping value has changed.
        /// </summary>
        /// <param name="sender">The event's source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void SvChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                IParameterViewModel svParameter = sender as IParameterViewModel;

                if (svParameter != null)
                {
                    SetUnitsMapping(1, svParameter.DisplayValue);

                    bool available;
                    this.VariableUnitAvailabilityMap.TryGetValue(svParameter.DisplayValue, out available);
                    this.SvUnitAvailable = available;
                }
            }
        }

        /// <summary>
        ///   Invoked when the TV-mapping value has changed.
        /// </summary>
        /// <param name="sender">The event's source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void TvChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                IParameterViewModel tvParameter = sender as IParameterViewModel;

                if (tvParameter != null)
                {
                    SetUnitsMapping(2, tvParameter.DisplayValue);

                    bool available;
                    this.VariableUnitAvailabilityMap.TryGetValue(tvParameter.DisplayValue, out available);
                    this.TvUnitAvailable = available;
                }
            }
        }

        /// <summary>
        ///   Invoked when the QV-mapping value has changed.
        /// </summary>
        /// <param name="sender">The event's source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void QvChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                IParameterViewModel qvParameter = sender as IParameterViewModel;

                if (qvParameter != null)
                {
                    SetUnitsMapping(3, qvParameter.DisplayValue);

                    bool available;
                    this.VariableUnitAvailabilityMap.TryGetValue(qvParameter.DisplayValue, out available);
                    this.QvUnitAvailable = available;
                }
            }
        }

        /// <summary>
        ///   Sets the unit map value according to the index and the variable map.
        /// </summary>
        /// <param name="index">The index in the unit map array to be set.</param>
        /// <param name="variableMapping">The variable mapping.</param>
        private void SetUnitsMapping(int index, string variableMapping)
        {
            // An empty assignment leaves the previous slot content unchanged.
            if (string.IsNullOrEmpty(variableMapping))
            {
                return;
            }

            int variableIndex;
            // A failed parse sets variableIndex to 0, so non-numeric text such as "abc" maps like
            // "0". Only explicit negatives such as "-1" are rejected.
            int.TryParse(variableMapping, out variableIndex);

            if (variableIndex < 0)
            {
                return;
            }

            object mappedParameter;
            // A missing key leaves mappedParameter null, which clears the slot.
            this.VariableUnitsMap.TryGetValue(variableIndex, out mappedParameter);

            // A string entry is a parameter name resolved through Parameters. Any other object is
            // stored as-is.
            string mappedParameterName = mappedParameter as string;

            if (mappedParameterName != null)
            {
                mappedParameter = Parameters[mappedParameterName];
            }

            UnitsMapping[index] = mappedParameter;

            RaisePropertyChanged(nameof(UnitsMapping));
        }

        private void ReadLoopConfiguration(bool forceRefresh)
        {
            bool readFromField = false;

            // Disable parameters to avoid exceptions because Validation and Parsing of Real64 for Loop Configuration Parameter. OD-Parameter no need to validate.
            this.LocalParameters.DisableParameters();

            //// Read this configuration from the device when these parameters are in an unknown state.
            if ((!this.LocalParameters["LoopCurrentMode"].IsInitialized ||
                 this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality !=
                 ParameterDataQuality.Good || !this.LocalParameters["AddressLocal"].IsInitialized ||
                 this.LocalParameters["AddressLocal"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good) ||
                forceRefresh)
            {
                //// If one of the parameters has no knowledge, read both again. 
                if (this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good ||
                    this.LocalParameters["AddressLocal"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good)
                {
                    readFromField = true;
                }
                else
                {
                    // Check with timestamps
                    uint tolerance = (uint)((forceRefresh) ? 100 : -1);

                    IParameter iParameter = this.LocalParameters["AddressLocal"].DeviceParameter;

                    if (iParameter.Value.DeviceValue == null ||
                        (DateTime.Now - iParameter.Value.Timestamp).TotalMilliseconds > tolerance)
                    {
                        readFromField = true;
                    }
                    else
                    {
                        // Recent enough, so the cached value is refreshed instead of querying the
                        // device.
                        iParameter.Value.Refresh();
                    }

                    // One command returns both values, so LoopCurrentMode is checked only while no
                    // read is pending.
                    if (!readFromField)
                    {
                        iParameter = this.LocalParameters["LoopCurrentMode"].DeviceParameter;
                        if (iParameter.Value.DeviceValue == null ||
                            (DateTime.Now - iParameter.Value.Timestamp).TotalMilliseconds > tolerance)
                        {
                            readFromField = true;
                        }
                        else
                        {
                            iParameter.Value.Refresh();
                        }
                    }
                }
            }
            else
            {
                // Only this path re-enables the local parameters within this method.
                this.LocalParameters.EnableParameters();
            }

            if (readFromField)
            {
                HartCommandData cmd = new HartCommandData((ushort)HartCommandData.KnownCommand.ReadLoopConfiguration, new byte[0]);

                List<HartDataRequest> requests = new List<HartDataRequest>();
                List<HartDataResponse> datares = new List<HartDataResponse>();

                requests.Add(new HartDataRequest(cmd));

                // Fails with a cast exception unless the device is a FieldDevice whose data
                // service is a HartDeviceDataService.
                datares = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(
                    requests,
                    QueuePriority.High,
                    Int32.MaxValue);

                ReadResult readResAddressLocal = new ReadResult("AddressLocal");
                ReadResult readResLoopcurrentmode = new ReadResult("LoopCurrentMode");

                // The reply must echo the command and carry exactly four bytes. Byte 2 is the
                // address and byte 3 the loop current mode, normalized to 0 or 1. For example,
                // bytes 2 and 3 of 5 and 3 give address 5 and mode 1.
                if (datares.Count > 0 && datares[0].CommandData.CommandNumber == (int)HartCommandData.KnownCommand.ReadLoopConfiguration && datares[0].CommandData.Data.Length == 4)
                {
                    readResAddressLocal.SetResult(datares[0].CommandData.Data[2], ReadStatus.Successful, datares[0].Timestamp);
                    readResLoopcurrentmode.SetResult((datares[0].CommandData.Data[3] == 0) ? 0 : 1,
                                                      ReadStatus.Successful,
                                                      datares[0].Timestamp);
                }
                else
                {
                    // Any other reply marks both values invalid with a local timestamp.
                    DateTime timestamp = DateTime.Now;
                    readResAddressLocal.SetResult(null, ReadStatus.InvalidReading, timestamp);
                    readResLoopcurrentmode.SetResult(null, ReadStatus.InvalidReading, timestamp);
                }

                this.LocalParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(readResAddressLocal);
                this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(readResLoopcurrentmode);

            }
        }

        private void WriteLoopConfiguration()
        {
            // Nothing is sent unless one value changed. If either changed, both are sent together.
            if (!LocalParameters["LoopCurrentMode"].DisplayValueUpdated &&
                !LocalParameters["AddressLocal"].DisplayValueUpdated)
            {
                return;
            }

            WriteResult result1, result2;

            // Request byte 0 is the polling address and byte 1 the loop current mode.
            HartCommandData cmd = new HartCommandData(6, new byte[2]);
            // Any display value other than "0" sends 1.
            cmd.Data[1] = (LocalParameters["LoopCurrentMode"].DisplayValue == "0") ? (byte)0 : (byte)1;
            result2 = new WriteResult("LoopCurrentMode", cmd.Data[1]);

            // The address must fit a byte (0 to 255). Text such as "300" or "-1" marks both
            // results invalid, and no command is sent.
            if (!byte.TryParse(LocalParameters["AddressLocal"].DisplayValue, out cmd.Data[0]))
            {
                DateTime timestamp = DateTime.Now;
                result1 = new WriteResult("AddressLocal", null);
                result1.SetResult(null, WriteStatus.InvalidWriteValue, timestamp);

                result2 = new WriteResult("LoopCurrentMode", null);
                result2.SetResult(null, WriteStatus.InvalidWriteValue, timestamp);
            }
            else
            {
                result1 = new WriteResult("AddressLocal", cmd.Data[0]);
            }

            // Only when parse allowed
            if (result1.Status != WriteStatus.InvalidWriteValue)
            {
                List<HartDataRequest> requests = new List<HartDataRequest>();
                List<HartDataResponse> datares = new List<HartDataResponse>();

                requests.Add(new HartDataRequest(cmd));

                datares = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(
                    requests,
                    QueuePriority.High,
                    Int32.MaxValue);

                DateTime timestamp = DateTime.Now;

                // The reply must echo command 6 with four bytes. Bytes 2 and 3 are compared with
                // the sent address and mode, and each value is marked separately.
                if (datares.Count > 0 && datares[0].CommandData.CommandNumber == 6 && datares[0].CommandData.Data.Length == 4)
                {
                    if (datares[0].CommandData.Data[2] == cmd.Data[0])
                    {
                        result1.SetResult(cmd.Data[0],
                                          WriteStatus.Successful,
                                          datares[0].Timestamp);
                    }
                    else
                    {
                        result1.SetResult(null,
                                          WriteStatus.InvalidWriteValue,
                                          timestamp);
                    }

                    if (datares[0].CommandData.Data[3] == cmd.Data[1])
                    {
                        result2.SetResult(cmd.Data[1],
                                    WriteStatus.Successful,
                                    datares[0].Timestamp);
                    }
                    else
                    {
                        result2.SetResult(null,
                                          WriteStatus.InvalidWriteValue,
                                          timestamp);
                    }
                }
                else
                {
                    result1.SetResult(null, WriteStatus.InvalidWriteValue, timestamp);
                    result2.SetResult(null, WriteStatus.InvalidWriteValue, timestamp);
                }
            }

            // Results are stored even when nothing was sent, so an invalid address shows up as a
            // write error on both parameters.
            LocalParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(result2);
            LocalParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(result1);
        }
    }
}
