using System;
using System.Collections.Generic;
using System.Reflection;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Base of the field devices: holds the device's parameters in a <see cref="FieldDeviceModel"/>, reads and
    /// writes them, and keeps the subscriptions to their values.
    /// </summary>
    /// <remarks>
    /// The reads and writes of this base answer from the model, as when the device is offline and a backup file
    /// is shown; the protocol devices override them to talk to the device over <see cref="Connection"/>.
    /// </remarks>
    public abstract class FieldDeviceBase : IFieldDevice, IFieldDeviceLoad, IDisposable
    {
        #region Fields

        private readonly SubscriptionManager subscriptionManager;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDeviceBase"/> class.
        /// </summary>
        /// <param name="deviceInformation">The type and revision of the device, or null until it is loaded.</param>
        /// <param name="connection">The connection to the device.</param>
        /// <param name="unitConverter">The converter of the device's units.</param>
        /// <param name="rangeUnitConverter">The converter of the units of range parameters.</param>
        /// <param name="options">The options of the device.</param>
        protected FieldDeviceBase(FieldDeviceInfo deviceInformation, IConnection connection, IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
        {
            this.Connection = connection;
            // The model is built before the subscription manager, which receives this device and
            // may reach the model through it.
            this.Model = new FieldDeviceModel(unitConverter, rangeUnitConverter, options);
            // May be null here; UpdateDeviceInformation sets it after a successful load.
            this.Model.DeviceInformation = deviceInformation;
            this.subscriptionManager = new SubscriptionManager(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type and revision of the device.
        /// </summary>
        public FieldDeviceInfo DeviceInformation
        {
            get { return this.Model.DeviceInformation; }
        }

        /// <summary>
        /// Gets the options of the device.
        /// </summary>
        public IFieldDeviceOptions Options
        {
            get { return this.Model.Options; }
        }

        /// <summary>
        /// Gets the model holding the device's parameters, relations and load state.
        /// </summary>
        public FieldDeviceModel Model { get; }

        /// <summary>
        /// Gets the connection to the device.
        /// </summary>
        public IConnection Connection { get; }

        /// <summary>
        /// Gets the converter of the device's units.
        /// </summary>
        public IUnitConverter UnitConverter
        {
            get { return this.Model.UnitConverter; }
        }

        /// <summary>
        /// Gets the converter of the units of range parameters.
        /// </summary>
        public IUnitConverter RangeUnitConverter
        {
            get { return this.Model.RangeUnitConverter; }
        }

        /// <summary>
        /// Gets or sets the folder of the device files on disk.
        /// </summary>
        public string ExternalDeviceLocation
        {
            get { return this.Model.ExternalDeviceLocation; }
            set { this.Model.ExternalDeviceLocation = value; }
        }

        /// <summary>
        /// Gets or sets the resource name prefix of the device files in the UIP assembly.
        /// </summary>
        public string InternalDeviceLocation
        {
            get { return this.Model.InternalDeviceLocation; }
            set { this.Model.InternalDeviceLocation = value; }
        }

        /// <summary>
        /// Gets the device's parameters by name.
        /// </summary>
        protected Dictionary<string, IParameter> Parameters
        {
            get { return this.Model.Parameters; }
        }

        #endregion

        #region Device information

        /// <summary>
        /// Loads the parameters and relations of the device from its device file (found by
        /// <see cref="DeviceInformationLoader"/>, external location first).
        /// </summary>
        /// <param name="deviceInformation">The type and revision of the device.</param>
        /// <param name="deviceFilesAssembly">The assembly holding the device files as resources.</param>
        public virtual void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // Unloading first keeps no parameters or relations of an earlier device when this load
            // fails.
            this.UnloadDeviceInfo();
            this.SetDeviceState(FieldDeviceState.Loading);

            // The loader fills the device through its IFieldDeviceLoad methods (AddParameter,
            // AddUnitRelation and so on), which pass everything on to the model.
            if (new DeviceInformationLoader(new GenericXmlFileLoader()).LoadDeviceInfo(deviceInformation, this, deviceFilesAssembly))
            {
                this.UpdateDeviceInformation(deviceInformation);
                this.SetDeviceState(FieldDeviceState.Ready);
            }
            else
            {
                Logger.Trace(TraceLevel.Error, "The device file of {0} could not be loaded.", deviceInformation);
                // Clears whatever the failed load had already added; UpdateDeviceInformation is
                // not called on this path.
                this.UnloadDeviceInfo();
            }
        }

        /// <summary>
        /// Removes all that was loaded.
        /// </summary>
        public virtual void UnloadDeviceInfo()
        {
            this.Model.Reset();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Gets a parameter by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <returns>The parameter, or null if the device has none of that name.</returns>
        public IParameter GetParameter(string name)
        {
            return this.Model.GetParameter(name);
        }

        /// <summary>
        /// Gets all parameters of the device by name.
        /// </summary>
        /// <returns>The parameters.</returns>
        public Dictionary<string, IParameter> GetAllParameters()
        {
            return this.Model.GetAllParameters();
        }

        /// <summary>
        /// Gets the presentation unit that belongs to a device unit: the parameter of the presentation unit
        /// relation that holds the device unit.
        /// </summary>
        /// <param name="deviceUnit">The device unit parameter (a parameter's <see cref="IParameterUnit.DeviceUnit"/>).</param>
        /// <returns>The presentation unit parameter, or null if the device unit has none.</returns>
        public IParameter GetPresentationUnit(IParameter deviceUnit)
        {
            // A parameter without a device unit passes null here, so null gives null instead of an
            // exception.
            if (deviceUnit == null)
            {
                return null;
            }

            // Every child of every relation is searched, and the first match in the dictionary's
            // enumeration order wins. A device unit listed in two relations gives whichever comes
            // first.
            foreach (PresentationUnitRelation relation in this.Model.PresentationUnitRelations.Values)
            {
                foreach (UnitRelation unitRelation in relation.Relations)
                {
                    // == on an interface compares references, so deviceUnit must be the instance
                    // the model holds, not another object with the same name.
                    if (unitRelation.Parent == deviceUnit)
                    {
                        return relation.PresentationUnit;
                    }
                }
            }

            return null;
        }

        /// <seealso cref="IFieldDeviceLoad.AddParameter"/>
        public void AddParameter(IParameterInfo info, IParameterValidation validation)
        {
            this.Model.AddParameter(info, validation);
        }

        /// <seealso cref="IFieldDeviceLoad.AddUnitRelation"/>
        public void AddUnitRelation(string name, List<string> childNames)
        {
            this.Model.AddUnitRelation(name, childNames);
        }

        /// <seealso cref="IFieldDeviceLoad.AddPresentationUnitRelation"/>
        public void AddPresentationUnitRelation(string name, List<string> childNames)
        {
            this.Model.AddPresentationUnitRelation(name, childNames);
        }

        /// <seealso cref="IFieldDeviceLoad.AddRefreshRelation"/>
        public void AddRefreshRelation(string name, List<string> childNames)
        {
            this.Model.AddRefreshRelation(name, childNames);
        }

        /// <seealso cref="IFieldDeviceLoad.AddForceRefreshRelation"/>
        public void AddForceRefreshRelation(string name, List<string> childNames)
        {
            this.Model.AddForceRefreshRelation(name, childNames);
        }

        /// <summary>
        /// Marks the values of the parameters as uncertain.
        /// </summary>
        /// <param name="parameters">The names of the parameters.</param>
        public void InvalidateParameters(List<string> parameters)
        {
            // Names the model does not know are skipped; a null list throws when enumerated.
            foreach (string name in parameters)
            {
                IParameter parameter = this.GetParameter(name);
                if (parameter != null)
                {
                    parameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Marks the values of all parameters as uncertain.
        /// </summary>
        public void InvalidateCache()
        {
            foreach (IParameter parameter in this.Model.Parameters.Values)
            {
                parameter.Value.Invalidate();
            }
        }

        #endregion

        #region Reading and writing

        /// <summary>
        /// Starts reading parameters. This base completes at once with the values the model holds.
        /// </summary>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <param name="callback">The method called when the read is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndReadParameters"/> gives its results.</returns>
        public virtual IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // Priority is not used by this base, which completes at once from the model.
            return DeviceDataService.ReadFromModel(this.Model, parameters, callback, asyncState);
        }

        /// <summary>
        /// Starts reading parameters without a callback; the values arrive in the parameters when the read is done.
        /// </summary>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <returns>The operation; <see cref="EndReadParameters"/> gives its results.</returns>
        public IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority = QueuePriority.Normal)
        {
            // Goes through the virtual overload, so a derived device's read is used.
            return this.BeginReadParameters(parameters, priority, null, null);
        }

        /// <summary>
        /// Waits for a read started by <see cref="BeginReadParameters(List{string}, QueuePriority, AsyncCallback, object)"/> and returns one result per parameter.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginReadParameters"/>.</param>
        /// <returns>The read results.</returns>
        public List<ReadResult> EndReadParameters(IAsyncResult asyncResult)
        {
            // Always ends through DeviceDataService, whatever BeginReadParameters a derived class
            // has. An override must return an operation that DeviceDataService.EndRead accepts.
            return DeviceDataService.EndRead(asyncResult);
        }

        /// <summary>
        /// Reads parameters and waits for the results.
        /// </summary>
        /// <param name="parameters">The names of the parameters to read.</param>
        /// <param name="priority">The priority of the read.</param>
        /// <returns>One result per parameter.</returns>
        public List<ReadResult> ReadParameters(List<string> parameters, QueuePriority priority = QueuePriority.Normal)
        {
            // Blocks until the read is complete; the virtual Begin call lets a derived device read
            // from the device.
            return this.EndReadParameters(this.BeginReadParameters(parameters, priority, null, null));
        }

        /// <summary>
        /// Starts writing parameters. This base stores the values in the model and completes at once.
        /// </summary>
        /// <param name="parameters">The names and values to write.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <param name="callback">The method called when the write is complete, or null.</param>
        /// <param name="asyncState">A user-provided object passed on to the operation.</param>
        /// <returns>The operation; <see cref="EndWriteParameters"/> gives its results.</returns>
        public virtual IAsyncResult BeginWriteParameters(List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // This base has no data service event, so the written values are handed to the
            // subscriptions through this callback.
            return DeviceDataService.WriteToModel(this.Model, parameters, callback, asyncState, this.ProcessSubscriptionDataChanges);
        }

        /// <summary>
        /// Waits for a write started by <see cref="BeginWriteParameters"/> and returns one result per parameter.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginWriteParameters"/>.</param>
        /// <returns>The write results.</returns>
        public List<WriteResult> EndWriteParameters(IAsyncResult asyncResult)
        {
            // As with reads, an override of BeginWriteParameters must return an operation
            // DeviceDataService.EndWrite accepts.
            return DeviceDataService.EndWrite(asyncResult);
        }

        /// <summary>
        /// Writes parameters and waits for the results.
        /// </summary>
        /// <param name="parameters">The names and values to write.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <returns>One result per parameter.</returns>
        public List<WriteResult> WriteParameters(List<WriteSpecifier> parameters, QueuePriority priority = QueuePriority.Normal)
        {
            // Blocks until the write is complete.
            return this.EndWriteParameters(this.BeginWriteParameters(parameters, priority, null, null));
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Subscribes to the values of parameters.
        /// </summary>
        /// <param name="parameters">The names of the parameters.</param>
        /// <param name="updateRate">The time in milliseconds after which a polled value is read again.</param>
        /// <param name="mode">Whether the values are polled or only reported when read by others.</param>
        /// <param name="callback">The method that receives the changed values, or null.</param>
        /// <returns>The identifier of the subscription.</returns>
        public SubscriptionId CreateSubscription(List<string> parameters, int updateRate = 5000, SubscriptionMode mode = SubscriptionMode.Poll, DataChangeCallback callback = null)
        {
            // Without arguments, the parameters are polled every 5000 ms and changes go to the
            // subscriptions only.
            return this.subscriptionManager.CreateSubscription(parameters, updateRate, mode, callback);
        }

        /// <summary>
        /// Ends a subscription.
        /// </summary>
        /// <param name="id">The identifier of the subscription.</param>
        public void DeleteSubscription(SubscriptionId id)
        {
            this.subscriptionManager.DeleteSubscription(id);
        }

        /// <summary>
        /// Suspends or resumes a subscription.
        /// </summary>
        /// <param name="id">The identifier of the subscription.</param>
        /// <param name="isEnabled">True to resume the subscription, false to suspend it.</param>
        public void SetSubscriptionState(SubscriptionId id, bool isEnabled)
        {
            Subscription subscription;
            // An unknown or already deleted id is ignored.
            if (this.subscriptionManager.TryGetSubscription(id, out subscription))
            {
                subscription.IsEnabled = isEnabled;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Ends the subscriptions.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The virtual call runs the most derived Dispose(bool) first, which then passes on to
            // this one.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Ends the subscriptions.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing; the subscription manager is disposed only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only on the Dispose() path; disposing false touches no other managed object.
                this.subscriptionManager.Dispose();
            }

            this.disposed = true;
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Passes the changes a data service reports (its DataChanged event) on to the subscriptions.
        /// </summary>
        /// <param name="sender">The data service.</param>
        /// <param name="e">The changed values.</param>
        protected void OnDataChanged(object sender, DataChangedEventArgs e)
        {
            // Data service changes take the same path as changes from a model write.
            this.ProcessSubscriptionDataChanges(e.Notifications);
        }

        /// <summary>
        /// Sets the load state of the device.
        /// </summary>
        /// <param name="state">The state.</param>
        protected void SetDeviceState(FieldDeviceState state)
        {
            this.Model.DeviceState = state;
        }

        /// <summary>
        /// Takes the type and revision of the device that was loaded.
        /// </summary>
        /// <param name="deviceInformation">The type and revision of the device.</param>
        protected void UpdateDeviceInformation(FieldDeviceInfo deviceInformation)
        {
            this.Model.DeviceInformation = deviceInformation;
        }

        /// <summary>
        /// Hands changed values on to the subscriptions.
        /// </summary>
        /// <param name="changes">The changed parameters with their new values.</param>
        protected void ProcessSubscriptionDataChanges(List<DataChangeNotification> changes)
        {
            this.subscriptionManager.ProcessDataChanges(changes);
        }

        /// <summary>
        /// Reads again the parameters that the written parameters name in their refresh relations.
        /// </summary>
        /// <param name="writeResults">The results of a write.</param>
        /// <param name="priority">The priority of the reads.</param>
        protected void ProcessRefreshRelations(List<WriteResult> writeResults, QueuePriority priority)
        {
            // The refresh children are invalidated before the reread, so their values stay
            // uncertain until it completes.
            List<string> names = DeviceDataService.InvalidateRefreshChildren(this.Model, writeResults, priority);
            // An empty list starts no read.
            if (names.Count > 0)
            {
                // The read is not awaited and its results are not collected here. The values
                // arrive in the parameters and, through the data service, at the subscriptions.
                this.BeginReadParameters(names, priority, null, null);
            }
        }

        /// <summary>
        /// Cancels an operation of this device.
        /// </summary>
        /// <param name="asyncResult">The operation.</param>
        protected void CancelOperation(IAsyncResult asyncResult)
        {
            // Cancelling goes to DeviceDataService for any operation, as with EndReadParameters
            // and EndWriteParameters.
            DeviceDataService.Cancel(asyncResult);
        }

        #endregion
    }
}
