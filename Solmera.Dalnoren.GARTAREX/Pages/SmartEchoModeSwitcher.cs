/*
 * Switches a device-side echo mode on and off through blocking command exchanges and reports
 * failures in modal dialogs. Enable and Disable each send a command and sleep for a fixed settling
 * time. They then call WaitForEnd, which polls the state parameter once a second until a
 * transitional phase ends or 60 seconds pass. After a confirmed transition they sleep once more
 * and flip IsSmartEchoModeActive. On failure, the status parameter is read where possible, its
 * bits are mapped to a message resource, and an error dialog is shown. The constructor registers
 * both parameters in a cache and picks the start command code from
 * GswRevisionHelper.IsGswRevisionActual.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public class SmartEchoModeSwitcher
    {
        private readonly uint hlaStart;
        private readonly IParameterViewModel hlaInfoStateParameter;
        private readonly IParameterViewModel hlaInfoStatusParameter;
        private readonly UipUiTools uipTools;

        /// <summary>
        /// Maps status bits to message keys. ShowStatusError takes the first entry, in enumeration
        /// order, whose bits are all present, so when several bits are set that order decides which
        /// message appears.
        /// </summary>
        private readonly IDictionary<HLAStatus, string> hlaErrorList = new Dictionary<HLAStatus, string>()
        {
            { HLAStatus.EchoOutsideTankGeometry,        "STR_EchoOutsideTankGeometry"           },
            { HLAStatus.EchoAmplitudeBelowThreshold,    "STR_EchoAmplitudeBelowThreshold"       },
            { HLAStatus.SurfaceTooCloseToSmartEcho,     "STR_SurfaceTooCloseToSmartEcho"        },
            { HLAStatus.LevelRateTooHigh,               "STR_LevelRateTooHigh"                  },
            { HLAStatus.StrongInterferencePresent,      "STR_StrongInterferencePresent"         },
            { HLAStatus.SmartEchoNotFound,              "STR_SmartEchoNotFound"                 }
        };

        public SmartEchoModeSwitcher(UipUiTools uipTools)
        {
            this.uipTools = uipTools;
            Parameters = new ParameterCache(uipTools.Device);
            // Computed once per instance. It selects the start command code below and is also
            // exposed to callers.
            IsUsingLevelArgAllowed = GswRevisionHelper.IsGswRevisionActual(uipTools, "1D0");
            hlaInfoStateParameter = AddParameter("PM_HLA_Info-State");
            hlaInfoStatusParameter = AddParameter("PM_HLA_Info-Status");
            // Chooses between two start command codes from the revision check. The stop command in
            // Disable always uses one fixed code.
            hlaStart = (uint)(IsUsingLevelArgAllowed ? 20202 : 20200);
        }

        /// <summary>
        /// Set only after a confirmed start or stop. Disable sends its stop command only while this
        /// is true.
        /// </summary>
        public bool IsSmartEchoModeActive { get; set; }

        public bool IsUsingLevelArgAllowed { get; private set; }

        private ParameterCache Parameters { get; set; }

        /// <summary>
        /// Starts SmartEcho
        /// </summary>
        /// <returns>Return true if SmartEcho is started</returns>
        public bool Enable(float value = 0.0f)
        {
            // Cleared before sending, so a failed or timed-out start leaves the mode marked
            // inactive and the method returns false.
            IsSmartEchoModeActive = false;
            var registersData = new RegistersData32();
            // The float is packed into a register buffer so that its 32-bit form can be sent as
            // the first command argument. The second argument is zero.
            registersData.PutFloat(value);
            var result = uipTools.Device.Send65kCommand(hlaStart, registersData.GetUInt32(0), 0U, QueuePriority.High);
            if (result.Status == Solmera65kCommandStatus.Ok)
            {
                // Fixed settling wait before polling. With WaitForEnd's one-second polls and the
                // closing one-second sleep, a successful start blocks the caller for at least 9
                // seconds (7 + 1 + 1).
                Thread.Sleep(7000);
                if (WaitForEnd(IsStartWaiting, HLAState.LockedOn))
                {
                    Thread.Sleep(1000);
                    IsSmartEchoModeActive = true;
                }
            }
            else
            {
                // If the device raised an exception and the status parameter can be read, the
                // bit-mapped status message is shown instead of a generic hint, and the method
                // returns false at once.
                if (result.Status == Solmera65kCommandStatus.ExceptionWhileExecuting && TryGetStatus(out uint error))
                {
                    ShowStatusError(error);
                    return false;
                }

                // An exception or an execution failure points the user at the device. Any other
                // non-Ok status points at the connection.
                string hints = result.Status == Solmera65kCommandStatus.ExceptionWhileExecuting ||
                               result.Status == Solmera65kCommandStatus.ExecutionFailed
                    ? "STR_CheckDeviceAndTryAgainMsg"
                    : "STR_CheckConnectionAndTryAgainMsg";

                string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"),
                    result.Status, result.DetailedStatus);

                uipTools.Dialog.Progress.Hide();
                ShowError(hints, details);
            }

            return IsSmartEchoModeActive;
        }

        /// <summary>
        /// Stop SmartEcho
        /// </summary>
        /// <returns>Return true if SmartEcho is finished</returns>
        public bool Disable()
        {
            var isDisabledCorrectly = true;
            // Nothing is sent, and no progress dialog is shown, when the mode is not marked
            // active.
            if (IsSmartEchoModeActive)
            {
                uipTools.Dialog.Progress.Show();
                var result = uipTools.Device.Send65kCommand(20201U, 0U, 0U, QueuePriority.High);
                if (result.Status == Solmera65kCommandStatus.Ok)
                {
                    // Mirrors Enable with a shorter 3-second settle. It polls while the state
                    // reads Stopping and expects Inactive at the end. If the wait fails, the
                    // active flag stays true.
                    Thread.Sleep(3000);
                    if (WaitForEnd(IsStopWaiting, HLAState.Inactive))
                    {
                        Thread.Sleep(1000);
                        IsSmartEchoModeActive = false;
                    }
                }
                else
                {
                    string hints = result.Status == Solmera65kCommandStatus.ExceptionWhileExecuting ||
                                   result.Status == Solmera65kCommandStatus.ExecutionFailed
                        ? "STR_CheckDeviceAndTryAgainMsg"
                        : "STR_CheckConnectionAndTryAgainMsg";

                    string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"),
                        result.Status, result.DetailedStatus);

                    uipTools.Dialog.Progress.Hide();
                    ShowError(hints, details);
                }
            }

            return isDisabledCorrectly;
        }

        /// <summary>
        /// Checks if the start is done or one phase is left.
        /// </summary>
        /// <param name="state">Status.</param>
        private bool IsStartWaiting(ReadResult state)
        {
            // Keeps the wait going while the read succeeded and the state lies between
            // LevelTestingStepping and VelocityTestingRetry in enum value order. A failed read or
            // any other state ends the loop, and WaitForEnd then checks for LockedOn.
            var hlaState = (HLAState)state.Value;
            return hlaState >= HLAState.LevelTestingStepping &&
                   hlaState <= HLAState.VelocityTestingRetry &&
                   state.Status == ReadStatus.Ok;
        }

        /// <summary>
        /// Checks if the stopping process is done
        /// </summary>
        /// <param name="state">State.</param>
        private bool IsStopWaiting(ReadResult state)
        {
            // Keeps waiting only while a successful read reports Stopping. Any other result ends
            // the loop, and WaitForEnd then compares the state with Inactive.
            var hlaState = (HLAState)state.Value;
            return hlaState == HLAState.Stopping &&
                   state.Status == ReadStatus.Ok;
        }

        /// <summary>
        /// Dynamic wait for start or stop end.
        /// </summary>
        /// <param name="checkAction">Check Hla State action.</param>
        private bool WaitForEnd(Func<ReadResult, bool> checkAction, HLAState expectedFinishValue)
        {
            // The 60-second limit starts when this method is entered, so it comes on top of the
            // fixed sleep the caller has already done.
            var startWaiting = DateTime.Now;
            var waitingLimit = TimeSpan.FromSeconds(60);

            var list = new List<string>() { hlaInfoStateParameter.DeviceParameter.Info.Name };
            ReadResult readResult;

            do
            {
                // Each read comes one second after the previous one. The timeout is tested after
                // the read, so exceeding the limit reports an error from that read's status and
                // returns false without checking the state.
                Thread.Sleep(1000);
                // Reads only the state parameter and takes the single result.
                readResult = uipTools.Device.ReadParameters(list, QueuePriority.High)[0];
                if (DateTime.Now - startWaiting > waitingLimit)
                {
                    ErrorCheckDevice(readResult.Status);
                    return false;
                }
            } while (checkAction(readResult));

            // Once the transitional phase ends, success means exactly the expected state. Any
            // other value is reported through ErrorCheckDevice.
            if ((HLAState)readResult.Value == expectedFinishValue)
            {
                return true;
            }
            else
            {
                ErrorCheckDevice(readResult.Status);
                return false;
            }
        }

        private void ErrorCheckDevice(ReadStatus status)
        {
            // Prefers the device status parameter. Only when that read fails does it fall back to
            // a generic device message formatted with the state read's status.
            if (TryGetStatus(out uint error))
            {
                ShowStatusError(error);
            }
            else
            {
                string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg"), status);
                uipTools.Dialog.Progress.Hide();
                ShowError("STR_CheckDeviceAndTryAgainMsg", details);
            }
        }

        private bool TryGetStatus(out uint status)
        {
            // Reads the status parameter on demand. On a failed read it returns false with status
            // set to 0, because an out parameter must be assigned.
            var list = new List<string>() { hlaInfoStatusParameter.DeviceParameter.Info.Name };
            ReadResult readResult = uipTools.Device.ReadParameters(list, QueuePriority.High)[0];
            if (readResult.Status == ReadStatus.Ok)
            {
                status = Convert.ToUInt32(readResult.Value);
                return true;
            }

            status = 0;
            return false;
        }

        private void ShowStatusError(uint status)
        {
            string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg"), status);
            bool showingError = false;
            foreach (var errStatus in hlaErrorList)
            {
                // A key matches only when all of its bits are set in status. For example, a key of
                // 0x6 matches a status of 0x7 but not 0x4. The first match shows its message and
                // returns. With no match, the generic device hint is shown, and the raw status
                // number appears in the details either way.
                if ((status & (uint)errStatus.Key) == (uint)errStatus.Key)
                {
                    ShowError(errStatus.Value, details);
                    showingError = true;
                    return;
                }
            }

            if (!showingError)
            {
                ShowError("STR_CheckDeviceAndTryAgainMsg", details);
            }
        }

        private void ShowError(string errorResource, string details)
        {
            // Every error dialog shares one title resource. The message text is looked up from the
            // given key, and the details string is shown as passed.
            string title = ResourceManager.FindString("STR_SmartEchoLevelTestFailedMsg");
            string message = ResourceManager.FindString(errorResource);

            uipTools.Dialog.Message.ShowModal(title, message, details, MessageButtonPreset.Ok, MessageIcon.Error);
        }

        /// <summary>
        /// Adds a Parameter to the Parameter list.
        /// </summary>
        /// <param name="parameterName"> the name of the parameter</param>
        /// <returns>The parameter Object or null</returns>
        private IParameterViewModel AddParameter(string parameterName)
        {
            // A null name returns null without touching the cache.
            if (parameterName == null)
            {
                return null;
            }

            // Registers the name for change-only handling, then reads the parameter back from the
            // cache by the same name.
            Parameters.AddParameter(parameterName, ParameterHandling.OnlyChanges);
            return Parameters[parameterName];
        }
    }
}
