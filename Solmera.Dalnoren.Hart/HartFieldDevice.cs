using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// A HART field device: reads and writes its parameters with HART commands sent over its connection.
    /// </summary>
    /// <remarks>
    /// A derived device makes the HART requests of its parameters and takes the replies in the four virtual
    /// methods <see cref="PrepareReadHartDataRequest"/>, <see cref="ParseReadHartDataResponse"/>,
    /// <see cref="PrepareWriteHartDataRequest"/> and <see cref="ParseWriteHartDataResponse"/>; this base knows the
    /// command of no parameter. The sending, the read and write callbacks and the offline answers from the
    /// model are those of <see cref="HartDeviceDataService"/>: the device hands its reads and writes to a
    /// data service of its own that asks the device for the requests and replies.
    /// </remarks>
    public class HartFieldDevice : FieldDeviceBase, IHartFieldDevice
    {
        #region Fields

        /// <summary>
        /// This device owns the service. The service hands the preparing and parsing of HART data
        /// back to the device's virtual methods.
        /// </summary>
        private readonly DeviceHartDataService dataService;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HartFieldDevice"/> class.
        /// </summary>
        /// <param name="deviceInformation">The type and revision of the device, or null until it is loaded.</param>
        /// <param name="connection">The connection to the device.</param>
        /// <param name="unitConverter">The converter of the device's units.</param>
        /// <param name="rangeUnitConverter">The converter of the units of range parameters.</param>
        /// <param name="options">The options of the device.</param>
        public HartFieldDevice(FieldDeviceInfo deviceInformation, IConnection connection, IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
            : base(deviceInformation, connection, unitConverter, rangeUnitConverter, options)
        {
            // The service is created before any derived constructor has run. The overrides are
            // only reached once a read or write starts.
            this.dataService = new DeviceHartDataService(this);
            // This subscription is removed again in Dispose(true).
            this.dataService.DataChanged += this.OnDataChanged;
        }

        #endregion

        #region Reading and writing

        /// <summary>
        /// Starts reading parameters with HART commands; while the device is offline the values come from the model.
        /// </summary>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <param name="callback">The method called when the read is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="FieldDeviceBase.EndReadParameters"/> gives its results.</returns>
        public override IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // this.Model is read at the call, so each read uses the model current at that moment.
            return this.dataService.BeginReadParameters(this.Model, parameters, priority, callback, asyncState);
        }

        /// <summary>
        /// Starts writing parameters with HART commands; while the device is offline the values go to the model.
        /// </summary>
        /// <param name="parameters">The names and values to write.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <param name="callback">The method called when the write is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="FieldDeviceBase.EndWriteParameters"/> gives its results.</returns>
        public override IAsyncResult BeginWriteParameters(List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            return this.dataService.BeginWriteParameters(this.Model, parameters, priority, callback, asyncState);
        }

        #endregion

        #region HART data

        /// <seealso cref="IHartFieldDevice.BeginSendHartData"/>
        public IAsyncResult BeginSendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            return this.dataService.BeginSendHartData(hartRequest, priority, callback, asyncState);
        }

        /// <seealso cref="IHartFieldDevice.EndSendHartData"/>
        public List<HartDataResponse> EndSendHartData(IAsyncResult asyncResult)
        {
            return this.dataService.EndSendHartData(asyncResult);
        }

        /// <seealso cref="IHartFieldDevice.CancelSendHartData"/>
        public void CancelSendHartData(IAsyncResult asyncResult)
        {
            this.dataService.CancelSendHartData(asyncResult);
        }

        /// <seealso cref="IHartFieldDevice.SendHartData(List{HartDataRequest}, QueuePriority)"/>
        public List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority)
        {
            return this.dataService.SendHartData(hartRequest, priority);
        }

        /// <seealso cref="IHartFieldDevice.SendHartData(List{HartDataRequest}, QueuePriority, int)"/>
        public List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, int timeout)
        {
            return this.dataService.SendHartData(hartRequest, priority, timeout);
        }

        #endregion

        #region HART requests and replies

        /// <summary>
        /// Makes the HART requests that read the parameters. This base makes none: the parameters are reported as
        /// failed (known) or not supported (unknown).
        /// </summary>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="paramsToRead">Receives the parameters the requests read.</param>
        /// <returns>The requests.</returns>
        protected virtual List<HartDataRequest> PrepareReadHartDataRequest(List<string> parameters, ref List<IParameter> paramsToRead)
        {
            // An empty list makes the data service complete the read without sending anything.
            // paramsToRead is left as given.
            Logger.Trace(TraceLevel.Debug, "No HART command reads: {0}.", string.Join(", ", parameters));
            return new List<HartDataRequest>();
        }

        /// <summary>
        /// Takes the values of a reply to a read request into the parameters and the read results. This base
        /// makes no requests and so has no replies to take.
        /// </summary>
        /// <param name="priority">The priority of the read.</param>
        /// <param name="dataRequest">The request sent.</param>
        /// <param name="dataResponse">The device's reply.</param>
        /// <param name="readResult">The read results to complete.</param>
        protected virtual void ParseReadHartDataResponse(QueuePriority priority, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<ReadResult> readResult)
        {
        }

        /// <summary>
        /// Makes the HART requests that write the parameters. This base makes none: the parameters are reported
        /// as failed (known) or not supported (unknown).
        /// </summary>
        /// <param name="parameters">The names and values to write.</param>
        /// <returns>The requests.</returns>
        protected virtual List<HartDataRequest> PrepareWriteHartDataRequest(List<WriteSpecifier> parameters)
        {
            // The names are collected only for the trace message.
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
        /// <param name="dataRequest">The request sent.</param>
        /// <param name="dataResponse">The device's reply.</param>
        /// <param name="writeResult">The write results to complete.</param>
        protected virtual void ParseWriteHartDataResponse(HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Stops taking the data service's changes and ends the subscriptions.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="FieldDeviceBase.Dispose()"/>.</param>
        protected override void Dispose(bool disposing)
        {
            // Dispose may be called more than once, and later calls do nothing.
            if (this.disposed)
            {
                return;
            }

            // The handler is removed only when disposing is true.
            if (disposing)
            {
                this.dataService.DataChanged -= this.OnDataChanged;
            }

            // The flag is set before base disposal, so a call made during it returns at once.
            this.disposed = true;

            base.Dispose(disposing);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The HART data service of a device: sends over the device's connection and asks the device for the
        /// requests and replies of its parameters.
        /// </summary>
        private sealed class DeviceHartDataService : HartDeviceDataService
        {
            private readonly HartFieldDevice device;

            public DeviceHartDataService(HartFieldDevice device)
            {
                // The device reference routes the four overrides back to the device's virtual
                // methods.
                this.device = device;
                // The connection is copied once here. A later change of the device's Connection is
                // not seen by this service.
                this.Connection = device.Connection;
            }

            /// <summary>
            /// The model argument is dropped, since the device passes its own Model on every read
            /// and write.
            /// </summary>
            protected override List<HartDataRequest> PrepareReadHartDataRequest(FieldDeviceModel model, List<string> parameters, ref List<IParameter> paramsToRead)
            {
                return this.device.PrepareReadHartDataRequest(parameters, ref paramsToRead);
            }

            protected override void ParseReadHartDataResponse(FieldDeviceModel model, QueuePriority priority, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<ReadResult> readResult)
            {
                this.device.ParseReadHartDataResponse(priority, dataRequest, dataResponse, ref readResult);
            }

            protected override List<HartDataRequest> PrepareWriteHartDataRequest(FieldDeviceModel model, List<WriteSpecifier> parameters)
            {
                return this.device.PrepareWriteHartDataRequest(parameters);
            }

            protected override void ParseWriteHartDataResponse(FieldDeviceModel model, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<WriteResult> writeResult)
            {
                this.device.ParseWriteHartDataResponse(dataRequest, dataResponse, ref writeResult);
            }
        }

        #endregion
    }
}
