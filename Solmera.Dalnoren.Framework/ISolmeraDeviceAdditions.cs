namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The Solmera 65k commands of a device, under the name the commands and pages cast the device to
    /// (<c>((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(...)</c>). Every
    /// <see cref="ISolmeraFieldDevice"/> is one.
    /// </summary>
    public interface ISolmeraDeviceAdditions
    {
        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out.
        /// </summary>
        /// <seealso cref="ISolmeraFieldDevice.Send65kCommand(uint, uint, uint, QueuePriority)"/>
        Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1 = 0, uint param2 = 0, QueuePriority priority = QueuePriority.Normal);

        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out, with the given timeouts and attempts.
        /// </summary>
        /// <seealso cref="ISolmeraFieldDevice.Send65kCommand(uint, uint, uint, QueuePriority, int, int, int, int)"/>
        Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout);
    }
}
