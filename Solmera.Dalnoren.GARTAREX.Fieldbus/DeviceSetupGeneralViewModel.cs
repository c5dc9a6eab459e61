using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	/// <summary>
	/// General setup page: the primary variable source, the aux range values and their units, and
	/// the Scratch_49 variable selection bits.
	/// </summary>
	public class DeviceSetupGeneralViewModel : DevicePageBase
	{
		public DeviceSetupGeneralViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_General";
			// Every name read through Parameters[...] in this class must be added here first.
			Parameters.AddParameter( "CM_HostData-Scratch_49" );
			Parameters.AddParameter( "PM_MeasVars-POR_SourceDV" );
			Parameters.AddParameter( "PM_MeasVars-POR_ValueAt_0_percent" );
			Parameters.AddParameter( "PM_MeasVars-POR_ValueAt_100_percent" );
			Parameters.AddParameter( "PM_Sip-DampingValue" );

			// Add the device auxiliary unit parameter that has all the possible options
			Parameters.AddParameter( "DeviceAuxRangeUnit", ParameterHandling.ReadOnly );
			Parameters.AddParameter( "PresentationAuxRangeUnit", ParameterHandling.ReadOnly );

            // Add the m unit for Level VD source
            Parameters.AddParameter("LengthUnit_m", ParameterHandling.ReadOnly);
            Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadOnly);

            // Add the m3 unit for the Volume VD source
            Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadOnly);
            Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadOnly);

			// Add m/s unit for the Velocity VD source
			Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadOnly);

			// Add C unit for the Temperature VD source
			Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadOnly);

			// Add the ScaledVarUnit parameter, whose unit changes based on what the scale variable (1-3) source type is
			Parameters.AddParameter( "CM_Display-ScaledVarUnit", ParameterHandling.ReadOnly );

			// Add the UserVarUnit parameter, whose unit changes based on what the scale variable (1-3) source type is
			Parameters.AddParameter( "CM_Display-UserVarUnit", ParameterHandling.ReadOnly );

			// Initialize the Primary Variable enumeration options
			List<ParameterValidationEntry<uint>> itemsUint = new List<ParameterValidationEntry<uint>>
			{
				new LocalizedEnumeratedParameterEntry( 11u, "STR_none" ),
				new LocalizedEnumeratedParameterEntry( 0u, "STR_Level" ),
				new LocalizedEnumeratedParameterEntry( 1u, "STR_Distance" ),
				new LocalizedEnumeratedParameterEntry( 4u, "STR_Volume" ),
				new LocalizedEnumeratedParameterEntry( 6u, "STR_ScaledVariable" ),
				new LocalizedEnumeratedParameterEntry( 10u, "STR_ElectronicsTemperature" ),
				new LocalizedEnumeratedParameterEntry( 5u, "STR_SignalQuality" ),
				new LocalizedEnumeratedParameterEntry( 2u, "STR_LevelRate" ),
				new LocalizedEnumeratedParameterEntry( 3u, "STR_SignalStrength" ),
				new LocalizedEnumeratedParameterEntry( 9u, "STR_UserDefinedVariable" )
			};

			((ValueWithItemsParameterValidation<uint>)Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo).Items = itemsUint;

			// Add event handlers for when a parameter changes using the INotifyPropertyChange interface
			((INotifyPropertyChanged)Parameters["PM_MeasVars-POR_SourceDV"]).PropertyChanged += AuxiliaryAssignmentChanged;
			((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged += PresentationUnitsChanged;

			((INotifyPropertyChanged)Parameters["CM_HostData-Scratch_49"]).PropertyChanged += VariableSelectionChanged;

			// Captured once from ValueAt_0 only. Dispose writes this same pair back onto both
			// ValueAt_0 and ValueAt_100.
			savedAuxConstantUnit = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit;
			savedAuxDeviceUnit = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit;

			//Setup the unsupported parameter fields for display
			var paramName = "UnsupportedParameter";
			// Placeholder parameter holding 0 with status NotSupportedByDevice, used to show
			// unsupported fields with an error status.
			var dummyParam = ParameterFactory.Create(paramName);
			var dummyReadResult = new ReadResult(paramName);
			dummyReadResult.SetResult(0u, ReadStatus.NotSupportedByDevice, System.DateTime.Now);
			dummyParam.Value.SetDeviceValue(dummyReadResult);
			UnsupportedParameter = new UndefinedParameterViewModel(dummyParam, ParameterHandling.Undefined);
			// The message texts are resolved when set, so they are set again after every
			// translation.
			RefreshUnsupportedErrorStatus();
		}

		public override string Name
		{
			get { return "General"; }
		}

		public IParameterViewModel UnsupportedParameter { get; }

		public override void Translate()
		{
			((ILocalizable)UnsupportedParameter).Translate();
			RefreshUnsupportedErrorStatus();

			base.Translate();
		}

		protected override void Dispose(bool disposing)
		{
			// Guards against a second Dispose unsubscribing and restoring twice. The handlers also
			// check disposed in case an event still arrives.
			if( disposed )
				return;

			if( disposing )
			{
				((INotifyPropertyChanged)Parameters["PM_MeasVars-POR_SourceDV"]).PropertyChanged -= AuxiliaryAssignmentChanged;
				((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged -= PresentationUnitsChanged;
				((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged -= PresentationUnitsChanged;
				((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged -= PresentationUnitsChanged;
				((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged -= PresentationUnitsChanged;

				((INotifyPropertyChanged)Parameters["CM_HostData-Scratch_49"]).PropertyChanged -= VariableSelectionChanged;

				// Restore the unit on the Aux Parameters back to its original state so that when UI tries to write it will not error because of a zero unit code.
				Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = savedAuxConstantUnit;
				Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = savedAuxDeviceUnit;
				Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = savedAuxConstantUnit;
				Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = savedAuxDeviceUnit;
			}

			disposed = true;
			base.Dispose( disposing );
		}

		// The scratch is used for mapping signal quality and scaled variable to a DV value, by setting the scratch then the signal quality and scaled variable get setup correctly in the device.
		private void VariableSelectionChanged( object sender, PropertyChangedEventArgs e )
		{
			// Ignored once disposed.
			if( disposed )
				return;

			if( e.PropertyName == "DisplayValueText" )
			{
				IParameterViewModel changedParam = sender as IParameterViewModel;
				if(changedParam != null)
				{
					uint checkMask;
					// An unparsable value gives 0, which the fixup below treats as both low bits
					// cleared.
					uint.TryParse( Parameters["CM_HostData-Scratch_49"].DisplayValue, out checkMask );

					// Check variables for the bits they represent, the logic below is performed to allow for multiple bits set in the parameter,
					// but will also do a fixup for invalid conditions, such as 0 where at least 1 bit has to be set.
					uint signalQualityMask = 3u;
					// Only bits 1 and 2 (mask 3) are fixed up. E.g. saved 1, new value 0: changed
					// is 1, so 3-1 = 2 is set and the value becomes 2.
					uint changedMask = ((checkMask & signalQualityMask) ^ (savedSelection & signalQualityMask));
					if(changedMask != 0)
					{
						if((checkMask & signalQualityMask) == 0)
						{
							uint updateMask = (signalQualityMask - changedMask);
							checkMask = checkMask | updateMask;
						}
					}

					Parameters["CM_HostData-Scratch_49"].DisplayValue = checkMask.ToString();
					// savedSelection starts at 0, so the first change is compared against no bits
					// set.
					savedSelection = checkMask;
				}
			}
		}

		// Checks for unsupported variable selections
		// Sets the aux range variable unit and it's pressentation unit depending upon what the primary variable assignment is.
		// Sets the ValueAt0 and ValueAt100 constant unit such that the UnitMangager can operate correctly on those parameters.
		private void AuxiliaryAssignmentChanged( object sender, PropertyChangedEventArgs e )
		{
			if( disposed )
				return;

			if( e.PropertyName == "DisplayValueText" )
			{
				IParameterViewModel changedParam = sender as IParameterViewModel;
				if( changedParam != null )
				{
					// This only sets or clears the error detail; the selection itself is kept.
					CheckVariableAssignment( changedParam );
				}

				// Save the present range host values, do not save the '...' strings
				string valAt0 = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue;
				string valAt100 = Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue;

                // Clear this or the Numeric Box will not generate the units based units based
                // upon the UnitManager-Params.TableDependency in the pages.xml file!
                Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
				Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;

				//remember the PV selection, so we do not get UM flashing errors when RIV is 10, 11
				string primaryVariable = Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue;

				// Values are the uint source codes from the list above, as strings: 0 Level, 1
				// Distance, 2 LevelRate, 4 Volume, 10 ElectronicsTemperature. These five get unit
				// objects here; every other value clears them.
				switch(primaryVariable)
				{
					case "0":
					case "1":
					case "2":
					case "4":
                    case "10":
						{
							// Set the aux parameter DeviceUnit to an actual valid 'selectable' unit parameter object with a resolved
							// RBX file unit enum index value in the unit code, the same as the PM_MeasVars-POR_Unit parameter. This
							// will allow the commDtm to resolve this unit parameter and update the constant unit correctly. Once set
							// updating the PM_MeasVars-POR_Unit parameter will subsequently update the constant unit in the Aux parameters.
							Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceAuxRangeUnit"].DeviceParameter;
							Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
							Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceAuxRangeUnit"].DeviceParameter;
							Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
						}
						break;
					default:
						{
							// Set the aux parameter actualUnit to null so that the UnitManger does not resolve this paramter to a unit when it updates
							// the operating device and presentation units.
							Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = null;
							Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
							Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = null;
							Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
						}
						break;
				}

				// Update the device's AuxRangeUnit parameter with the appropriate unit for the assignment
				// so that the device used the correct unit on its duplicate of the units in ValueAt0 and ValueAt100
				switch(Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
				{
					case "0":
					case "1":
						Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
						break;
					case "2":
						Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
						break;
					case "3":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
						break;
					case "4":
						Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
						break;
					case "5":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						break;
					case "6":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
						break;
					case "7":
					case "8":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "%";
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "%";
						break;
					case "9":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
						break;
					case "10":
						Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
						break;
					case "11":
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						break;
					// Any unlisted value, including an empty display value, shows UOM.
					default:
						Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
						Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
						break;
				}

				// Restore the valAt0 and valAt100 on a PV change if already valid, OR an aux parameter is set to an unsupported unit or if it will get in an exception loop due to unit issues
				if( valAt0 != "..." )
				{
					Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue = valAt0;
				}
				if( valAt100 != "..." )
				{
					Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue = valAt100;
				}
			}
		}

		// Updates the presentation aux range unit when the presentation unit changes for the primary variable selection.
		// When the PV changes the fw data flash manager might not automatically update the aux range unit with the correct unit.
		private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
		{
			// The aux presentation unit follows the presentation unit only for sources 0, 1, 2, 4
			// and 10. It is set only when it differs; other sources are left alone.
			if(!disposed)
			{
				if(e.PropertyName == "DisplayValueText")
				{
					switch(Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
					{
						case "0":
						case "1":
							if(!object.Equals(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
							{
								Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
							}
							break;
						case "2":
							if(!object.Equals(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
							{
								Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
							}
							break;
						case "4":
							if(!object.Equals(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
							{
								Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
							}
							break;
                        case "10":
                            if (!object.Equals(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                            }
                            break;
                    }
				}
			}
		}

		// Checks for not supported options and changes the options field accordingly.
		private void CheckVariableAssignment( IParameterViewModel parameter )
		{
			// Only sources 5, 6 and 9 depend on device options. The cast assumes
			// R5408DeviceOptions.
			bool assignmentError = false;

			// Perform needed checks based upon which value the parameter was changed to
			switch(parameter.DisplayValue)
			{
				case "5":
					if(!((R5408DeviceOptions)UipTools.Device.Options).IsOptionSignalQualityEnabled)
						assignmentError = true;
					break;

				case "6":
					if(!((R5408DeviceOptions)UipTools.Device.Options).IsOptionScaledVariableEnabled)
						assignmentError = true;
					break;

				case "9":
					if(!((R5408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled)
						assignmentError = true;
					break;

				default:
					break;
			}

			// Update the options and show the detail based upon the present option and error check
			if(assignmentError)
			{
				string notSupportedMessage = ResourceManager.FindString("STR_VariableNotSupported");
				string upgradeRequiredMessage = ResourceManager.FindString("STR_UpgradeRequired");
				parameter.ErrorStatus.Quality.SetSecondaryInfo(notSupportedMessage, upgradeRequiredMessage, ErrorDetailsQualityState.Error);
			}
			else
			{
				parameter.ErrorStatus.Quality.ClearSecondaryInfo();
			}
		}

		// Refreshes the errors status fields of the unsupported parameter after a translation
		private void RefreshUnsupportedErrorStatus()
		{
			// The strings are looked up at call time, so they follow the current language.
			string notSupportedMessage = ResourceManager.FindString("STR_VariableNotSupported");
			string upgradeRequiredMessage = ResourceManager.FindString("STR_UpgradeRequired");
			UnsupportedParameter.ErrorStatus.Quality.SetSecondaryInfo(notSupportedMessage, upgradeRequiredMessage, ErrorDetailsQualityState.Error);
		}

		private readonly string savedAuxConstantUnit;
		private readonly IParameter savedAuxDeviceUnit;
		private bool disposed;
		private uint savedSelection;
	}
}
