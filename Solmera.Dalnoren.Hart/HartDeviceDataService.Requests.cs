using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// The HART requests and replies of the parameters.
    /// </summary>
    /// <remarks>
    /// This base knows the HART commands of no parameter: it makes no request, and the parameters are left
    /// without answer, which the read and write callbacks report (a known parameter as failed, an unknown name as
    /// not supported). Derived services (SolmeraHartDeviceDataService) make the requests of the parameters they
    /// know and hand the others on to this base.
    /// </remarks>
    public partial class HartDeviceDataService
    {
        /// <summary>
        /// Makes the HART requests that read the parameters. This base makes none.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="paramsToRead">Receives the parameters the requests read.</param>
        /// <returns>The requests.</returns>
        protected virtual List<HartDataRequest> PrepareReadHartDataRequest(FieldDeviceModel model, List<string> parameters, ref List<IParameter> paramsToRead)
        {
            // Only logs. paramsToRead is left unchanged, and the empty list means no request is
            // sent.
            Logger.Trace(TraceLevel.Debug, "No HART command reads: {0}.", string.Join(", ", parameters));
            return new List<HartDataRequest>();
        }

        /// <summary>
        /// Takes the values of a reply to a read request into the parameters and the read results. This base
        /// makes no requests and so has no replies to take.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <param name="dataRequest">The request sent.</param>
        /// <param name="dataResponse">The device's reply.</param>
        /// <param name="readResult">The read results to complete.</param>
        protected virtual void ParseReadHartDataResponse(FieldDeviceModel model, QueuePriority priority, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<ReadResult> readResult)
        {
        }

        /// <summary>
        /// Makes the HART requests that write the parameters. This base makes none.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="parameters">The names and values to write.</param>
        /// <returns>The requests.</returns>
        protected virtual List<HartDataRequest> PrepareWriteHartDataRequest(FieldDeviceModel model, List<WriteSpecifier> parameters)
        {
            // The names are gathered only for the trace message.
            var names = new List<string>();
            foreach (WriteSpecifier parameter in parameters)
            {
                names.Add(parameter.Name);
            }

            Logger.Trace(TraceLevel.Debug, "No HART command writes: {0}.", string.Join(", ", names));
            return new List<HartDataRequest>();
        }

        /// <summary>
        /// Takes a reply to a write request into the parameters and the write results. This base makes no
        /// requests and so has no replies to take.
        /// </summary>
        /// <param name="model">The model holding the parameters.</param>
        /// <param name="dataRequest">The request sent.</param>
        /// <param name="dataResponse">The device's reply.</param>
        /// <param name="writeResult">The write results to complete.</param>
        protected virtual void ParseWriteHartDataResponse(FieldDeviceModel model, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
        }

        /// <summary>
        /// Completes at once a read for which no request was made: as the read callback reports parameters left
        /// without answer, a known parameter has failed and an unknown name is not supported.
        /// </summary>
        private static SimpleOperation CompleteUnrequestedRead(FieldDeviceModel model, List<string> parameters, AsyncCallback callback, object asyncState)
        {
            // One timestamp is shared by all results, marking a single completion.
            DateTime time = DateTime.Now;
            var readParameters = new List<ReadResult>();
            foreach (string name in parameters)
            {
                var result = new ReadResult(name);
                // No value is read. A name in the model gets Unknown (failed), a name not in the
                // model gets NotSupported, and a repeated name gets one result per occurrence.
                result.SetResult(null, model.Parameters.ContainsKey(name) ? ReadStatus.Unknown : ReadStatus.NotSupported, time);
                readParameters.Add(result);
            }

            var operation = new SimpleOperation(parameters, callback, asyncState);
            // The operation reports Completed even though nothing was read; the per-parameter
            // statuses carry the failure.
            operation.Complete(readParameters, OperationResult.Completed);
            return operation;
        }

        /// <summary>
        /// Completes at once a write for which no request was made: as the write callback reports parameters left
        /// without answer, a known parameter has failed and an unknown name is not supported.
        /// </summary>
        private static SimpleOperation CompleteUnrequestedWrite(FieldDeviceModel model, List<WriteSpecifier> parameters, AsyncCallback callback, object asyncState)
        {
            DateTime time = DateTime.Now;
            var writeParameters = new List<WriteResult>();
            foreach (WriteSpecifier parameter in parameters)
            {
                // Each result keeps the value that was asked for, though nothing was written.
                var result = new WriteResult(parameter.Name, parameter.Value);
                result.SetResult(null, model.Parameters.ContainsKey(parameter.Name) ? WriteStatus.Unknown : WriteStatus.NotSupported, time);
                writeParameters.Add(result);
            }

            var operation = new SimpleOperation(parameters, callback, asyncState);
            // The operation reports Completed; the per-parameter statuses carry the failure.
            operation.Complete(writeParameters, OperationResult.Completed);
            return operation;
        }
    }
}
