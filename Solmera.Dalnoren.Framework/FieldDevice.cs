using System;
using System.Collections.Generic;
using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A Solmera field device whose communication is done by a <see cref="DeviceDataService"/>: the reads,
    /// writes, 65k commands and raw data reads go to <see cref="DataService"/> with the device's
    /// <see cref="FieldDeviceBase.Model"/>.
    /// </summary>
    /// <remarks>
    /// Until the UIP sets the protocol's data service (for HART a HartDeviceDataService), the device answers
    /// from its model like <see cref="DeviceDataService"/> does.
    /// </remarks>
    public class FieldDevice : FieldDeviceBase, ISolmeraFieldDevice
    {
        #region Fields

        private DeviceDataService dataService;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDevice"/> class with the generic unit converters.
        /// </summary>
        /// <param name="connection">The connection to the device.</param>
        /// <param name="options">The options of the device.</param>
        public FieldDevice(IConnection connection, IFieldDeviceOptions options)
            : base(null, connection, new GenericUnitConverter(new CommonTemperatureConverter()), new GenericUnitConverter(new RangeTemperatureConverter()), options)
        {
            // Set through the property, not the field, so the service takes the connection the
            // base constructor already stored and its DataChanged reaches the subscriptions.
            this.DataService = new DeviceDataService();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the service that reads and writes the device's parameters; a service without connection
        /// takes the device's connection.
        /// </summary>
        public DeviceDataService DataService
        {
            get
            {
                return this.dataService;
            }

            set
            {
                // A null service is rejected, so after construction dataService is never null and
                // the forwarding methods and Dispose use it without checks.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The old service is detached so its changes no longer reach this device's
                // subscriptions; it is not disposed here.
                if (this.dataService != null)
                {
                    this.dataService.DataChanged -= this.OnDataChanged;
                }

                // Only a missing connection is filled in; a service that brings its own connection
                // keeps it.
                if (value.Connection == null)
                {
                    value.Connection = this.Connection;
                }

                this.dataService = value;
                this.dataService.DataChanged += this.OnDataChanged;
            }
        }

        /// <summary>
        /// Gets the 65k commands the device file describes, by name.
        /// </summary>
        public Dictionary<string, Solmera65kCommand> Solmera65kCommands
        {
            get { return this.Model.Solmera65kCommands; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the parameters, registers and 65k commands of the device from its device files (the XML file,
        /// read by the data service's loader, and the Solmera INI file) into the model.
        /// </summary>
        /// <param name="deviceInformation">The type and revision of the device; a <see cref="SolmeraFieldDeviceInfo"/>.</param>
        /// <param name="deviceFilesAssembly">The assembly holding the device files as resources.</param>
        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // Unloading first keeps no parameters or 65k commands of an earlier device when this
            // load fails halfway.
            this.UnloadDeviceInfo();
            this.SetDeviceState(FieldDeviceState.Loading);

            // The XML loader comes from the data service in place now, so a protocol's DataService
            // must be set before LoadDeviceInfo for its file format to be used.
            var loader = new SolmeraDeviceInformationLoader(this.DataService.CreateDeviceFileLoader(), new DeviceIniFileLoader());
            if (loader.LoadDeviceInfo(deviceInformation, this.Model, deviceFilesAssembly))
            {
                this.UpdateDeviceInformation(deviceInformation);
                // A successful load here ends in Online, where the base ends in Ready.
                this.SetDeviceState(FieldDeviceState.Online);
            }
            else
            {
                Logger.Trace(TraceLevel.Error, "The device files of {0} could not be loaded.", deviceInformation);
                // Clears whatever the failed load had already added to the model.
                this.UnloadDeviceInfo();
            }
        }

        /// <seealso cref="FieldDeviceBase.BeginReadParameters"/>
        public override IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            return this.DataService.BeginReadParameters(this.Model, parameters, priority, callback, asyncState);
        }

        /// <seealso cref="FieldDeviceBase.BeginWriteParameters"/>
        public override IAsyncResult BeginWriteParameters(List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            return this.DataService.BeginWriteParameters(this.Model, parameters, priority, callback, asyncState);
        }

        /// <seealso cref="ISolmeraFieldDevice.Send65kCommand(uint, uint, uint, QueuePriority)"/>
        public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1 = 0, uint param2 = 0, QueuePriority priority = QueuePriority.Normal)
        {
            return this.DataService.Send65kCommand(this.Model, cmdNumber, param1, param2, priority);
        }

        /// <seealso cref="ISolmeraFieldDevice.Send65kCommand(uint, uint, uint, QueuePriority, int, int, int, int)"/>
        public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            return this.DataService.Send65kCommand(this.Model, cmdNumber, param1, param2, priority, sendTimeout, verifyTimeout, attempts, attemptsTimeout);
        }

        /// <seealso cref="ISolmeraFieldDevice.ReadRawDeviceData"/>
        public byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority)
        {
            // Blocks until the raw read completes; no callback or state is given.
            return this.DataService.EndReadRawDeviceData(this.DataService.BeginReadRawDeviceData(address, byteCount, registerType, priority, null, null));
        }

        /// <summary>
        /// Stops taking the data service's changes and ends the subscriptions.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="FieldDeviceBase.Dispose()"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Detached before the base ends the subscriptions, so a late DataChanged cannot
                // reach a disposed subscription manager.
                this.dataService.DataChanged -= this.OnDataChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        #endregion
    }
}
