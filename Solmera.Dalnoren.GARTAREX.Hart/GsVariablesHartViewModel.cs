/*
 * Builds the wizard page where a HART device's primary variable and three more device variables
 * are assigned, their engineering units are chosen, and the loop current mode and polling address
 * are set. The constructor registers the page parameters, gives each selector and unit parameter
 * its list of allowed values, and hooks change handlers. Those handlers keep UnitsMapping (the
 * unit shown next to each assigned variable) and the polling-address state up to date. Loop mode
 * and address sit in a separate LocalParameters cache and are read and written through direct HART
 * commands inside the refresh and apply overrides. The base page runs its own parameters
 * afterwards, and every Check override asks the local cache first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// View model class for the Hart7 version of the variable assignment screen.
    /// </summary>
    public class GsVariablesHartViewModel : WizardPageBase
    {
        #region Construction and Disposal

        /// <summary>
        /// Constructor of the GsVariablesHartViewModel class.
        /// </summary>
        /// <param name="uipTools">UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="isOptional">Flag, wether page is an optional wizard page.</param>
        public GsVariablesHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // isInitialRead makes the first LoopCurrentModeChanged pass update only the label and
            // enable state, leaving the address value alone. The field is written directly here,
            // so no change notification is raised during construction.
            this.isInitialRead = true;
            this.isPollingAddressEnabled = true;

            this.Label.Reference = "STR_Variables";
            this.PrimaryVariableLabel = new LocalizedString("STR_PrimaryVariable");

            // These names are the keys for the later Parameters[...] lookups, the validation item
            // setup and the switch in VariableAssignmentChanged, so they must match exactly
            // everywhere.
            this.Parameters.AddParameter("AoutCtrl-PVAssignment");
            this.Parameters.AddParameter("CM_VarMap-V1");
            this.Parameters.AddParameter("CM_VarMap-V2");
            this.Parameters.AddParameter("CM_VarMap-V3");

            this.Parameters.AddParameter("CM_Unit-LengthUnit");
            this.Parameters.AddParameter("CM_Unit-VelocityUnit");
            this.Parameters.AddParameter("CM_Unit-VolumeUnit");
            this.Parameters.AddParameter("CM_Unit-TemperatureUnit");
            this.Parameters.AddParameter("CM_Display-UserVarUnit");
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit");

            this.Parameters.AddParameter("DeviceInfo-SwFuncActive");

            #region Set items for single variable assignment

            // Each entry pairs a raw device value with a localization key. These values are the
            // same codes SetUnitsMapping switches on; for example, 4 (STR_Volume) makes the slot
            // point to CM_Unit-VolumeUnit.
            List<ParameterValidationEntry<uint>> items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(0, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(4, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
            };

            (this.Parameters["AoutCtrl-PVAssignment"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items =
                items;

            #endregion

            #region Set items for triple variable assignment

            // One list instance is shared by V1, V2 and V3, so any later change to its contents
            // shows up in all three selectors. It adds 11 for none, plus several variables the
            // primary variable list does not offer.
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(4, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(10, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(5, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(2, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(3, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(7, "STR_PvPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(8, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
            };

            (this.Parameters["CM_VarMap-V1"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items = items;
            (this.Parameters["CM_VarMap-V2"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items = items;
            (this.Parameters["CM_VarMap-V3"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items = items;

            #endregion

            #region Set items for units

            // Items for CM_Unit-LengthUnit, which SetUnitsMapping uses for level (0) and ullage
            // (1).
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(45, "STR_MetersM"),
                new LocalizedEnumeratedParameterEntry(48, "STR_CentimetersCm"),
                new LocalizedEnumeratedParameterEntry(49, "STR_MillimetersMm"),
                new LocalizedEnumeratedParameterEntry(44, "STR_FeetFt"),
                new LocalizedEnumeratedParameterEntry(47, "STR_InchesIn")
            };

            (this.Parameters["CM_Unit-LengthUnit"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items =
                items;

            // Items for CM_Unit-VolumeUnit, which SetUnitsMapping uses for mapping 4.
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(43, "STR_CubicMetersM3"),
                new LocalizedEnumeratedParameterEntry(41, "STR_LitersL"),
                new LocalizedEnumeratedParameterEntry(112, "STR_CubicFeetFt3"),
                new LocalizedEnumeratedParameterEntry(113, "STR_CubicInchesIn3"),
                new LocalizedEnumeratedParameterEntry(46, "STR_BarrelsBbl"),
                new LocalizedEnumeratedParameterEntry(40, "STR_UsGallonsUsGal"),
                new LocalizedEnumeratedParameterEntry(42, "STR_ImperialGallonsImpGal"),
                new LocalizedEnumeratedParameterEntry(111, "STR_CubicYardsYd3")
            };

            (this.Parameters["CM_Unit-VolumeUnit"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items =
                items;

            // Items for CM_Unit-TemperatureUnit, which SetUnitsMapping uses for mapping 10.
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(32, "STR_DegreeCelciusDegC"),
                new LocalizedEnumeratedParameterEntry(33, "STR_DegreeFahrenheitDegF")
            };

            (this.Parameters["CM_Unit-TemperatureUnit"].ValidationInfo as ValueWithItemsParameterValidation<uint>).
                Items = items;

            // Items for CM_Unit-VelocityUnit, which SetUnitsMapping uses for mapping 2.
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(21, "STR_MetersPerSecondMS"),
                new LocalizedEnumeratedParameterEntry(120, "STR_MetersPerHourMH"),
                new LocalizedEnumeratedParameterEntry(20, "STR_FeetPerSecondFtS"),
                new LocalizedEnumeratedParameterEntry(114, "STR_InchesPerSecondInS"),
                new LocalizedEnumeratedParameterEntry(115, "STR_InchesPerMinuteInMin")
            };

            (this.Parameters["CM_Unit-VelocityUnit"].ValidationInfo as ValueWithItemsParameterValidation<uint>).Items =
                items;

            #endregion

            // Slot 0 belongs to the primary variable and slots 1 to 3 to V1 to V3, matching the
            // index arguments used below and in VariableAssignmentChanged. A slot holds a unit
            // parameter, a LocalizedString message, or null.
            this.UnitsMapping = new object[4];

            // The handlers only react to later DisplayValue changes, so the current values are
            // pushed through SetUnitsMapping explicitly right after subscribing.
            this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["CM_VarMap-V1"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["CM_VarMap-V2"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["CM_VarMap-V3"].PropertyChanged += this.VariableAssignmentChanged;

            this.SetUnitsMapping(0, this.Parameters["AoutCtrl-PVAssignment"].DisplayValue);
            this.SetUnitsMapping(1, this.Parameters["CM_VarMap-V1"].DisplayValue);
            this.SetUnitsMapping(2, this.Parameters["CM_VarMap-V2"].DisplayValue);
            this.SetUnitsMapping(3, this.Parameters["CM_VarMap-V3"].DisplayValue);

            // Loop mode and address are kept out of Parameters, so the base refresh and apply do
            // not handle them. ReadLoopConfiguration and WriteLoopConfiguration move them with
            // their own HART commands instead.
            this.LocalParameters = new ParameterCache(this.UipTools.Device);
            this.LocalParameters.AddParameter("AddressLocal");
            this.LocalParameters.AddParameter("LoopCurrentMode");

            this.LocalParameters["LoopCurrentMode"].PropertyChanged += this.LoopCurrentModeChanged;

            #region set primary variable label and polling address handling

            // ReSharper disable once RedundantDefaultValueAssignment
            int loopCurrentMode = -1;

            // Only a mode that parses as exactly 1 switches to the 4-20 label and disables the
            // polling address. A missing or non-numeric value keeps the defaults set above.
            if (int.TryParse(this.LocalParameters["LoopCurrentMode"].DisplayValue, out loopCurrentMode) &&
                loopCurrentMode == 1)
            {
                this.PrimaryVariableLabel.Reference = "STR_PrimaryVariable4_20";
                this.isPollingAddressEnabled = false;
            }

            #endregion
        }

        #endregion

        #region Private members
        #region LoopCurrentModeChanged

        /// <summary>
        /// Event handler for changed loop current mode.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Arguments for changed loop current mode.</param>
        private void LoopCurrentModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events after disposal are ignored, and so are changes to properties other than
            // DisplayValue.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            if (sender == null)
            {
                return;
            }

            // Only parameter view models can supply the mode value. Any other sender is ignored.
            IParameterViewModel modeParameter = sender as IParameterViewModel;

            if (modeParameter == null)
            {
                return;
            }

            #region check parameter and set polling address
            int pollingAddress = -1;

            // Both address and mode must parse as integers. If either fails, the handler returns
            // before isInitialRead is cleared, so the next event still counts as the initial read.
            if (!int.TryParse(this.LocalParameters["AddressLocal"].DisplayValue, out pollingAddress))
            {
                return;
            }

            int loopCurrentMode = -1;

            if (!int.TryParse(modeParameter.DisplayValue, out loopCurrentMode))
            {
                return;
            }

            // In mode 0, once past the initial read, an address of 0 is rewritten to "1". For
            // example, if the user switches from mode 1 (address 0) to mode 0, the address becomes
            // 1 and the field is enabled.
            if (loopCurrentMode == 0)
            {
                if (pollingAddress == 0 && !this.isInitialRead)
                {
                    this.LocalParameters["AddressLocal"].DisplayValue = "1";
                }

                this.PrimaryVariableLabel.Reference = "STR_PrimaryVariable";
                this.IsPollingAddressEnabled = true;
            }
            else
            {
                // Any non-zero mode, once past the initial read, forces the address to "0" and
                // disables editing of it.
                if (!this.isInitialRead)
                {
                    this.LocalParameters["AddressLocal"].DisplayValue = "0";
                }

                this.PrimaryVariableLabel.Reference = "STR_PrimaryVariable4_20";
                this.IsPollingAddressEnabled = false;
            }

            // The flag is cleared only after a pass in which both values parsed.
            if (this.isInitialRead)
            {
                this.isInitialRead = false;
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Event handler for changed variable assignments.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Arguments for changed variable assignment.</param>
        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same guards as LoopCurrentModeChanged: nothing happens after disposal, and only
            // DisplayValue changes count.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;

            if (parameter == null)
            {
                return;
            }

            // The device parameter name selects the UnitsMapping slot. Senders with other names
            // fall through without any effect.
            switch (parameter.DeviceParameter.Info.Name)
            {
                case "AoutCtrl-PVAssignment":
                    this.SetUnitsMapping(0, parameter.DisplayValue);
                    return;
                case "CM_VarMap-V1":
                    this.SetUnitsMapping(1, parameter.DisplayValue);
                    return;
                case "CM_VarMap-V2":
                    this.SetUnitsMapping(2, parameter.DisplayValue);
                    return;
                case "CM_VarMap-V3":
                    this.SetUnitsMapping(3, parameter.DisplayValue);
                    return;
            }
        }

        /// <summary>
        /// Sets unit mapping for a variable.
        /// </summary>
        /// <param name="index">Index of the variable in the unit mapping array.</param>
        /// <param name="variableMapping">Variable mapping for the variable assigned to the given index.</param>
        private void SetUnitsMapping(int index, string variableMapping)
        {
            // A null or empty value leaves the slot as it was and raises no notification.
            if (string.IsNullOrEmpty(variableMapping))
            {
                return;
            }

            int mapping = -1;

            int.TryParse(variableMapping, out mapping);

            if (mapping < 0)
            {
                return;
            }

            // The parsed code selects what the slot shows. For example, V2 set to "10" puts
            // CM_Unit-TemperatureUnit into slot 2. Codes 0 and 1 both use the length unit.
            switch (mapping)
            {
                case 0:
                    this.UnitsMapping[index] = this.Parameters["CM_Unit-LengthUnit"];
                    break;
                case 1:
                    this.UnitsMapping[index] = this.Parameters["CM_Unit-LengthUnit"];
                    break;
                case 2:
                    this.UnitsMapping[index] = this.Parameters["CM_Unit-VelocityUnit"];
                    break;
                case 4:
                    this.UnitsMapping[index] = this.Parameters["CM_Unit-VolumeUnit"];
                    break;
                case 5:
                    // This cast assumes Device.Options is an R5408DeviceOptions, as do cases 6 and
                    // 9. If signal quality is disabled the slot shows the upgrade message; if it
                    // is enabled the slot is null, so no unit is offered.
                    if (!((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionSignalQualityEnabled)
                    {
                        this.UnitsMapping[index] = new LocalizedString("STR_VariableNotSupportedUpgradeRequired");
                    }
                    else
                    {
                        this.UnitsMapping[index] = null;
                    }
                    break;
                case 6:
                    // Scaled (6) and user-defined (9) variables show their own unit parameter when
                    // the device option is enabled, and the upgrade message otherwise.
                    if (((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled)
                    {
                        this.UnitsMapping[index] = this.Parameters["CM_Display-ScaledVarUnit"];
                    }
                    else
                    {
                        this.UnitsMapping[index] = new LocalizedString("STR_VariableNotSupportedUpgradeRequired");
                    }
                    break;
                case 9:
                    if (((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionUserDefinedVariableEnabled)
                    {
                        this.UnitsMapping[index] = this.Parameters["CM_Display-UserVarUnit"];
                    }
                    else
                    {
                        this.UnitsMapping[index] = new LocalizedString("STR_VariableNotSupportedUpgradeRequired");
                    }
                    break;
                case 10:
                    this.UnitsMapping[index] = this.Parameters["CM_Unit-TemperatureUnit"];
                    break;
                // Code 250, like any unlisted code such as 3, 7 or 11, leaves the slot null.
                case 250:
                    this.UnitsMapping[index] = null;
                    break;
                default:
                    this.UnitsMapping[index] = null;
                    break;
            }

            // The array instance stays the same while a slot is replaced, so the whole property is
            // announced to make bindings re-read it.
            this.RaisePropertyChanged("UnitsMapping");
        }

        /// <summary>
        /// Reads current loop configuration from device.
        /// </summary>
        /// <param name="forceRefresh">Flag indicating whether loop configuration should be refreshed.</param>
        private void ReadLoopConfiguration(bool forceRefresh)
        {
            // Check cached parameters for read access by checking whether a recent value is still cached.
            this.LocalParameters.DisableParameters();

            // needsRead is set only inside the outer branch below. When it stays false, no HART
            // command is sent.
            bool needsRead = false;

            // A read is considered only if a value is uninitialized, either data quality is not
            // Value, or a refresh is forced. Otherwise the cached values are used and the cache is
            // enabled again.
            if (!this.LocalParameters["LoopCurrentMode"].IsInitialized ||
                this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality !=
                ParameterDataQuality.Value ||
                !(this.LocalParameters["AddressLocal"].IsInitialized &&
                  this.LocalParameters["AddressLocal"].DeviceParameter.Value.DataQuality ==
                  ParameterDataQuality.Value) || forceRefresh)
            {
                // If either parameter lacks Value quality, the read happens without any age check.
                if (this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality !=
                    ParameterDataQuality.Value ||
                    this.LocalParameters["AddressLocal"].DeviceParameter.Value.DataQuality !=
                    ParameterDataQuality.Value)
                {
                    needsRead = true;
                }
                else
                {
                    // A forced refresh accepts values at most 100 ms old. For example, a timestamp
                    // 250 ms old gives 250 > 100, so needsRead is set. Without forcing, the limit
                    // is uint.MaxValue, so only a null DeviceValue triggers a read.
                    uint maxAge = (forceRefresh) ? 100 : uint.MaxValue;

                    // Check integrity of handled parameters.
                    // If integrity check fails, values in cache are expired and a refresh is required.
                    IParameter parameter = this.LocalParameters["AddressLocal"].DeviceParameter;

                    // A parameter that passes this check is refreshed from the cache. If it fails,
                    // needsRead is set.
                    if (parameter.Value.DeviceValue == null ||
                        (DateTime.Now - parameter.Value.Timestamp).TotalMilliseconds > maxAge)
                    {
                        needsRead = true;
                    }
                    else
                    {
                        // Reaccess parameter if integrity check has been passed.
                        parameter.Value.Refresh();
                    }

                    // If first parameter was passed do second one...
                    if (!needsRead)
                    {
                        // LoopCurrentMode is checked only if AddressLocal passed. One stale value
                        // is enough to re-read both.
                        parameter = this.LocalParameters["LoopCurrentMode"].DeviceParameter;

                        if (parameter.Value.DeviceValue == null ||
                            (DateTime.Now - parameter.Value.Timestamp).TotalMilliseconds > maxAge)
                        {
                            needsRead = true;
                        }
                        else
                        {
                            // Reaccess parameter if integrity check has been passed.
                            parameter.Value.Refresh();
                        }
                    }
                }
            }
            else
            {
                // The cache was disabled at the start of this method and is re-enabled here only
                // when cached values are used.
                this.LocalParameters.EnableParameters();
            }

            if (needsRead)
            {
                // Send command 7 command manually.
                HartCommandData commandData = new HartCommandData((ushort)HartCommandData.KnownCommand.ReadLoopConfiguration, new byte[0]);
                // One read-loop-configuration request with an empty payload returns address and
                // mode together.
                List<HartDataRequest> requests = new List<HartDataRequest>();

                requests.Add(new HartDataRequest(commandData));

                // The casts assume the device is a FieldDevice whose DataService is a
                // HartDeviceDataService; otherwise they throw InvalidCastException.
                List<HartDataResponse> responses =
                    ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(requests, QueuePriority.Low, int.MaxValue);

                ReadResult addressResult = new ReadResult("AddressLocal");
                ReadResult modeResult = new ReadResult("LoopCurrentMode");

                // The reply counts only if the first response has the same command number and
                // exactly four data bytes. Byte 2 becomes the address, and byte 3 becomes mode 0
                // when it is zero and 1 otherwise. For example, data bytes ending in 5 and 3 give
                // address 5 and mode 1.
                if (responses.Count > 0 && responses[0].CommandData.CommandNumber == (int)HartCommandData.KnownCommand.ReadLoopConfiguration &&
                    responses[0].CommandData.Data.Length == 4)
                {
                    addressResult.SetResult(
                        responses[0].CommandData.Data[2],
                        ReadStatus.Value,
                        responses[0].Timestamp);
                    modeResult.SetResult(
                        (responses[0].CommandData.Data[3] == 0) ? 0 : 1,
                        ReadStatus.Value,
                        responses[0].Timestamp);
                }
                else
                {
                    // If the reply is missing or malformed, both parameters are marked Failed with
                    // the same local timestamp.
                    DateTime now = DateTime.Now;
                    addressResult.SetResult(null, ReadStatus.Failed, now);
                    modeResult.SetResult(null, ReadStatus.Failed, now);
                }

                // Results are stored into the cache whether the read succeeded or failed.
                this.LocalParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(addressResult);
                this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(modeResult);
            }
        }

        /// <summary>
        /// Writes local loop configuration parameters to device.
        /// </summary>
        private void WriteLoopConfiguration()
        {
            // The non-short-circuit | evaluates both flags. The method returns without sending
            // anything when neither mode nor address was edited.
            if (!(this.LocalParameters["LoopCurrentMode"].DisplayValueUpdated |
                  this.LocalParameters["AddressLocal"].DisplayValueUpdated))
            {
                return;
            }

            WriteResult addressResult;
            WriteResult modeResult;

            // Send command 6 command manually.
            HartCommandData commandData = new HartCommandData(6,
                                                              new byte[2]);

            // Byte 1 carries the mode: "0" gives 0, and any other display value gives 1. Byte 0
            // receives the address from the parse below.
            commandData.Data[1] = (this.LocalParameters["LoopCurrentMode"].DisplayValue == "0")
                                      ? (byte)0
                                      : (byte)1;

            modeResult = new WriteResult("LoopCurrentMode", commandData.Data[1]);

            // Address is of type byte in device. 
            // But is type uint in instruments cache. Do "manual" transformation.
            if (!byte.TryParse(this.LocalParameters["AddressLocal"].DisplayValue, out commandData.Data[0]))
            {
                // The address must parse as a byte (0 to 255). Text such as "300" or "abc" marks
                // both results Failed, and no command is sent.
                DateTime now = DateTime.Now;

                addressResult = new WriteResult("AddressLocal", null);

                addressResult.SetResult(null, WriteStatus.Failed, now);

                // modeResult is rebuilt so the mode also reports failure when the address cannot
                // be encoded.
                modeResult = new WriteResult("LoopCurrentMode", null);

                modeResult.SetResult(null, WriteStatus.Failed, now);
            }
            else
            {
                addressResult = new WriteResult("AddressLocal", commandData.Data[0]);
            }

            // Only the parse failure sets Failed before the command is sent, so this exit stores
            // the failures and skips the send.
            if (addressResult.Status == WriteStatus.Failed)
            {
                LocalParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(modeResult);
                LocalParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(addressResult);

                return;
            }

            // Command 6 carries the address and mode bytes built above.
            List<HartDataRequest> requests = new List<HartDataRequest>();

            requests.Add(new HartDataRequest(commandData));

            List<HartDataResponse> responses =
                ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(requests, QueuePriority.Low, int.MaxValue);

            DateTime resultTimestamp = DateTime.Now;

            // The device echoes the address in byte 2 and the mode in byte 3, and each is compared
            // with what was sent. For example, sending address 3 and mode 0 and receiving 3 and 1
            // gives address Ok and mode Failed.
            if (responses.Count > 0 && responses[0].CommandData.CommandNumber == 6 &&
                responses[0].CommandData.Data.Length == 4)
            {
                if (responses[0].CommandData.Data[2] == commandData.Data[0])
                {
                    addressResult.SetResult(commandData.Data[0], WriteStatus.Ok, responses[0].Timestamp);
                }
                else
                {
                    // A mismatch is stamped with the local time taken after sending, not the
                    // response timestamp.
                    addressResult.SetResult(null, WriteStatus.Failed, resultTimestamp);
                }

                if (responses[0].CommandData.Data[3] == commandData.Data[1])
                {
                    modeResult.SetResult(commandData.Data[1], WriteStatus.Ok, responses[0].Timestamp);
                }
                else
                {
                    modeResult.SetResult(null, WriteStatus.Failed, resultTimestamp);
                }
            }
            else
            {
                // Without a valid four-byte command 6 reply, both parameters are marked Failed.
                addressResult.SetResult(null, WriteStatus.Failed, resultTimestamp);
                modeResult.SetResult(null, WriteStatus.Failed, resultTimestamp);
            }

            // Both results are stored into the cache on every path that sent the command.
            this.LocalParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(modeResult);
            this.LocalParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(addressResult);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the the name of the page. 
        /// Derived from WizardPageBase. 
        /// Used for Page History.
        /// </summary>
        public override string Name
        {
            // A fixed page name, used for page history.
            get { return "Variables"; }
        }

        /// <summary>
        /// Gets the local loop configuration parameters.
        /// </summary>
        public ParameterCache LocalParameters { get; private set; }

        /// <summary>
        /// Gets the unit mapping for assigned variables.
        /// </summary>
        public object[] UnitsMapping { get; private set; }

        /// <summary>
        /// Gets the localized label string of the primary variable assignment parameter.
        /// </summary>
        public LocalizedString PrimaryVariableLabel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether polling address parameter should be enabled.
        /// </summary>
        public bool IsPollingAddressEnabled
        {
            get { return this.isPollingAddressEnabled; }
            // The setter goes through Set, unlike the constructor, which writes the backing field
            // directly.
            private set { this.Set("IsPollingAddressEnabled", ref this.isPollingAddressEnabled, value); }
        }
        #endregion

        #region Overrides

        #region Translate()

        /// <summary>
        /// Calls all subobjects to translate their text, using current culture.
        /// </summary>
        public override void Translate()
        {
            // Base texts are translated first, then the label, the local cache and the
            // UnitsMapping messages.
            base.Translate();

            this.PrimaryVariableLabel.Translate();

            this.LocalParameters.Translate();

            // Only LocalizedString slots are translated here. Parameter entries and nulls are
            // skipped.
            foreach (object obj in this.UnitsMapping)
            {
                LocalizedString language = obj as LocalizedString;

                if (language != null)
                {
                    language.Translate();
                }
            }
        }

        #endregion

        #region CheckStatusError(ParameterErrorStatus errorStatus)

        /// <summary>  
        /// Checks parameters for specified error.  
        /// </summary>  
        /// <param name="errorStatus">Status error to check for.</param>  
        /// <returns>True if there's an error flag set in at least one parameter.</returns>  
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            // The local cache is checked first. The base result is consulted only when no local
            // flag is set.
            bool hasErrorStatusFlagSet = this.LocalParameters.CheckStatusError(errorStatus);

            if (!hasErrorStatusFlagSet)
            {
                return base.CheckStatusError(errorStatus);
            }

            return hasErrorStatusFlagSet;
        }

        #endregion

        /// <summary>
        /// Checks if there are any status parameter errors.
        /// Derived from WizardPageBase.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckStatusError()
        {
            // Same order as above: a local status error alone decides the result, without calling
            // the base.
            bool hasErrorStatusFlagSet = this.LocalParameters.HasStatusError;

            if (!hasErrorStatusFlagSet)
            {
                return base.CheckStatusError();
            }

            return hasErrorStatusFlagSet;
        }

        #region RefreshValuesSync(Action operationCallback)

        /// <summary>
        /// Synchronously refreshes the values of all parameters, that are part of the active page.
        /// Derived from WizardPageBase.
        /// </summary>
        /// <param name="operationCallback">Function that is called on finish.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Page parameters are disabled before the loop configuration is read. The base refresh
            // then runs after that read.
            this.Parameters.DisableParameters();

            // A non-forced read accepts any cached value that has Value quality and a non-null
            // device value.
            this.ReadLoopConfiguration(false);

            base.RefreshValuesSync(operationCallback);
        }

        #endregion
        #region ForceRefreshValuesSync(Action operationCallback)

        /// <summary>
        /// Synchronously refreshes the values of all parameters, that are part of the active page, 
        /// including those that are part of the current data quality set.
        /// Derived from WizardPageBase.
        /// </summary>
        /// <param name="operationCallback">Function that is called on finish.</param>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            // Same order as the normal refresh, but the loop read below applies the 100 ms age
            // limit.
            this.Parameters.DisableParameters();
            
            // Force a read of the current loop configuration.
            this.ReadLoopConfiguration(true);

            // The base forced refresh runs after the loop configuration has been read.
            base.ForceRefreshValuesSync(operationCallback);
        }
        #endregion

        #region ApplyChangesSync(Action operationCallback)

        /// <summary>
        /// Synchronously applies the values of updated parameters of the active page back to the device.
        /// Derived from WizardPageBase.
        /// </summary>
        /// <param name="operationCallback">Function that is called on finish.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // The loop configuration is written first and on its own, because LocalParameters is
            // not part of Parameters.ApplyChanges.
            this.WriteLoopConfiguration();

            // The PV assignment edit flag is captured before ApplyChanges runs, so the range
            // re-read below depends on the user's edit.
            bool doRefreshVariableValue = this.Parameters["AoutCtrl-PVAssignment"].DisplayValueUpdated;

            this.Parameters.ApplyChanges(false);

            if (doRefreshVariableValue)
            {
                // This blocks the calling thread for two seconds before the PV range parameters
                // are invalidated and read again.
                Thread.Sleep(2000);

                // Reread PV range parameters,
                // since PV assignment has been changed.
                List<string> refreshList = new List<string>
                {
                    "PM_RangeInfo-LevelAtLRV",
                    "PM_RangeInfo-LevelAtURV",
                    "PM_RangeInfo-UllageAtLRV",
                    "PM_RangeInfo-UllageAtURV"
                };

                // The range parameters are invalidated before the read is requested at low
                // priority.
                this.UipTools.Device.InvalidateParameters(refreshList);

                this.UipTools.Device.ReadParameters(refreshList, QueuePriority.Low);
            }

            // Update channel presentation type in case assigned variable has been changed.
            ((R5408HartUipUiCommands)this.UipTools.Commands).UpdatePresentationUnitsCommand.Execute(string.Empty);

            // Iterates through referenced profile pages and unlocks communication.
            this.UnlockCommunication();

            // The callback is optional. A null callback is skipped.
            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        #endregion

        #region CheckValidationError()

        /// <summary>
        /// Checks if there are any parameter validation errors.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckValidationError()
        {
            // A local validation error decides the result; otherwise the base check runs.
            bool hasValidationError = this.LocalParameters.HasValidationError;

            if (!hasValidationError)
            {
                return base.CheckValidationError();
            }

            return hasValidationError;
        }

        #endregion
        #region CheckValuesUpdated()

        /// <summary>
        /// Checks if there are any updated parameter values.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckValuesUpdated()
        {
            // Updated local values count as updates even if no page parameter changed.
            bool hasValuesUpdated = this.LocalParameters.HasValuesUpdated;

            if (!hasValuesUpdated)
            {
                return base.CheckValuesUpdated();
            }

            return hasValuesUpdated;
        }

        #endregion
        #region CheckUnsavedChanges()

        /// <summary>
        /// Checks if there = changed but unsaved parameters on the page.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckUnsavedChanges()
        {
            // Unsaved changes are detected with the same HasValuesUpdated flag used by
            // CheckValuesUpdated.
            bool hasUnsavedChanges = this.LocalParameters.HasValuesUpdated;

            if (!hasUnsavedChanges)
            {
                return base.CheckUnsavedChanges();
            }

            return hasUnsavedChanges;
        }

        #endregion

        #region Dispose(bool disposing)

        /// <summary>
        /// Retrieve underlying resources on Dispose().
        /// </summary>
        /// <param name="disposing">True if called by Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early, so handlers are detached and the cache disposed only
            // once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources
                this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged -= VariableAssignmentChanged;
                // The same handlers attached in the constructor are detached here. The disposed
                // flag set below also makes any late events return early.
                this.Parameters["CM_VarMap-V1"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["CM_VarMap-V2"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["CM_VarMap-V3"].PropertyChanged -= this.VariableAssignmentChanged;

                this.LocalParameters["LoopCurrentMode"].PropertyChanged -= this.LoopCurrentModeChanged;
                // The local cache created in the constructor is disposed here, after its handler
                // has been removed.
                this.LocalParameters.Dispose();
            }

            // The flag is set before the base call and whether or not disposing is true.
            this.disposed = true;

            // Call the base classes implementation of this method
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region Private fields
        /// <summary>
        /// This flag is checked by both change handlers and by Dispose.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Starts true and is cleared after the first fully parsed loop mode event. It stops the
        /// initial read from rewriting the address.
        /// </summary>
        private bool isInitialRead;
        /// <summary>
        /// Backing field for IsPollingAddressEnabled. The constructor writes it directly, and later
        /// changes go through the property setter.
        /// </summary>
        private bool isPollingAddressEnabled;
        #endregion
    }
}
