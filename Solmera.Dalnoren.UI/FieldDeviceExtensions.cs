using System;
using System.Collections.Generic;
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
            // A device without the interface gets a failed result instead of an exception. A null
            // device also ends here, since "as" on null gives null.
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
            // This follows the same rule as the short overload: no interface or a null device
            // gives a logged failure.
            ISolmeraDeviceAdditions additions = device as ISolmeraDeviceAdditions;
            if (additions == null)
            {
                return NotSupported(device, cmdNumber);
            }

            return additions.Send65kCommand(cmdNumber, param1, param2, priority, sendTimeout, verifyTimeout, attempts, attemptsTimeout);
        }

        /// <summary>
        /// Sends a Solmera 65k command to a device known by its interface only (the device of the framework's UIP tools).
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <param name="priority">The queue priority.</param>
        /// <returns>The command's result; a failure if the device knows no 65k commands.</returns>
        public static Solmera65kCommandResult Send65kCommand(this IFieldDevice device, uint cmdNumber, uint param1 = 0, uint param2 = 0, QueuePriority priority = QueuePriority.Normal)
        {
            // This overload is chosen only when the static type is IFieldDevice; for a
            // FieldDeviceBase reference the first overload applies.
            ISolmeraDeviceAdditions additions = device as ISolmeraDeviceAdditions;
            if (additions == null)
            {
                return NotSupported(device, cmdNumber);
            }

            return additions.Send65kCommand(cmdNumber, param1, param2, priority);
        }

        /// <summary>
        /// Reads bytes of the device's registers (see <see cref="ISolmeraFieldDevice.ReadRawDeviceData"/>).
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="address">The address of the first register.</param>
        /// <param name="byteCount">The number of bytes to read.</param>
        /// <param name="registerType">The kind of the registers.</param>
        /// <param name="priority">The queue priority.</param>
        /// <returns>The bytes read; none if the read failed or the device reads no raw register data.</returns>
        public static byte[] ReadRawDeviceData(this IFieldDevice device, uint address, uint byteCount, RegisterType registerType, QueuePriority priority)
        {
            ISolmeraFieldDevice solmeraDevice = device as ISolmeraFieldDevice;
            if (solmeraDevice == null)
            {
                // An empty array, never null, so callers can test Length without a null check.
                Logger.Trace(TraceLevel.Error, "Raw register data requested from a device that reads none ({0}).", device == null ? "none" : device.GetType().Name);
                return new byte[0];
            }

            return solmeraDevice.ReadRawDeviceData(address, byteCount, registerType, priority);
        }

        /// <summary>
        /// Reads parameters of a device known by its interface only and waits for the results.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The queue priority.</param>
        /// <returns>One result per parameter.</returns>
        public static List<ReadResult> ReadParameters(this IFieldDevice device, List<string> parameters, QueuePriority priority = QueuePriority.Normal)
        {
            // A FieldDeviceBase has its own read that returns real results; the path below only
            // rebuilds them from the parameters.
            FieldDeviceBase known = device as FieldDeviceBase;
            if (known != null)
            {
                return known.ReadParameters(parameters, priority);
            }

            // The device must not be null from here on, as its methods are called directly.
            IAsyncResult read = device.BeginReadParameters(parameters, priority, null, null);
            // A null or already completed result skips the wait. The wait has no timeout, so this
            // blocks until the read ends.
            if (read != null && !read.IsCompleted)
            {
                read.AsyncWaitHandle.WaitOne();
            }

            // The interface has no end of the read: the results are the values the read left in the parameters.
            var results = new List<ReadResult>();
            // The results keep the order of the names, one per name, duplicates included.
            foreach (string name in parameters)
            {
                var result = new ReadResult(name);
                IParameter parameter = device.GetParameter(name);
                if (parameter == null)
                {
                    // Now is used as the timestamp, since there is no read time for an unknown
                    // name.
                    result.SetResult(null, ReadStatus.InvalidName, DateTime.Now);
                }
                else if (parameter.Value.ErrorStatus == ParameterErrorStatus.NoError && parameter.Value.DeviceValue != null)
                {
                    // A result counts as completed only with no error and a value present; it
                    // keeps the parameter's own timestamp.
                    result.SetResult(parameter.Value.DeviceValue, ReadStatus.Completed, parameter.Value.Timestamp);
                }
                else
                {
                    // An error and a missing value cannot be told apart here, so both report
                    // Unknown.
                    result.SetResult(null, ReadStatus.Unknown, DateTime.Now);
                }

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Writes parameters of a device known by its interface only and waits for the results.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="parameters">The names and values of the parameters to write.</param>
        /// <param name="priority">The queue priority.</param>
        /// <returns>One result per parameter.</returns>
        public static List<WriteResult> WriteParameters(this IFieldDevice device, List<WriteSpecifier> parameters, QueuePriority priority = QueuePriority.Normal)
        {
            // A FieldDeviceBase writes with its own results; the loop below only infers them from
            // the parameters.
            FieldDeviceBase known = device as FieldDeviceBase;
            if (known != null)
            {
                return known.WriteParameters(parameters, priority);
            }

            IAsyncResult write = device.BeginWriteParameters(parameters, priority, null, null);
            if (write != null && !write.IsCompleted)
            {
                // This wait has no timeout either and blocks the caller until the write ends.
                write.AsyncWaitHandle.WaitOne();
            }

            // The interface has no end of the write: a parameter the write left without an error was written.
            var results = new List<WriteResult>();
            foreach (WriteSpecifier specifier in parameters)
            {
                var result = new WriteResult(specifier.Name, specifier.Value);
                IParameter parameter = device.GetParameter(specifier.Name);
                if (parameter == null)
                {
                    result.SetResult(null, WriteStatus.InvalidName, DateTime.Now);
                }
                else if (parameter.Value.ErrorStatus == ParameterErrorStatus.NoError)
                {
                    // The value reported is the one requested, not one read back from the device.
                    result.SetResult(specifier.Value, WriteStatus.Completed, DateTime.Now);
                }
                else
                {
                    // A parameter left with an error reports Unknown, not a failure, because the
                    // real outcome is not available.
                    result.SetResult(null, WriteStatus.Unknown, DateTime.Now);
                }

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Creates a subscription of parameters on a device known by its interface only (see
        /// <see cref="FieldDeviceBase.CreateSubscription"/>).
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="updateRate">The update rate (ms).</param>
        /// <param name="mode">The subscription mode.</param>
        /// <param name="callback">Called when values change, or null.</param>
        /// <returns>The id of the subscription; null if the device keeps no subscriptions.</returns>
        public static SubscriptionId CreateSubscription(this IFieldDevice device, List<string> parameters, int updateRate = 5000, SubscriptionMode mode = SubscriptionMode.Poll, DataChangeCallback callback = null)
        {
            // Only a FieldDeviceBase keeps subscriptions; any other device, or null, gives a null
            // id that callers must check.
            FieldDeviceBase known = device as FieldDeviceBase;
            if (known == null)
            {
                Logger.Trace(TraceLevel.Error, "Subscription requested from a device that keeps none ({0}).", device == null ? "none" : device.GetType().Name);
                return null;
            }

            return known.CreateSubscription(parameters, updateRate, mode, callback);
        }

        private static Solmera65kCommandResult NotSupported(IFieldDevice device, uint cmdNumber)
        {
            Logger.Trace(TraceLevel.Error, "65k command {0} sent to a device without 65k commands ({1}).", cmdNumber, device == null ? "none" : device.GetType().Name);
            // Pages get a failed result to inspect rather than an exception.
            return new Solmera65kCommandResult(Solmera65kCommandStatus.Failed, 0);
        }
    }
}
