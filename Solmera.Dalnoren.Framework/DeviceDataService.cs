using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Reads and writes the parameters of a <see cref="FieldDeviceModel"/> and sends the Solmera 65k commands.
    /// </summary>
    /// <remarks>
    /// This base answers from the model alone, as when the device is offline and a backup file is shown: a read
    /// returns the values the model holds and a write stores the value in the model. The protocol services
    /// (HART, Foundation Fieldbus) derive from it and talk to the device over <see cref="Connection"/>; they fall
    /// back on this base while the device is offline. It has no 65k commands and no raw data reads: those report
    /// that they are not supported.
    /// </remarks>
    public class DeviceDataService
    {
        #region Events

        /// <summary>
        /// Raised when values read from or written to the device changed parameters of the model.
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the connection to the device.
        /// </summary>
        public IConnection Connection { get; set; }

        #endregion

        #region Parameters

        /// <summary>
        /// Creates the loader of the device description (XML) files of the service's protocol.
        /// </summary>
        /// <returns>The loader of the generic device description files.</returns>
        public virtual IDeviceFileLoader CreateDeviceFileLoader()
        {
            return new GenericXmlFileLoader();
        }

        /// <summary>
        /// Starts reading parameters of the model. This base completes at once with the values the model holds.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <param name="callback">The method called when the read is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndReadParameters"/> gives its results.</returns>
        public virtual IAsyncResult BeginReadParameters(FieldDeviceModel model, List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // Priority is ignored and Connection is never used; the answer comes from the model
            // alone.
            return ReadFromModel(model, parameters, callback, asyncState);
        }

        /// <summary>
        /// Waits for a read started by <see cref="BeginReadParameters"/> and returns one result per parameter.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginReadParameters"/>.</param>
        /// <returns>The read results.</returns>
        public List<ReadResult> EndReadParameters(IAsyncResult asyncResult)
        {
            return EndRead(asyncResult);
        }

        /// <summary>
        /// Starts writing parameters of the model. This base stores the values in the model and completes at once.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="parameters">The names and values to write.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <param name="callback">The method called when the write is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndWriteParameters"/> gives its results.</returns>
        public virtual IAsyncResult BeginWriteParameters(FieldDeviceModel model, List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // RaiseDataChanged is passed so that a write to the model raises DataChanged as a
            // device write would.
            return WriteToModel(model, parameters, callback, asyncState, this.RaiseDataChanged);
        }

        /// <summary>
        /// Waits for a write started by <see cref="BeginWriteParameters"/> and returns one result per parameter.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginWriteParameters"/>.</param>
        /// <returns>The write results.</returns>
        public List<WriteResult> EndWriteParameters(IAsyncResult asyncResult)
        {
            return EndWrite(asyncResult);
        }

        #endregion

        #region Solmera 65k commands

        /// <summary>
        /// Starts sending a 65k command. This base has none: the operation completes at once with
        /// <see cref="Solmera65kCommandStatus.CommFailure"/>.
        /// </summary>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter of the command.</param>
        /// <param name="param2">The second parameter of the command.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <param name="callback">The method called when the command is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndSend65kCommand"/> gives its result.</returns>
        public virtual IAsyncResult BeginSend65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // The request is null because EndSend65kCommand never reads it.
            var operation = new SimpleOperation(null, callback, asyncState);
            // The operation is completed before it is returned. Every argument other than
            // cmdNumber, callback and asyncState is ignored.
            operation.Complete(this.Send65kCommandNotSupported(cmdNumber), OperationResult.Completed);
            return operation;
        }

        /// <summary>
        /// Waits for a command started by <see cref="BeginSend65kCommand"/> and returns its result.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginSend65kCommand"/>.</param>
        /// <returns>The result of the command.</returns>
        public virtual Solmera65kCommandResult EndSend65kCommand(IAsyncResult asyncResult)
        {
            SimpleOperation operation = WaitFor(asyncResult);
            // Any response that is not a Solmera65kCommandResult, null included, gives Cancelled
            // with 0.
            return operation.Response as Solmera65kCommandResult ?? new Solmera65kCommandResult(Solmera65kCommandStatus.Cancelled, 0);
        }

        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out.
        /// </summary>
        /// <param name="model">The model holding the command status parameters.</param>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter of the command.</param>
        /// <param name="param2">The second parameter of the command.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <returns>The result of the command; this base returns <see cref="Solmera65kCommandStatus.CommFailure"/>.</returns>
        public virtual Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2, QueuePriority priority)
        {
            // The model and the other arguments are ignored; nothing is sent and the model is not
            // changed.
            return this.Send65kCommandNotSupported(cmdNumber);
        }

        /// <summary>
        /// Sends a 65k command and waits for the device to carry it out.
        /// </summary>
        /// <param name="model">The model holding the command status parameters.</param>
        /// <param name="cmdNumber">The command number.</param>
        /// <param name="param1">The first parameter of the command.</param>
        /// <param name="param2">The second parameter of the command.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <param name="sendTimeout">The time in milliseconds to wait for the command to be sent.</param>
        /// <param name="verifyTimeout">The time in milliseconds to wait before the command status is read.</param>
        /// <param name="attempts">How often the command status is read.</param>
        /// <param name="attemptsTimeout">The time in milliseconds between the reads of the command status.</param>
        /// <returns>The result of the command; this base returns <see cref="Solmera65kCommandStatus.CommFailure"/>.</returns>
        public virtual Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            // As in the short overload, the timeouts and attempts are ignored and no waiting takes
            // place.
            return this.Send65kCommandNotSupported(cmdNumber);
        }

        /// <summary>
        /// Cancels a command started by <see cref="BeginSend65kCommand"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginSend65kCommand"/>.</param>
        public virtual void CancelSend65kCommand(IAsyncResult asyncResult)
        {
            // This throws ArgumentException unless asyncResult is an Operation.
            this.CancelOperation(asyncResult);
        }

        #endregion

        #region Raw device data

        /// <summary>
        /// Starts reading bytes of the device's registers. This base has no raw reads: the operation completes at
        /// once with no bytes.
        /// </summary>
        /// <param name="address">The address of the first register.</param>
        /// <param name="byteCount">The number of bytes to read.</param>
        /// <param name="registerType">The kind of the registers.</param>
        /// <param name="priority">The priority of the request.</param>
        /// <param name="callback">The method called when the read is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndReadRawDeviceData"/> gives its bytes.</returns>
        public virtual IAsyncResult BeginReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // The warning is logged on every call, since this base never reads anything.
            Logger.Trace(TraceLevel.Warning, "Raw device data reads are not supported by {0}.", this.GetType().Name);
            var operation = new SimpleOperation(null, callback, asyncState);
            // The result is an empty array rather than null, so callers can test Length without a
            // null check.
            operation.Complete(new byte[0], OperationResult.Completed);
            return operation;
        }

        /// <summary>
        /// Waits for a read started by <see cref="BeginReadRawDeviceData"/> and returns the bytes read.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginReadRawDeviceData"/>.</param>
        /// <returns>The bytes read; none if the read failed.</returns>
        public virtual byte[] EndReadRawDeviceData(IAsyncResult asyncResult)
        {
            SimpleOperation operation = WaitFor(asyncResult);
            // The result is never null; anything but a byte array gives an empty one.
            return operation.Response as byte[] ?? new byte[0];
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Reads again the parameters that the written parameters name in their refresh relations.
        /// </summary>
        /// <param name="model">The model holding the parameters and relations.</param>
        /// <param name="writeResults">The results of a write.</param>
        /// <param name="priority">The priority of the reads.</param>
        protected void ProcessRefreshRelations(FieldDeviceModel model, List<WriteResult> writeResults, QueuePriority priority)
        {
            // Only completed writes count here.
            List<string> names = InvalidateRefreshChildren(model, writeResults, priority);
            if (names.Count > 0)
            {
                // The call is virtual, so a derived service reads from the device. The read is
                // started but never ended here, and nothing waits for it.
                this.BeginReadParameters(model, names, priority, null, null);
            }
        }

        /// <summary>
        /// Cancels an operation of this service.
        /// </summary>
        /// <param name="asyncResult">The operation.</param>
        protected void CancelOperation(IAsyncResult asyncResult)
        {
            Cancel(asyncResult);
        }

        /// <summary>
        /// Raises <see cref="DataChanged"/>.
        /// </summary>
        /// <param name="notifications">The changed parameters with their new values.</param>
        protected void RaiseDataChanged(List<DataChangeNotification> notifications)
        {
            // The null-conditional reads the handler once, so an unsubscribe between the check and
            // the call cannot cause a NullReferenceException.
            this.DataChanged?.Invoke(this, new DataChangedEventArgs(notifications));
        }

        /// <summary>
        /// Completes a read at once with the values the model holds: each known parameter's device value as
        /// <see cref="ReadStatus.Completed"/>, an unknown name as <see cref="ReadStatus.NotSupported"/>.
        /// </summary>
        internal static IAsyncResult ReadFromModel(FieldDeviceModel model, List<string> parameters, AsyncCallback callback, object asyncState)
        {
            // An empty list completes with no results and never touches the model.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            // All results of this call share one timestamp.
            DateTime timestamp = DateTime.Now;
            var results = new List<ReadResult>();
            foreach (string name in parameters)
            {
                var result = new ReadResult(name);
                IParameter parameter = model.GetParameter(name);
                if (parameter != null)
                {
                    // The model's device value is reported, and no device is asked.
                    result.SetResult(parameter.Value.DeviceValue, ReadStatus.Completed, timestamp);
                }
                else
                {
                    // An unknown name does not fail the read; it gets its own NotSupported result
                    // in place.
                    result.SetResult(null, ReadStatus.NotSupported, timestamp);
                }

                results.Add(result);
            }

            // The request list is kept so that EndRead can rebuild one Unknown result per name
            // when the operation has no results.
            var operation = new SimpleOperation(parameters, callback, asyncState);
            operation.Complete(results, OperationResult.Completed);
            return operation;
        }

        /// <summary>
        /// Completes a write at once by storing the values in the model's parameters, reporting the changes;
        /// an unknown name is <see cref="WriteStatus.NotSupported"/>.
        /// </summary>
        internal static IAsyncResult WriteToModel(FieldDeviceModel model, List<WriteSpecifier> parameters, AsyncCallback callback, object asyncState, Action<List<DataChangeNotification>> reportChanges)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            DateTime timestamp = DateTime.Now;
            var results = new List<WriteResult>();
            var changes = new List<DataChangeNotification>();
            foreach (WriteSpecifier specifier in parameters)
            {
                // The requested value is passed to the result even when the name is unknown.
                var result = new WriteResult(specifier.Name, specifier.Value);
                IParameter parameter = model.GetParameter(specifier.Name);
                if (parameter != null)
                {
                    // The result is filled before SetDeviceValue, which takes the whole result, so
                    // the status and timestamp go with the value.
                    result.SetResult(specifier.Value, WriteStatus.Completed, timestamp);
                    parameter.Value.SetDeviceValue(result);
                    // The notification takes its value from the parameter after the store, not
                    // from the specifier.
                    changes.Add(new DataChangeNotification(specifier.Name, parameter.Value.DeviceValue));
                }
                else
                {
                    result.SetResult(null, WriteStatus.NotSupported, timestamp);
                }

                results.Add(result);
            }

            // reportChanges is not called when no name matched, so an empty list never reaches it.
            if (changes.Count > 0)
            {
                // This runs synchronously before the operation completes, so handlers run on the
                // caller's thread before the Begin call returns.
                reportChanges(changes);
            }

            // The write list is kept so that EndWrite can report each specifier as Unknown when
            // there are no results.
            var operation = new SimpleOperation(parameters, callback, asyncState);
            operation.Complete(results, OperationResult.Completed);
            return operation;
        }

        /// <summary>
        /// Waits for a read and returns its results; a read that ended without results (cancelled before an
        /// answer) reports each requested parameter as <see cref="ReadStatus.Unknown"/>.
        /// </summary>
        internal static List<ReadResult> EndRead(IAsyncResult asyncResult)
        {
            SimpleOperation operation = WaitFor(asyncResult);
            // Any response that is not a list of read results, null included, is treated as no
            // results.
            var results = operation.Response as List<ReadResult>;
            if (results == null)
            {
                results = new List<ReadResult>();
                // A request that is null or not a list of names gives an empty result list instead
                // of an exception.
                foreach (string name in operation.Request as List<string> ?? new List<string>())
                {
                    var result = new ReadResult(name);
                    // Each rebuilt result takes its own timestamp, unlike ReadFromModel, where one
                    // timestamp is shared.
                    result.SetResult(null, ReadStatus.Unknown, DateTime.Now);
                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Waits for a write and returns its results; a write that ended without results (cancelled before an
        /// answer) reports each requested parameter as <see cref="WriteStatus.Unknown"/>.
        /// </summary>
        internal static List<WriteResult> EndWrite(IAsyncResult asyncResult)
        {
            SimpleOperation operation = WaitFor(asyncResult);
            var results = operation.Response as List<WriteResult>;
            if (results == null)
            {
                results = new List<WriteResult>();
                foreach (WriteSpecifier specifier in operation.Request as List<WriteSpecifier> ?? new List<WriteSpecifier>())
                {
                    var result = new WriteResult(specifier.Name, specifier.Value);
                    // As in EndRead, the requested value is passed on but the status is Unknown.
                    result.SetResult(null, WriteStatus.Unknown, DateTime.Now);
                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Cancels an operation.
        /// </summary>
        internal static void Cancel(IAsyncResult asyncResult)
        {
            // Any Operation is accepted here, not only a SimpleOperation as in WaitFor.
            var operation = asyncResult as Operation;
            if (operation == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            operation.Cancel();
        }

        /// <summary>
        /// Marks as uncertain the parameters named by the refresh relations of the parameters written, and
        /// returns those to read again: the force refresh children always, the refresh children unless a read of
        /// them at the same or a higher priority is pending.
        /// </summary>
        internal static List<string> InvalidateRefreshChildren(FieldDeviceModel model, List<WriteResult> writeResults, QueuePriority priority)
        {
            var names = new List<string>();
            foreach (WriteResult writeResult in writeResults)
            {
                // Failed and unsupported writes trigger no refresh.
                if (writeResult.Status != WriteStatus.Completed)
                {
                    continue;
                }

                RefreshRelation relation;
                // Force refresh children are invalidated and listed without checking for pending
                // reads.
                if (model.ForceRefreshRelations.TryGetValue(writeResult.Name, out relation))
                {
                    foreach (IParameter child in relation.Children)
                    {
                        child.Value.Invalidate();
                        // A child named by several writes, or by both kinds of relation, is listed
                        // only once.
                        if (!names.Contains(child.Info.Name))
                        {
                            names.Add(child.Info.Name);
                        }
                    }
                }

                if (model.RefreshRelations.TryGetValue(writeResult.Name, out relation))
                {
                    foreach (IParameter child in relation.Children)
                    {
                        // The child is invalidated even when it is not listed for a new read.
                        child.Value.Invalidate();
                        // A name already listed by a force relation is not checked again. The
                        // priority goes to CheckReadNecessity as its int value.
                        if (!names.Contains(child.Info.Name) && child.Value.ReadStatus.CheckReadNecessity((int)priority))
                        {
                            names.Add(child.Info.Name);
                        }
                    }
                }
            }

            return names;
        }

        private static SimpleOperation WaitFor(IAsyncResult asyncResult)
        {
            // Only a SimpleOperation is accepted; any other IAsyncResult throws ArgumentException.
            var operation = asyncResult as SimpleOperation;
            if (operation == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // This blocks with no timeout until the operation is signalled.
            operation.AsyncWaitHandle.WaitOne();
            return operation;
        }

        private Solmera65kCommandResult Send65kCommandNotSupported(uint cmdNumber)
        {
            Logger.Trace(TraceLevel.Warning, "65k command {0} not sent: {1} has no 65k commands.", cmdNumber, this.GetType().Name);
            // The warning is logged on each call; the caller sees only the CommFailure status.
            return new Solmera65kCommandResult(Solmera65kCommandStatus.CommFailure, 0);
        }

        #endregion
    }
}
