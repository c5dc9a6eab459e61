using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents device status for 6.5k command in solmera protocol.
    /// </summary>
    public class Solmera65kCommandResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Solmera65kCommandResult"/> class.
        /// </summary>
        /// <param name="cmdStatus">General status value.</param>
        /// <param name="detailedStatus">Detailed status value.</param>
        public Solmera65kCommandResult(uint cmdStatus, uint detailedStatus)
        {
            // CommFailure is the fallback, so a raw value that names no enum member never becomes
            // an undefined status.
            Status = Solmera65kCommandStatus.CommFailure;
            // The raw value is checked as an int. In the default unchecked context, values above
            // int.MaxValue turn negative before the check.
            if (Enum.IsDefined(typeof(Solmera65kCommandStatus), (int)cmdStatus))
            {
                Status = (Solmera65kCommandStatus)cmdStatus;
            }

            // The detailed status is kept whatever the general status turned out to be.
            DetailedStatus = detailedStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Solmera65kCommandResult"/> class.
        /// </summary>
        /// <param name="cmdStatus">General status value.</param>
        /// <param name="detailedStatus">Detailed status value.</param>
        public Solmera65kCommandResult(Solmera65kCommandStatus cmdStatus, uint detailedStatus)
        {
            // No range check here: an undefined enum value from the caller is kept as is.
            Status = cmdStatus;
            DetailedStatus = detailedStatus;
        }

        /// <summary>
        /// Gets or sets the general command status.
        /// </summary>
        public Solmera65kCommandStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the device detailed status.
        /// </summary>
        public uint DetailedStatus { get; set; }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>String representation for this instance.</returns>
        public override string ToString()
        {
            return string.Format("Solmera65kCommandStatus: {0}; DetailedStatus: {1}", Status, DetailedStatus);
        }
    }
}
