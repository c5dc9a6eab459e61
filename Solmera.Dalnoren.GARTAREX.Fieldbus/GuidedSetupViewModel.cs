/*
 * Builds the whole page sequence of a fieldbus guided setup wizard inside the constructor, then
 * picks the page the wizard opens on. Each page comes from a view model or a fluent builder that
 * is given device parameter names, unit choice lists or entries from a shared tank parameter
 * cache. Pages are appended to the inherited Pages collection in the order they are added. Some
 * pages are wrapped in WizardPageWrapperViewModel together with delegates for validity and forward
 * navigation. The start-page choice at the end looks up Pages by position, so it depends on the
 * first three pages keeping their places.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Fieldbus;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	/// <summary>
	/// Guided setup view model.
	/// </summary>
	public class GuidedSetupViewModel : GuidedSetupPageBase
	{
		/// <summary>
		/// Initializes a new instance of the GuidedSetupViewModel class.
		/// </summary>
		/// <param name="uipTools">Provides helpers for setting up Device Dashboard.</param>
		/// <param name="parentPage">The parent page</param>
		public GuidedSetupViewModel(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage)
		{
			// Registers three read-only parameters in the Parameters cache inherited from the base
			// page; nothing else in this constructor reads them.
			Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.ReadOnly);

			// A separate cache bound to the current device holds the tank geometry and
			// installation parameters. The tank shape, bottom, top and end pages below all get
			// entries from this one instance, so every key added here must match the indexer keys
			// used later.
			var tankParams = new ParameterCache(UipTools.Device);
			tankParams.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-BottomOffset", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.ReadOnly);
			// The four shape selectors, from here to the TankEndShape entry, are added without a
			// handling argument, unlike the read-only entries around them, so they get whatever
			// default handling AddParameter applies.
			tankParams.AddParameter("PM_Tank-TankShape");
			tankParams.AddParameter("PM_Tank-TankBottomShape");
			tankParams.AddParameter("PM_Tank-TankTopShape");
			tankParams.AddParameter("PM_Tank-TankEndShape");
			tankParams.AddParameter("PM_Tank-MountingType", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-ProductType", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-AntennaType", ParameterHandling.ReadOnly);
			tankParams.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.ReadOnly);

			// Keep the first three pages in this order, because the start-page choice at the end
			// of the constructor selects Pages[0], Pages[1] or Pages[2] by index.
			this.Pages.Add(new GsWriteProtectionFieldbusViewModel(this.UipTools, this, true));
			this.Pages.Add(new GsDeviceModeDisableViewModel(UipTools, this, true));

			// The identification builder is set up once here and built in one of the two branches
			// below, so any setting that only one branch needs must be chained before that
			// branch's Build call.
			IdentificationFieldbusViewModelBuilder viewModelBuilder =
				new IdentificationFieldbusViewModelBuilder(UipTools, this)
				  .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
				  .DeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
											new DeviceControlInformationProvider())
				  .DeviceName("STR_Pelvato5408LevelTransmitter")
				  .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
				  .Tag("RB.PD_TAG")
				  .PageHeader("STR_ConfirmIdentityOfDevice");

			// If device has functional myAsset url parameters then set the My Asset Url; otherwise do nothing
			if (uipTools != null && GswRevisionHelper.IsGswRevisionActual(this.UipTools, "1D0"))
			{
				// When the revision check passes, the URL parameter is set on the shared builder
				// before Build, so only this branch's identification page has it. Both branches
				// wrap the page with a delegate that always returns false and pass null as the
				// last argument, whereas the volume and scaled variable wrappers use a delegate
				// that returns true and a validity check.
				this.Pages.Add(
					new WizardPageWrapperViewModel(this.UipTools,
												   this,
												   false,
												   viewModelBuilder
													 .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
													 .Build(),
												   () => false,
												   null));
			}
			else
			{
				// Runs when uipTools is null or the revision check fails: the same builder is
				// built without the URL parameter, and the wrapper is otherwise the same.
				this.Pages.Add(
					new WizardPageWrapperViewModel(this.UipTools,
												   this,
												   false,
												   viewModelBuilder.Build(),
												   () => false,
												   null));
			}

			// Each entry pairs a numeric unit code with a localized string key, and the codes go
			// to the variables page builder unchanged. The temperature, velocity and volume lists
			// below follow the same pattern.
			var lengthUnitPVList = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1010u, "STR_MetersM"),
				new LocalizedEnumeratedParameterEntry(1012u, "STR_CentimetersCm"),
				new LocalizedEnumeratedParameterEntry(1013u, "STR_MillimetersMm"),
				new LocalizedEnumeratedParameterEntry(1018u, "STR_FeetFt"),
				new LocalizedEnumeratedParameterEntry(1019u, "STR_InchesIn")
			};

			var temperatureUnitPVList = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1001u, "STR_DegreeCelciusDegC"),
				new LocalizedEnumeratedParameterEntry(1002u, "STR_DegreeFahrenheitDegF"),
			};

			var velocityUnitPVList = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1061u, "STR_MetersPerSecondMS"),
				new LocalizedEnumeratedParameterEntry(1063u, "STR_MetersPerHourMH"),
				new LocalizedEnumeratedParameterEntry(1067u, "STR_FeetPerSecondFtS"),
				new LocalizedEnumeratedParameterEntry(1066u, "STR_InchesPerSecondInS"),
				new LocalizedEnumeratedParameterEntry(1069u, "STR_InchesPerMinuteInMin")
			};

			var volumeUnitPVList = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1034u, "STR_CubicMetersM3"),
				new LocalizedEnumeratedParameterEntry(1038u, "STR_LitersL"),
				new LocalizedEnumeratedParameterEntry(1043u, "STR_CubicFeetFt3"),
				new LocalizedEnumeratedParameterEntry(1042u, "STR_CubicInchesIn3"),
				new LocalizedEnumeratedParameterEntry(1051u, "STR_BarrelsBbl"),
				new LocalizedEnumeratedParameterEntry(1048u, "STR_UsGallonsUsGal"),
				new LocalizedEnumeratedParameterEntry(1049u, "STR_ImperialGallonsImpGal"),
				new LocalizedEnumeratedParameterEntry(1044u, "STR_CubicYardsYd3"),
			};
			// The variables page links each unit list to two parameter names and receives bit
			// masks as hexadecimal strings, which the builder interprets. It shares the
			// CM_HostData-Scratch_49 parameter with the volume, scaled variable, user-defined and
			// auxiliary range pages, and each of those pages is given its own numeric value with
			// that name.
			Pages.Add(new GsVariablesFieldbusViewModelBuilder(this.UipTools, this, false)
					  .SetHostDataScratchParameter("CM_HostData-Scratch_49")
					  .SetLengthUnits("MTB.LENGTH_UNITS", "CM_Unit-LengthUnit", lengthUnitPVList)
					  .SetLevelDistanceVolumeMasks("0x00000001",
												   "0x00000002",
												   "0x00000010")
					  .SetScaledSignalRangeMasks("0x00000080",
												 "0x00000040",
												 "0x00000200")
					  .SetTemperatureUnits("MTB.TEMPERATURE_UNITS",
													"CM_Unit-TemperatureUnit",
													temperatureUnitPVList)
					  .SetUserDefinedVariableMask("0x00000400")
					  .SetVelocityUnits("MTB.VELOCITY_UNITS",
										"CM_Unit-VelocityUnit",
										velocityUnitPVList)
					  .SetVolumeUnits("MTB.VOLUME_UNITS",
									  "CM_Unit-VolumeUnit",
									  volumeUnitPVList)
					  .Build());

			// Antenna page
			Pages.Add(new GsAntennaViewModel(this.UipTools, this, false));

			// Mounting Type page
			Pages.Add(new GsMountingTypeViewModel(this.UipTools, this, false));

			// Tank Shape Page
			Pages.Add(new GsTankShapeViewModelBuilder(this.UipTools, this, false)
					  .SetAntennaParameters(tankParams["PM_Tank-AntennaType"],
											tankParams["PM_Tank-AntennaExtensionLength"])
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"],
											   tankParams["PM_Tank-BottomShapeHeight"],
											   tankParams["PM_Tank-TankBottomShape"])
					  .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"],
											tankParams["PM_Tank-TankEndShape"])
					  .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
					  .SetTankShapeParameters(tankParams["PM_Tank-TankShape"],
											  tankParams["PM_Tank-TankShapeHeight"],
											  tankParams["PM_Tank-TankShapeWidth"])
					  .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"],
											tankParams["PM_Tank-TankTopShape"])
					  .SetTypeParameters(tankParams["PM_Tank-ProductType"],
										 tankParams["PM_Tank-MountingType"])
					  .Build());

			// The bottom, top and end shape pages get exactly the same cache entries as the tank
			// shape page and differ only in builder type and in the boolean passed to the
			// constructor. Any change to the tank parameter wiring has to be made in all four
			// builders.
			Pages.Add(new GsTankBottomShapeViewModelBuilder(this.UipTools, this, true)
					  .SetAntennaParameters(tankParams["PM_Tank-AntennaType"],
											tankParams["PM_Tank-AntennaExtensionLength"])
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"],
											   tankParams["PM_Tank-BottomShapeHeight"],
											   tankParams["PM_Tank-TankBottomShape"])
					  .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"],
											tankParams["PM_Tank-TankEndShape"])
					  .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
					  .SetTankShapeParameters(tankParams["PM_Tank-TankShape"],
											  tankParams["PM_Tank-TankShapeHeight"],
											  tankParams["PM_Tank-TankShapeWidth"])
					  .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"],
											tankParams["PM_Tank-TankTopShape"])
					  .SetTypeParameters(tankParams["PM_Tank-ProductType"],
										 tankParams["PM_Tank-MountingType"])
					  .Build());

			Pages.Add(new GsTankTopShapeViewModelBuilder(this.UipTools, this, true)
					  .SetAntennaParameters(tankParams["PM_Tank-AntennaType"],
											tankParams["PM_Tank-AntennaExtensionLength"])
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"],
											   tankParams["PM_Tank-BottomShapeHeight"],
											   tankParams["PM_Tank-TankBottomShape"])
					  .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"],
											tankParams["PM_Tank-TankEndShape"])
					  .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
					  .SetTankShapeParameters(tankParams["PM_Tank-TankShape"],
											  tankParams["PM_Tank-TankShapeHeight"],
											  tankParams["PM_Tank-TankShapeWidth"])
					  .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"],
											tankParams["PM_Tank-TankTopShape"])
					  .SetTypeParameters(tankParams["PM_Tank-ProductType"],
										 tankParams["PM_Tank-MountingType"])
					  .Build());

			Pages.Add(new GsTankEndShapeViewModelBuilder(this.UipTools, this, true)
					  .SetAntennaParameters(tankParams["PM_Tank-AntennaType"],
											tankParams["PM_Tank-AntennaExtensionLength"])
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"],
											   tankParams["PM_Tank-BottomShapeHeight"],
											   tankParams["PM_Tank-TankBottomShape"])
					  .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"],
											tankParams["PM_Tank-TankEndShape"])
					  .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
					  .SetTankShapeParameters(tankParams["PM_Tank-TankShape"],
											  tankParams["PM_Tank-TankShapeHeight"],
											  tankParams["PM_Tank-TankShapeWidth"])
					  .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"],
											tankParams["PM_Tank-TankTopShape"])
					  .SetTypeParameters(tankParams["PM_Tank-ProductType"],
										 tankParams["PM_Tank-MountingType"])
					  .Build());

			// Unlike the shape pages, the geometry page receives parameter names instead of cache
			// entries. Some of these names, such as PM_Tank-ReferenceOffset, PM_Tank-PipeDiameter
			// and PM_Tank-TankShapeLength, are not registered in tankParams, so looking them up is
			// left to the builder.
			this.Pages.Add(new GsGeometryViewModelBuilder(this.UipTools, this, false)
						   .SetAntennaParameters("PM_Tank-AntennaType",
												 "PM_Tank-AntennaExtensionLength",
												 "PM_Tank-MountingType")
						   .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
														new DeviceControlInformationProvider())
						   .SetBottomOffset("PM_Tank-BottomOffset")
						   .SetEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
						   .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight",
												"PM_Tank-BottomShapeHeight")
						   .SetReferenceParameters("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
						   .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape")
						   .SetSizingParameters("PM_Tank-PipeDiameter", "PM_Tank-TankShapeWidth",
												"PM_Tank-TankShapeLength")
						   .Build());

			// A StringPair array serves as the IList, so the collection has a fixed length of 50.
			// Add or Remove on it would throw NotSupportedException, and any slot the loop did not
			// fill would stay null.
			IList<StringPair> strapPoints = new StringPair[50];
			for (int i = 1; i <= 50; i++)
			{
				// The parameter names count from 1 but the array is 0-based, hence i - 1. For i =
				// 1, slot 0 holds PM_Volume-StrapPointLevel1 and PM_Volume-StrapPointVolume1; for
				// i = 50, slot 49 holds the pair numbered 50.
				strapPoints[i - 1] = new StringPair($"PM_Volume-StrapPointLevel{i}", $"PM_Volume-StrapPointVolume{i}");
			}

			// The volume page is built into a local variable instead of being added directly,
			// because the wrapper below needs its CheckValidity and CanMoveToNextPage members. It
			// receives the strap point pairs together with the name of the strap point count
			// parameter, and 16 as its volume mask.
			var volumeGsViewModel = new GsVolumeFieldbusViewModelBuilder(this.UipTools, this)
					  .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength", "PM_Tank-MountingType")
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead, new DeviceControlInformationProvider())
					  .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-BottomShapeHeight")
					  .SetLengthParameters("PM_Tank-EndShapeLength", "PM_Tank-TankShapeLength")
					  .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
					  .SetSizingParameters("PM_Tank-BottomOffset", "PM_Tank-TankShapeWidth")
					  .SetStrappingPointParameters("PM_Volume-NofStrapPoints", strapPoints)
					  .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
					  .SetVolumeParameters("PM_Volume-VolCalcMethod", "PM_Volume-VolumeOffset", "VolumeTableStatusLocal")
					  .SetHostDataScratchParameter("CM_HostData-Scratch_49")
					  .SetVolumeMask(16)
					  .Build();

			// The wrapper takes a delegate that always returns true and the page's CheckValidity
			// method group. The object initializer then sets CanMoveToNextPageFunction after
			// construction, so forward navigation follows the volume page's own CanMoveToNextPage.
			WizardPageWrapperViewModel wrapperViewModel = new WizardPageWrapperViewModel(this.UipTools, this,
				true, volumeGsViewModel, () => true, volumeGsViewModel.CheckValidity)
			{
				CanMoveToNextPageFunction = volumeGsViewModel.CanMoveToNextPage
			};

			// The wrapper is added only after the object initializer has set
			// CanMoveToNextPageFunction, so the entry in Pages is already fully wired.
			this.Pages.Add(wrapperViewModel);


			// The scaled variable page is made with a direct constructor instead of a builder. It
			// receives the static GsScaledVariableFieldbusViewModel.IsScaledVariableShown member
			// and the shared scratch parameter name.
			var scaledVariablGsVM = new Pages.GsScaledVariableViewModel(this.UipTools, this, GsScaledVariableFieldbusViewModel.IsScaledVariableShown, "CM_HostData-Scratch_49");
			// Reassigning wrapperViewModel leaves the volume wrapper, which is already in Pages,
			// untouched. This builds a second wrapper wired the same way, using the scaled
			// variable page's CheckValidity and CanMoveToNextPage.
			wrapperViewModel = new WizardPageWrapperViewModel(this.UipTools, this, true, scaledVariablGsVM, () => true, scaledVariablGsVM.CheckValidity)
			{
				CanMoveToNextPageFunction = scaledVariablGsVM.CanMoveToNextPage
			};
			this.Pages.Add(wrapperViewModel);

			// The user-defined variable page uses the shared scratch parameter with the value
			// 1024, and the auxiliary range page below uses it with 512. Both values are passed to
			// their builders as written.
			this.Pages.Add(new GsUserDefinedVariableFieldbusViewModelBuilder(this.UipTools, this, true)
					   .SetVariablMapping("CM_HostData-Scratch_49", 1024)
					   .SetUserDefSourceIreg("PM_MeasVars-UserDef_SourceIreg")
					   .SetUserVariableName("CM_Display-UserVarName")
					   .SetUserVariableUnit("CM_Display-UserVarUnit")
					   .Build());

			// These are the codes and labels for the auxiliary range page's source variable
			// choices. The entries are not in numeric order of code, so keep each code next to its
			// label when editing.
			var primaryVariablePVList = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(11u, "STR_none"),
				new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
				new LocalizedEnumeratedParameterEntry(1u, "STR_Distance"),
				new LocalizedEnumeratedParameterEntry(4u, "STR_Volume"),
				new LocalizedEnumeratedParameterEntry(6u, "STR_ScaledVariable"),
				new LocalizedEnumeratedParameterEntry(10u, "STR_ElectronicsTemperature"),
				new LocalizedEnumeratedParameterEntry(5u, "STR_SignalQuality"),
				new LocalizedEnumeratedParameterEntry(2u, "STR_LevelRate"),
				new LocalizedEnumeratedParameterEntry(3u, "STR_SignalStrength"),
				new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
			};

			// The source variable is chosen from primaryVariablePVList, and the unit handler is
			// created from the current device when this constructor runs. The two range parameter
			// names are passed along with it.
			Pages.Add(new GsAuxiliaryRangeFieldbusViewModelBuilder(this.UipTools, this, true)
				.AuxiliaryVariable("PM_MeasVars-POR_SourceDV", primaryVariablePVList)
				.AuxiliaryRanges("PM_MeasVars-POR_ValueAt_0_percent", "PM_MeasVars-POR_ValueAt_100_percent")
				.UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device))
				.PaidParameterHelper(new PaidParameterHelper())
				.VariableMapping("CM_HostData-Scratch_49", 512u)
				.Build());

			// The environment page also takes plain parameter names. It additionally receives two
			// option names that control which product type choices are enabled.
			Pages.Add(new GsEnvironmentViewModelBuilder(this.UipTools, this, true)
					  .ReferencePosition("PM_Tank-ReferenceHeight")
					  .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
					  .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
					  .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
					  .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
					  .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					  .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetProductTypeOptions("IsOptionLiquidEnabled", "IsOptionSolidEnabled")
					  .Build());

			// Verify Level Page
			EchoParameters[] echoToVerifyBindingPVs = new EchoParameters[5];
			for (int i = 0; i < 5; i++)
			{
				// Echo names are 0-based, unlike the 1-based strap point names. For i = 0 the
				// names are PM_VerifyLevelInfo-vlEchoID_0, vlEchoLevel_0 and vlEchoAmpl_0, and the
				// fifth entry uses the suffix 4.
				echoToVerifyBindingPVs[i] = new
					EchoParameters($"PM_VerifyLevelInfo-vlEchoID_{i}",
								   $"PM_VerifyLevelInfo-vlEchoLevel_{i}",
								   $"PM_VerifyLevelInfo-vlEchoAmpl_{i}");
			}

			// The verify level page receives all five echo entries, the level value and status
			// parameter names, and two numeric status masks that are passed through unchanged.
			Pages.Add(new GsVerifyLevelFieldbusViewModelBuilder(this.UipTools, this, true)
					  .SetEchoParameters(echoToVerifyBindingPVs)
					  .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
					  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TransmitterHead,
												   new DeviceControlInformationProvider())
					  .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status",
										  "PM_Tank-UserLevelOffset")
					  .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
					  .SetStatusMasks(268435456u, 16u)
					  .SetTankBottomParameters("PM_Tank-BottomOffset",
											   "PM_Tank-TankBottomShape",
											   "PM_Tank-BottomShapeHeight")
					  .SetTankEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
					  .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
					  .SetTopShapeParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
					  .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					  .Build());

			// Device mode enable and the summary are added last, so they are the final two of the
			// nineteen pages.
			this.Pages.Add(new GsDeviceModeEnableViewModel(this.UipTools, this, true));
			this.Pages.Add(new GsSummaryFieldbusViewModel(this.UipTools, this, false));

			// The step count is fixed at 7 instead of being computed from Pages, which holds
			// nineteen pages here, so adding or removing pages does not change it.
			StepCount = 7;
			StepIndex = 1;

			// The software and block-mode settings decide the start page only when hardware write
			// protection is off. With hardware protection on, the wizard starts at the
			// identification page, Pages[2].
			if (this.UipTools.Device.Options.IsWriteProtectedHardware == false)
			{
				// The options object is cast to the device-specific options type to read the
				// fieldbus protection flags, and the cast throws InvalidCastException if the
				// object is of another type. Software protection is checked first, so when both it
				// and block mode are set, the wizard opens on the write protection page.
				if (((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware)
				{
					CurrentPageInternal = Pages[0];
				}
				else if (((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusBlockMode)
				{
					// Reached only when software protection is off and block mode is set, so the
					// wizard opens on the device mode disable page.
					CurrentPageInternal = Pages[1];
				}
				else
				{
					// Neither kind of protection is set, so the write protection and device mode
					// disable pages are skipped and the wizard opens on the identification page.
					CurrentPageInternal = Pages[2];
				}
			}
			else
			{
				CurrentPageInternal = Pages[2];
			}
		}
	}
}
