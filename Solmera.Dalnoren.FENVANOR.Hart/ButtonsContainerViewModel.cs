/*
 * Acts as a container page that picks one child device page from a backslash-separated path and
 * shows it in its own place. Navigate reads only the second path segment and matches it against a
 * fixed set of names. It then builds the matching view model, mostly through fluent builders that
 * receive device parameter names. The chosen page becomes the current page, and its label
 * reference is copied onto the container and onto the newest history entry before the base
 * navigation runs with an empty path. GetAlertVariableItems supplies the selectable source
 * variables for both user-defined alert pages.
 */
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Declares no fields of its own, and each Navigate call builds a fresh child page instead of
    /// keeping an earlier one.
    /// </summary>
    public class ButtonsContainerViewModel : TabbedDevicePageBase
    {
        #region Constructors And Destructor

        /// <summary>
        /// The label starts as the container string and is overwritten by the child page's label
        /// once Navigate has chosen a page.
        /// </summary>
        public ButtonsContainerViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Container";
        }

        #endregion

        #region Public Overrides

        /// <summary>
        /// Returns the same fixed name whichever child page is shown.
        /// </summary>
        public override string Name
        {
            get { return "Container"; }
        }

        /// <summary>
        /// The currentPage argument plays no part in choosing the child page and is only forwarded
        /// to the base call.
        /// </summary>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            IPage currentPageTmp = null;

            // Example: Container\Volume splits into ["Container", "Volume"], so levels[1] is
            // "Volume"; in Container\Volume\Extra every segment after the second is ignored.
            string[] levels = path.Split('\\');
            // Only a path with at least two segments reaches the switch.
            if (levels.Count() > 1)
            {
                // A switch on a string compares ordinally and is case-sensitive, so "geometry"
                // falls through to the default case.
                switch (levels[1])
                {
                    //ALERT SETUP
                    case "MeasurementRecovery":
                        // Uses the same auto-configuration parameter name as the EmptyTankHandling
                        // and EchoTracking pages, and passes the recovery time from the PM_Echo
                        // group together with its counterpart from the PM_EchoConfAutoInfo group.
                        currentPageTmp = new AlertSetupMeasurementRecoveryViewModelBuilder(UipTools, this).DefaultEmptyTankHandling("PM_Sip-AutoConfMeasFunc").MeasurementRecoveryTime("PM_Echo-MeasRecoveryTime").UsedMeasurementRecoveryTime("PM_EchoConfAutoInfo-MeasRecoveryTime").Build();
                        break;

                    case "SignalQualityAlert":
                        // The second argument of EnableSignalQuality is a bare name with no group
                        // prefix, the same pattern the SupplyVoltageLowAlert and Security pages
                        // use, while the other arguments are group-prefixed names.
                        currentPageTmp = new AlertSetupSignalQualityViewModelBuilder(UipTools, this).EnableSignalQuality("PM_MeasVars-SQM_AlertCtrl", "IsOptionSignalQualityEnabled").MaxSignalQuality("PM_LevelMeasInfo-MaxSignalQuality").MinSignalQuality("PM_LevelMeasInfo-MinSignalQuality").SignalQualityDeadband("PM_MeasVars-SQM_AlertDeadband").SignalQualityLimit("PM_MeasVars-SQM_AlertLimit").SignalQualityValue("CM_DvValues-SignalQuality_Value").TimeSinceLastReset("PM_LevelMeasInfo-TimeSinceLastSigQReset").Build();
                        break;

                    case "HighUserDefinedAlert":
                        // The high and low alert pages are built the same way except for their
                        // High and Low parameter names. Each page gets its own item list, a unit
                        // handler created from the current device and a new PaidParameterHelper,
                        // so the two pages share none of these instances.
                        currentPageTmp = new AlertSetupHighUserDefinedViewModelBuilder(UipTools, this).AlertVariable("PM_MeasVars-UDA_High_SourceDV", GetAlertVariableItems()).AlertSettings("PM_MeasVars-UDA_High_Ctrl", "PM_MeasVars-UDA_High_Limit", "PM_MeasVars-UDA_High_Deadband").UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device)).PaidParameterHelper(new PaidParameterHelper()).Build();
                        break;

                    case "LowUserDefinedAlert":
                        // Mirrors the HighUserDefinedAlert case, so a change to one of them
                        // normally belongs in the other as well.
                        currentPageTmp = new AlertSetupLowUserDefinedViewModelBuilder(UipTools, this).AlertVariable("PM_MeasVars-UDA_Low_SourceDV", GetAlertVariableItems()).AlertSettings("PM_MeasVars-UDA_Low_Ctrl", "PM_MeasVars-UDA_Low_Limit", "PM_MeasVars-UDA_Low_Deadband").UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device)).PaidParameterHelper(new PaidParameterHelper()).Build();
                        break;

                    case "SupplyVoltageLowAlert":
                        // Built through its constructor rather than a builder, with one
                        // group-prefixed parameter name and one bare name.
                        currentPageTmp = new AlertSetupSupplyVoltageLowViewModel(UipTools, this, "CM_MeasCtrl-PowerSupMode", "IsOptionPowerAdvisoryEnabled");
                        break;

                    //LEVEL SETUP
                    case "Geometry":
                        // Geometry and Volume use many of the same tank parameter names but put
                        // them in different setter calls. For example, the reference height goes
                        // to SetReferenceParameters here but to SetHeightParameters for Volume, so
                        // edits must follow each builder's own argument order.
                        currentPageTmp = new LevelSetupGeometryViewModelBuilder(UipTools, this).SetAntennaParameters("PM_Tank-AntennaType", null, "PM_Tank-MountingType", false)
                            .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Gwr, new DeviceControlInformationProvider())
                            .SetConfigAndBottomOffset("PM_Sip-SipConfig", "PM_Tank-BottomOffset")
                            .SetEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                            .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight")
                            .SetReferenceParameters("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
                            .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape")
                            .SetSizingParameters(null, "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
                            .Build();
                        break;

                    case "Volume":

                        // All fifty level and volume name pairs are built every time, whatever the
                        // strap point count parameter passed beside them. The loop counts from 1
                        // because the names are numbered from 1, while the array is indexed from
                        // 0.
                        StringPair[] strapPointTables = new StringPair[50];
                        for (int i = 1; i <= 50; i++)
                        {
                            // Example: i = 1 stores ("PM_Volume-StrapPointLevel1",
                            // "PM_Volume-StrapPointVolume1") at index 0, and i = 50 fills index
                            // 49, the last slot.
                            strapPointTables[i - 1] = new StringPair(string.Format("PM_Volume-StrapPointLevel{0}", i), string.Format("PM_Volume-StrapPointVolume{0}", i));
                        }

                        currentPageTmp = new LevelSetupVolumeViewModelBuilder(UipTools, this).SetAntennaParameters("PM_Tank-AntennaType", null, "PM_Tank-MountingType")
                            .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Gwr, new DeviceControlInformationProvider())
                            .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-BottomShapeHeight")
                            .SetLengthParameters("PM_Tank-EndShapeLength", "PM_Tank-TankShapeLength")
                            .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                            .SetSizingParameters("PM_Tank-BottomOffset", "PM_Tank-TankShapeWidth")
                            .SetStrappingPointParameters("PM_Volume-NofStrapPoints", strapPointTables)
                            .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                            .SetVolumeParameters("PM_Volume-VolCalcMethod", "PM_Volume-VolumeOffset", "VolumeTableStatusLocal")
                            .Build();
                        break;

                    case "ScaledVariable":
                        currentPageTmp = new LevelSetupScaledVariableViewModel(UipTools, this);
                        break;

                    //CONFIGURE
                    case "Hart":
                        // The lambda casts the options object it receives to R3408DeviceOptions,
                        // so an object of any other type makes the cast throw. The two nulls and
                        // the new helper match the arguments given to the AnalogOutput page's
                        // constructor.
                        currentPageTmp = new DeviceSetupHartViewModel(UipTools, this, null, null, new PaidParameterHelper(), o => ((R3408DeviceOptions)o).IsOptionCalculateResponseTimeEnabled, "PM_Sip-DampingValue");
                        break;

                    case "Antenna":
                        currentPageTmp = new GsAntennaViewModel(UipTools, this, false);
                        break;

                    case "Units":
                        // Each unit list pairs an enum value, cast to uint, with the localization
                        // key for its label, and the lists are built again on every navigation to
                        // this page.
                        currentPageTmp = new DeviceSetupUnitsViewModelBuilder(UipTools, this)
                            .SetLengthUnits("CM_Unit-LengthUnit", new List<ParameterValidationEntry<uint>>
                                                                 {
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoLengthUnit.Meters, "STR_MetersM"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoLengthUnit.Centimeters, "STR_CentimetersCm"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoLengthUnit.Millimeters, "STR_MillimetersMm"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoLengthUnit.Feet, "STR_FeetFt"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoLengthUnit.Inches, "STR_InchesIn")
                                                                 })
                            .SetTemperatureUnits("CM_Unit-TemperatureUnit", new List<ParameterValidationEntry<uint>>
                                                                            {
                                                                                new LocalizedEnumeratedParameterEntry((uint) PelvatoTemperatureUnit.DegreesCelsius, "STR_DegreeCelciusDegC"),
                                                                                new LocalizedEnumeratedParameterEntry((uint) PelvatoTemperatureUnit.DegreesFahrenheit, "STR_DegreeFahrenheitDegF")
                                                                            })
                            .SetVelocityUnits("CM_Unit-VelocityUnit", new List<ParameterValidationEntry<uint>>
                                                                     {
                                                                         new LocalizedEnumeratedParameterEntry((uint) PelvatoVelocityUnit.MetersSecond, "STR_MetersPerSecondMS"),
                                                                         new LocalizedEnumeratedParameterEntry((uint) PelvatoVelocityUnit.MetersHour, "STR_MetersPerHourMH"),
                                                                         new LocalizedEnumeratedParameterEntry((uint) PelvatoVelocityUnit.FeetSecond, "STR_FeetPerSecondFtS"),
                                                                         new LocalizedEnumeratedParameterEntry((uint) PelvatoVelocityUnit.InchesSecond, "STR_InchesPerSecondInS"),
                                                                         new LocalizedEnumeratedParameterEntry((uint) PelvatoVelocityUnit.InchesMinute, "STR_InchesPerMinuteInMin")
                                                                     })
                            .SetVolumeUnits("CM_Unit-VolumeUnit", new List<ParameterValidationEntry<uint>>
                                                                 {
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.CubicMeters, "STR_CubicMetersM3"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.Liters, "STR_LitersL"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.CubicFeet, "STR_CubicFeetFt3"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.CubicInches, "STR_CubicInchesIn3"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.Barrels, "STR_BarrelsBbl"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.UsGallons, "STR_UsGallonsUsGal"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.UkGallons, "STR_ImperialGallonsImpGal"),
                                                                     new LocalizedEnumeratedParameterEntry((uint) PelvatoVolumeUnit.CubicYards, "STR_CubicYardsYd3")
                                                                 }).Build();
                        break;

                    case "AnalogOutput":
                        currentPageTmp = new DeviceSetupAnalogOutputViewModel(UipTools, this, null, null, new PaidParameterHelper());
                        break;

                    case "Display":
                        currentPageTmp = new DeviceSetupDisplayViewModel(UipTools, this);
                        break;

                    case "Security":
                        // The builder gets group-prefixed parameter names and bare names such as
                        // those given to SafetyMode, plus a numeric constant in the Bluetooth
                        // availability call, all passed through unchanged.
                        currentPageTmp = new DeviceSetupSecurityViewModelBuilder(UipTools, this)
                            .DeviceOptions("DeviceInfo-SwFuncActive")
                            .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware", "IsWriteProtectedHardware")
                            .Sis("PM_SystemInfo-OperationalMode", "CM_HostData-Scratch_0", "PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                            .OperationalMode("OperationalMode", "OperationalMode")
                            .SafetyMode("SafetyMode", "IsSafetyModeEnabled", "IsSisEnabled", "IsSisCapable")
                            .SetBluetoothAvailabilityParameters("DeviceInfo-DeviceHWConfig", 0x4000, "CM_BLEComInfo-ble_wireless_host")
                            .SetBluetoothParameters("CM_BLEComInfo-ble_radio_uid_0", "CM_BLEComInfo-ble_num_security_resets")
                            .Build();
                        break;

                    //INFORMATON
                    case "MoreSoftwareRevisions":
                        // Five BoardInfo parameters are passed: a firmware and a boot version each
                        // for McuC and McuP, and only a firmware version for McuA.
                        currentPageTmp = new MoreSoftwareRevisionsHartViewModelBuilder(UipTools, this)
                            .TransmitterApplicationRevision("BoardInfo-McuC_FirmwareVersion")
                            .TransmitterBootRevision("BoardInfo-McuC_BootVersion")
                            .SensorModuleApplicationRevision("BoardInfo-McuP_FirmwareVersion")
                            .SensorModuleBootRevision("BoardInfo-McuP_BootVersion")
                            .AnalogOutputApplicationRevision("BoardInfo-McuA_FirmwareVersion")
                            .Build();
                        break;

                    case "CalculatedResponseTime":
                        currentPageTmp = new CalculatedResponseTimeViewModel(UipTools, this, "PM_LevelMeasInfo-ResponseTime");
                        break;

                    //DEVICE SETUP (EXPERT)
                    case "EmptyTankHandling":
                        // EmptyTankHandling and EchoTracking pass the same three names to
                        // SetConfigParameters, so a change to that call usually belongs in both
                        // cases.
                        currentPageTmp = new EmptyTankHandlingViewModelBuilder(UipTools, this)
                            .SetConfigParameters("PM_Sip-AutoConfMeasFunc", "PM_Echo-EchoConfig", "PM_EchoConfAutoInfo-EchoConfig")
                            .SetDetectAreaParameters("PM_Echo-ET_EmptyTankDetectArea", "PM_EchoConfAutoInfo-ET_EmptyTankDetectArea")
                            .SetSizeParameters("PM_Echo-LowerProductDC", "PM_Echo-EPRJ_MaxProjDist", "PM_Echo-EPRJ_MinBottomEchoAmpl")
                            .Build();
                        break;

                    case "EchoTracking":
                        currentPageTmp = new EchoTrackingViewModelBuilder(UipTools, this)
                            .SetConfigParameters("PM_Sip-AutoConfMeasFunc", "PM_Echo-EchoConfig", "PM_EchoConfAutoInfo-EchoConfig")
                            .SetDoubleOffsetParameter("PM_Echo-DB_DoubleBounceOffset")
                            .SetEchoParameters("PM_Echo-UpperProductDC", "PM_Echo-CloseDist", "PM_EchoConfAutoInfo-CloseDist")
                            .SetPreventionRangeParameters("PM_Echo-EOVF_PreventionRange", "PM_EchoConfAutoInfo-EOVF_PreventionRange")
                            .Build();
                        break;

                    default:
                        // Any unmatched second segment still produces a page, so every two-segment
                        // path ends with a page whose label can be read below.
                        currentPageTmp = new EmptyViewModel(UipTools, this);
                        break;
                }
            }

            // The child becomes the displayed page before its label reference is copied upward.
            CurrentPageInternal = currentPageTmp;
            // The container takes the child's label, so it reads as the chosen page instead of the
            // generic container string set in the constructor.
            Label.Reference = currentPageTmp.Label.Reference;
            // The newest history entry is relabelled too, so it shows the child page's name. This
            // requires history to hold at least one entry.
            history[history.Count - 1].Label.Reference = currentPageTmp.Label.Reference;

            // The path has already been handled here, so the base call receives an empty string
            // instead of the original path.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a new list on each call, so the high and low alert pages never share one
        /// instance. Each entry maps an alert variable selection value, cast to uint, to its
        /// localization key.
        /// </summary>
        private List<ParameterValidationEntry<uint>> GetAlertVariableItems()
        {
            return new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.None_, "STR_none"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.Level, "STR_Level"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.Ullage, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.Volume, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.ScaledVariable, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.ElectronicsTemperature, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.SignalQuality, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.LevelRate, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.SignalStrength, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.PvPercentOfRange, "STR_PvPercentOfRange"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.AuxPercentOfRange, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry((uint) Pelvato.Messaging.Transmitter.AlertVariableSelection.UserDefinedVariable, "STR_UserDefinedVariable")
            };
        }

        #endregion
    }
}
