using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The Solmera 65k commands on <see cref="UipUiTools.Device"/>: every Solmera device (HART and Fieldbus)
    /// implements <see cref="ISolmeraDeviceAdditions"/>; pages call the commands on the device directly.
    /// </summary>
    public static class FieldDeviceExtensions
    {
        /// <summary>
        /// Sends a Solmera 65k command to the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <param name="priority">The queue priority.</param>
        /// <returns>The command's result; a failure if the device knows no 65k commands.</returns>
        public static Solmera65kCommandResult Send65kCommand(this FieldDeviceBase device, uint cmdNumber, uint param1 = 0, uint param2 = 0, QueuePriority priority = QueuePriority.Normal)
        {
            ISolmeraDeviceAdditions additions = device as ISolmeraDeviceAdditions;
            if (additions == null)
            {
                return NotSupported(device, cmdNumber);
            }

            return additions.Send65kCommand(cmdNumber, param1, param2, priority);
        }

        /// <summary>
        /// Sends a Solmera 65k command to the device with explicit timing.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <param name="priority">The queue priority.</param>
        /// <param name="sendTimeout">The send timeout (ms).</param>
        /// <param name="verifyTimeout">The verify timeout (ms).</param>
        /// <param name="attempts">The number of attempts.</param>
        /// <param name="attemptsTimeout">The time between attempts (ms).</param>
        /// <returns>The command's result; a failure if the device knows no 65k commands.</returns>
        public static Solmera65kCommandResult Send65kCommand(this FieldDeviceBase device, uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            ISolmeraDeviceAdditions additions = device as ISolmeraDeviceAdditions;
            if (additions == null)
            {
                return NotSupported(device, cmdNumber);
            }

            return additions.Send65kCommand(cmdNumber, param1, param2, priority, sendTimeout, verifyTimeout, attempts, attemptsTimeout);
        }

        private static Solmera65kCommandResult NotSupported(FieldDeviceBase device, uint cmdNumber)
        {
            Logger.Trace(TraceLevel.Error, "65k command {0} sent to a device without 65k commands ({1}).", cmdNumber, device == null ? "none" : device.GetType().Name);
            return new Solmera65kCommandResult(Solmera65kCommandStatus.Failed, 0);
        }
    }
}
