/*
 * Reads a fixed set of device parameters again after clearing the device's cached values, so pages
 * show current data. Each refresh reads the common list plus the list for the connected protocol.
 * HART devices add the HART list, Foundation devices add the Fieldbus list, and any other protocol
 * adds nothing. Execute hands the work to a thread-pool thread. The synchronous part is protected
 * so subclasses such as RestoreDefaultSettingsCommand can call it inline after their own device
 * operations.
 */
using System.Collections.Generic;
using System.Threading;

namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Command for reading critical parameters from the device.
    /// </summary>
    public class RefreshCriticalParametersCommand : UiCommand
    {
        /// <summary>
        /// Parameters read for every protocol. They cover tank geometry, device and status
        /// information, and the live measured values, each paired with its status entry.
        /// </summary>
        private List<string> commonParameters = new List<string>
        {
            "PM_Tank-ReferenceHeight",
            "PM_Tank-ReferenceOffset",
            "PM_Tank-BottomOffset",
            "PM_Tank-PipeDiameter",
            "PM_Tank-AntennaType",
            "PM_Tank-MountingType",
            "PM_Tank-ProductType",
            "PM_Tank-TankShape",
            "PM_Tank-TankTopShape",
            "PM_Tank-TankBottomShape",
            "PM_Tank-TankEndShape",
            "PM_Tank-TankShapeHeight",
            "PM_Tank-TankShapeWidth",
            "PM_Tank-TankShapeLength",
            "PM_Tank-TopShapeHeight",
            "PM_Tank-BottomShapeHeight",
            "PM_Tank-EndShapeLength",
            "DeviceInfo-SwFuncActive",
            "DeviceInfo-ApplSWVerNum",
            "Status-WriteProtectStatus",
            "CM_Factory-FinalAssemblySerialNo_0",
            "CM_Factory-ModelCode_0",
            "AlertBitTree-AlertSummary",
            "PM_SystemInfo-OperationTime",
            "CM_MeasCtrl-ShortTermWriteInterval",
            "CM_MeasCtrl-LongTermWriteIntervalFactor",
            "CM_DvValues-Level_Value",
            "CM_DvValues-Level_Status",
            "CM_DvValues-Ullage_Value",
            "CM_DvValues-Ullage_Status",                                        
            "CM_DvValues-LevelRate_Value",
            "CM_DvValues-LevelRate_Status",
            "CM_DvValues-SignalStrength_Value",
            "CM_DvValues-SignalStrength_Status",
            "CM_DvValues-Volume_Value",
            "CM_DvValues-Volume_Status",
            "CM_DvValues-SignalQuality_Value",
            "CM_DvValues-SignalQuality_Status",
            "CM_Display-ScaledVarUnit",
            "CM_DvValues-ScaledVariable_Value",
            "CM_DvValues-ScaledVariable_Status",
            "CM_DvValues-AuxPercOfRange_Value",
            "CM_DvValues-AuxPercOfRange_Status",
            "CM_Display-UserVarUnit",
            "CM_DvValues-UserDefVariable_Value",
            "CM_DvValues-UserDefVariable_Status",
            "CM_DvValues-ElecTemperature_Value",
            "CM_DvValues-ElecTemperature_Status"
        };

        /// <summary>
        /// Added only for HART devices. Holds the unit settings, range values, variable mapping and
        /// tags in their HART-side names.
        /// </summary>
        private List<string> hartParameters = new List<string>
        {
            "CM_Unit-LengthUnit",
            "CM_Unit-VolumeUnit",
            "CM_Unit-VelocityUnit",
            "CM_Unit-TemperatureUnit",
            "AoutCtrl-LowerRangeValue",
            "AoutCtrl-UpperRangeValue",
            "PM_RangeInfo-LevelAtLRV",
            "PM_RangeInfo-LevelAtURV",
            "PM_RangeInfo-UllageAtLRV",
            "PM_RangeInfo-UllageAtURV",
            "AoutCtrl-PVAssignment",
            "CM_VarMap-V1",
            "CM_VarMap-V2",
            "CM_VarMap-V3",
            "CM_DvValues-Current_Value",
            "CM_DvValues-Current_Status",
            "CM_DvValues-PvPercOfRange_Value",
            "CM_DvValues-PvPercOfRange_Status",
            "CM_HART-Tag",
            "CM_HART-LongTag"

        };

        /// <summary>
        /// Added only for Foundation devices. Uses block-qualified names for the units, the write
        /// lock and the mode target and actual values.
        /// </summary>
        private List<string> fieldbusParameters = new List<string>
        {
            "MTB.LENGTH_UNITS",
            "MTB.VOLUME_UNITS",
            "MTB.VELOCITY_UNITS",
            "MTB.TEMPERATURE_UNITS",
            "CM_HostData-Scratch_49",
            "RB.PD_TAG",
            "RB.FEATURE_SEL",
            "RB.WRITE_LOCK",
            "RB.MODE_BLK.TARGET",
            "RB.MODE_BLK.ACTUAL",
            "MTB.MODE_BLK.TARGET",
            "MTB.MODE_BLK.ACTUAL",
            "RTB.MODE_BLK.TARGET",
            "RTB.MODE_BLK.ACTUAL"
        };

        /// <summary>
        /// Initializes the instance of the <see cref="RefreshCriticalParametersCommand"/> class.
        /// </summary>
        public RefreshCriticalParametersCommand()
        {
            // A subclass that sets Command in its own constructor replaces this relay, because
            // this base constructor runs first.
            Command = new RelayCommand<string>(RefreshCriticalParametersCommandExecute);
        }

        /// <summary>
        /// Runs on the caller's thread and blocks until the reads return. The command's pool thread
        /// and RestoreDefaultSettingsCommand both call it directly.
        /// </summary>
        protected void RefreshCriticalParametersSync()
        {
            // The cache is cleared first so the values read below come from the device rather than
            // from earlier cached copies.
            UipTools.Device.InvalidateCache();

            // A copy is built so that AddRange below never grows the shared field lists. Adding to
            // commonParameters directly would make every later call read the protocol list again
            // as duplicates.
            List<string> commandParameters = new List<string>(commonParameters);
            switch (UipTools.Device.DeviceInformation.Protocol)
            {
                case ProtocolType.Hart:
                    commandParameters.AddRange(hartParameters);
                    break;
                case ProtocolType.Foundation:
                    commandParameters.AddRange(fieldbusParameters);
                    break;
                // Profibus, RNim and Unspecified add nothing, so those devices read only the
                // common list.
                case ProtocolType.Profibus:
                    break;
                case ProtocolType.RNim:
                    break;
                case ProtocolType.Unspecified:
                    break;
            }

            // One read request covers the whole combined list, queued at Immediate priority.
            UipTools.Device.ReadParameters(commandParameters, QueuePriority.Immediate);

            // Runs only after the read returns, so the presentation-unit update sees the unit
            // parameters just read.
            UipTools.Commands.UpdatePresentationUnitsCommand.Execute(String.Empty);
        }

        private void RefreshCriticalParametersCommandExecute(string str)
        {
            // we're using new thread here so we don't block UIP UI thread, which other threads depend on, resulting in blank pages display
            ThreadPool.QueueUserWorkItem(obj =>
            {
                RefreshCriticalParametersSync();
            });
        }
    }
}
