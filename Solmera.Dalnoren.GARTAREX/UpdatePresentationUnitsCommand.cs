/*
 * Sets the device's four presentation-unit parameters for length, volume, velocity and temperature
 * to match one chosen source of units. The source is the UI settings when they enable presentation
 * units or the command parameter equals UsePresentationUnits. Otherwise the device's own unit
 * parameters are read and converted to UI unit codes, falling back to the settings if any of the
 * four has no value. Each presentation parameter is written only when its cached value differs.
 * The work runs on the invoking thread.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class UpdatePresentationUnitsCommand : UiCommand
    {
        /// <summary>
        /// A command parameter with this value forces the settings' units even when the settings'
        /// own switch is off.
        /// </summary>
        public const string UsePresentationUnits = "UsePresentationUnits";
        /// <summary>
        /// Initializes a new instance of the UpdatePresentationUnitsCommand class.
        /// </summary>
        public UpdatePresentationUnitsCommand() : base()
        {
            // Only an execute delegate is passed, with no write-protection check.
            Command = new RelayCommand<string>(UpdatePresentationUnitsCommandExecute);
        }

        /// <summary>
        /// Executes when the command is invoked.
        /// </summary>
        private void UpdatePresentationUnitsCommandExecute(string str)
        {
            // The settings supply both the switch and the four fallback unit codes.
            var uipSettings = (R5408UipSettings)UipTools.Settings;

            // Every parameter is added to this cache before it is accessed by name through the
            // cache's indexer below.
            var parameterCache = new ParameterCache(UipTools.Device);

            parameterCache.AddParameter("PresentationLengthUnit", ParameterHandling.ReadNewEachAccess);
            parameterCache.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadNewEachAccess);
            parameterCache.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadNewEachAccess);
            parameterCache.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadNewEachAccess);

            uint pValueLength;
            uint pValueVolume;
            uint pValueVelocity;
            uint pValueTemperature;

            // Example: with the settings switch off and str equal to UsePresentationUnits, this
            // branch still runs, and the device unit parameters are never added or read.
            if (uipSettings.UsePresentationUnits || str == UsePresentationUnits)
            {
                pValueLength = uipSettings.LengthUnit;
                pValueVolume = uipSettings.VolumeUnit;
                pValueVelocity = uipSettings.VelocityUnit;
                pValueTemperature = uipSettings.TemperatureUnit;
            }
            else
            {
                // HartFoundationFieldbus devices use the MTB names. Every other protocol uses the
                // CM_Unit names.
                string deviceParameterLength = UipTools.Device.DeviceInformation.Protocol == ProtocolType.HartFoundationFieldbus
                                                    ? "MTB.LENGTH_UNITS"
                                                    : "CM_Unit-LengthUnit";
                string deviceParameterVolume = UipTools.Device.DeviceInformation.Protocol == ProtocolType.HartFoundationFieldbus
                                                    ? "MTB.VOLUME_UNITS"
                                                    : "CM_Unit-VolumeUnit";
                string deviceParameterVelocity = UipTools.Device.DeviceInformation.Protocol == ProtocolType.HartFoundationFieldbus 
                                                    ? "MTB.VELOCITY_UNITS" 
                                                    : "CM_Unit-VelocityUnit";
                string deviceParameterTemperature = UipTools.Device.DeviceInformation.Protocol == ProtocolType.HartFoundationFieldbus
                                                    ? "MTB.TEMPERATURE_UNITS"
                                                    : "CM_Unit-TemperatureUnit";

                // The device unit parameters are added only in this branch, so the settings path
                // never touches them.
                parameterCache.AddParameter(deviceParameterLength, ParameterHandling.ReadNewEachAccess);
                parameterCache.AddParameter(deviceParameterVolume, ParameterHandling.ReadNewEachAccess);
                parameterCache.AddParameter(deviceParameterVelocity, ParameterHandling.ReadNewEachAccess);
                parameterCache.AddParameter(deviceParameterTemperature, ParameterHandling.ReadNewEachAccess);

                // If one of the download units values are not available, 
                // default to the presentation units in the UIP settings.
                if (parameterCache[deviceParameterLength].DeviceParameter.Value.DeviceValue == null ||
                        parameterCache[deviceParameterVolume].DeviceParameter.Value.DeviceValue == null ||
                        parameterCache[deviceParameterVelocity].DeviceParameter.Value.DeviceValue == null ||
                        parameterCache[deviceParameterTemperature].DeviceParameter.Value.DeviceValue == null)
                {
                    // The fallback is all or nothing. If one value is missing, for example
                    // temperature, all four units come from the settings, even when the other
                    // three were read.
                    pValueLength = uipSettings.LengthUnit;
                    pValueVolume = uipSettings.VolumeUnit;
                    pValueVelocity = uipSettings.VelocityUnit;
                    pValueTemperature = uipSettings.TemperatureUnit;
                }
                else
                {
                    // Each device value is in the protocol's unit code. The converter maps it to
                    // the UI's code, and the result is cast to uint for the comparisons and writes
                    // below.
                    pValueLength =
                        (uint)
                        UipTools.Device.UnitConverter.ConvertProtocolUnitToUipUnit((uint)parameterCache[deviceParameterLength]
                                                                                        .DeviceParameter.Value.
                                                                                        DeviceValue);
                    pValueVolume =
                        (uint)
                        UipTools.Device.UnitConverter.ConvertProtocolUnitToUipUnit((uint)parameterCache[deviceParameterVolume]
                                                                                        .DeviceParameter.Value.
                                                                                        DeviceValue);
                    pValueVelocity =
                        (uint)
                        UipTools.Device.UnitConverter.ConvertProtocolUnitToUipUnit((uint)parameterCache[deviceParameterVelocity]
                                                                                        .DeviceParameter.Value.
                                                                                        DeviceValue);
                    pValueTemperature =
                        (uint)
                        UipTools.Device.UnitConverter.ConvertProtocolUnitToUipUnit(
                            (uint)parameterCache[deviceParameterTemperature].DeviceParameter.Value.DeviceValue);
                }
            }

            // uint.Equals(object) is true only for a boxed uint of the same value. A cached value
            // stored as any other type counts as different and is written.
            if (!pValueLength.Equals(parameterCache["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue))
            {
                // The result of the write is not checked.
                parameterCache["PresentationLengthUnit"].DeviceParameter.Value.SetDeviceValue(pValueLength);
            }

            if (!pValueVolume.Equals(parameterCache["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue))
            {
                parameterCache["PresentationVolumeUnit"].DeviceParameter.Value.SetDeviceValue(pValueVolume);
            }

            if (!pValueVelocity.Equals(parameterCache["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue))
            {
                parameterCache["PresentationVelocityUnit"].DeviceParameter.Value.SetDeviceValue(pValueVelocity);
            }

            if (!pValueTemperature.Equals(parameterCache["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue))
            {
                // The four checks are independent, so any subset of the units may be written in
                // one run.
                parameterCache["PresentationTemperatureUnit"].DeviceParameter.Value.SetDeviceValue(pValueTemperature);
            }
        }
    }
}
