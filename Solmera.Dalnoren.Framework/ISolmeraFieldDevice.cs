using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A Solmera field device: besides its parameters it carries out the Solmera 65k commands and reads raw
    /// register data.
    /// </summary>
    public interface ISolmeraFieldDevice : IFieldDevice, ISolmeraDeviceAdditions
    {
        /// <summary>
        /// Gets the 65k commands the device file describes, by name.
        /// </summary>
        Dictionary<string, Solmera65kCommand> Solmera65kCommands { get; }

        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out.
        /// </summary>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter of the command.</param>
        /// <param name="param2">The second parameter of the command.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <returns>The result of the command.</returns>
        new Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1 = 0, uint param2 = 0, QueuePriority priority = QueuePriority.Normal);

        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out.
        /// </summary>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter of the command.</param>
        /// <param name="param2">The second parameter of the command.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <param name="sendTimeout">The time in milliseconds to wait for the command to be sent.</param>
        /// <param name="verifyTimeout">The time in milliseconds to wait before the command status is read.</param>
        /// <param name="attempts">How often the command status is read; 0 takes the answer to the sending as the result.</param>
        /// <param name="attemptsTimeout">The time in milliseconds between the reads of the command status.</param>
        /// <returns>The result of the command.</returns>
        new Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout);

        /// <summary>
        /// Reads bytes of the device's registers.
        /// </summary>
        /// <param name="address">The address of the first register.</param>
        /// <param name="byteCount">The number of bytes to read.</param>
        /// <param name="registerType">The kind of the registers.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <returns>The bytes read; none if the read failed.</returns>
        byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority);
    }
}
