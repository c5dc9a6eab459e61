using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The parameters a page shows, by name, each as a view model: reads them from the device, polls those
    /// handled as polled, writes the values the user changed, and tells whether any has a changed value, a
    /// validation error or a device error. A page disables its cache while another operation refreshes it.
    /// </summary>
    public class ParameterCache : ILocalizable, IDisposable
    {
        /// <summary>
        /// The time in milliseconds after which a polled parameter is read again.
        /// </summary>
        private const int PollingRate = 1000;

        /// <summary>
        /// Null when the IFieldDevice constructor gets a device that is not a FieldDeviceBase.
        /// Every device call below checks for that. Such a cache then never reads, writes or polls,
        /// and AddParameter(name) gives only InvalidName parameters.
        /// </summary>
        private readonly FieldDeviceBase device;
        /// <summary>
        /// Only the view models this cache created. Dispose releases just these; view models added
        /// ready-made (for example shared from another cache) stay with whoever made them.
        /// </summary>
        private readonly HashSet<IParameterViewModel> owned = new HashSet<IParameterViewModel>();
        private readonly object syncRoot = new object();
        /// <summary>
        /// One subscription covers all polled device parameters. It is null while there is none,
        /// and it is rebuilt whenever a polled parameter is added.
        /// </summary>
        private SubscriptionId pollingSubscription;
        /// <summary>
        /// The cache starts enabled. A subscription created while disabled starts paused, so the
        /// disabled state holds.
        /// </summary>
        private bool isEnabled = true;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterCache"/> class.
        /// </summary>
        /// <param name="device">The device whose parameters the cache holds.</param>
        public ParameterCache(FieldDeviceBase device)
        {
            this.device = device;
            this.Parameters = new Dictionary<string, IParameterViewModel>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterCache"/> class for a device known by its interface
        /// (the device of the framework's UIP tools): the devices of the UIPs are <see cref="FieldDeviceBase"/>s.
        /// </summary>
        /// <param name="device">The device whose parameters the cache holds.</param>
        public ParameterCache(IFieldDevice device)
            : this(device as FieldDeviceBase)
        {
        }

        /// <summary>
        /// Gets the parameter view models by parameter name.
        /// </summary>
        public Dictionary<string, IParameterViewModel> Parameters { get; }

        /// <summary>
        /// Gets the number of parameters.
        /// </summary>
        public int Count
        {
            get { return this.Parameters.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the user changed the value of any parameter.
        /// </summary>
        public bool HasValuesUpdated
        {
            get { return this.Parameters.Values.Any(p => p.DisplayValueUpdated); }
        }

        /// <summary>
        /// Gets a value indicating whether the entered value of any parameter is not valid.
        /// </summary>
        public bool HasValidationError
        {
            get { return this.Parameters.Values.Any(p => p.ErrorStatus.Validation.IsSet); }
        }

        /// <summary>
        /// Gets a value indicating whether any device parameter could not be read or written.
        /// </summary>
        public bool HasStatusError
        {
            get
            {
                // Local parameters are never read, so their error status is left out.
                return this.Parameters.Values.Any(p => !IsLocal(p) && !p.CheckStatusError(ParameterErrorStatus.NoError));
            }
        }

        /// <summary>
        /// Gets the view model of a parameter, or null if the cache does not hold it.
        /// </summary>
        /// <param name="paramName">The name of the parameter.</param>
        /// <returns>The view model.</returns>
        public IParameterViewModel this[string paramName]
        {
            get
            {
                IParameterViewModel parameter = null;
                // A null name gives null instead of the exception Dictionary throws for a null
                // key.
                if (paramName != null)
                {
                    this.Parameters.TryGetValue(paramName, out parameter);
                }

                return parameter;
            }
        }

        /// <summary>
        /// Adds the device parameter of that name (a parameter already held is kept as it is). A name the
        /// device does not know gives a parameter whose error status is <see cref="ParameterErrorStatus.InvalidName"/>.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="handling">How the page treats it.</param>
        /// <returns>Its view model.</returns>
        public IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.Normal)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // A name already held keeps its view model, and the handling given here is ignored.
            IParameterViewModel existing = this[name];
            if (existing != null)
            {
                return existing;
            }

            // An unknown name, or no device, still gives a bindable placeholder. Its read status
            // InvalidName makes HasStatusError report it, and its Undefined type gives an
            // UndefinedParameterViewModel.
            IParameter parameter = this.device != null ? this.device.GetParameter(name) : null;
            if (parameter == null)
            {
                parameter = ParameterFactory.Create(
                    new ParameterInfo(name, ParameterClass.Device, ParameterType.Undefined, 0),
                    new ValueParameterValidation<object>(null, null, null));
                var result = new ReadResult(name);
                result.SetResult(null, ReadStatus.InvalidName, DateTime.Now);
                parameter.Value.SetDeviceValue(result);
            }

            return this.AddParameter(parameter, handling);
        }

        /// <summary>
        /// Adds the device parameter of that name with its handling given as the bits of
        /// <see cref="ParameterHandling"/> (1 is <see cref="ParameterHandling.Read"/>).
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="handling">How the page treats it, as the bits of <see cref="ParameterHandling"/>.</param>
        /// <returns>Its view model.</returns>
        public IParameterViewModel AddParameter(string name, int handling)
        {
            // The bits are taken as they are, e.g. 5 is Read | Poll.
            return this.AddParameter(name, (ParameterHandling)handling);
        }

        /// <summary>
        /// Adds a parameter (a device parameter or a local one) with the view model of its type.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="handling">How the page treats it.</param>
        /// <returns>Its view model.</returns>
        public IParameterViewModel AddParameter(IParameter parameter, ParameterHandling handling = ParameterHandling.Normal)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The first view model of a name wins. Only AddParameter(IParameterViewModel) replaces
            // one.
            IParameterViewModel existing = this[parameter.Info.Name];
            if (existing != null)
            {
                return existing;
            }

            IParameterViewModel viewModel = this.CreateViewModel(parameter, handling);
            // Recorded before it goes into the dictionary, so Dispose releases it even if adding
            // fails.
            this.owned.Add(viewModel);
            return this.AddParameter(viewModel);
        }

        /// <summary>
        /// Adds a parameter view model made by the page (it replaces one of the same name).
        /// </summary>
        /// <param name="parameter">The view model.</param>
        /// <returns>The view model.</returns>
        public IParameterViewModel AddParameter(IParameterViewModel parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The name is read from the device parameter, so the key always matches
            // DeviceParameter.Info.Name.
            this.Parameters[parameter.DeviceParameter.Info.Name] = parameter;
            // The subscription lists every polled name, so it is rebuilt as a whole. Adding a
            // local or unpolled parameter leaves it as it is.
            if ((GetHandling(parameter) & ParameterHandling.Poll) != 0 && !IsLocal(parameter))
            {
                this.UpdatePolling();
            }

            return parameter;
        }

        /// <summary>
        /// Adds the view models another cache holds, shared with it.
        /// </summary>
        /// <param name="parameters">The view models.</param>
        public void AddParameters(IEnumerable<IParameterViewModel> parameters)
        {
            if (parameters == null)
            {
                return;
            }

            // Null entries are skipped, so a list with gaps can be passed as it is.
            foreach (IParameterViewModel parameter in parameters.Where(p => p != null))
            {
                this.AddParameter(parameter);
            }
        }

        /// <summary>
        /// Tells whether any parameter's value has the given error status.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>True if one has.</returns>
        public bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            // Local parameters never count, whatever their value's error status.
            return this.Parameters.Values.Any(p => !IsLocal(p) && p.CheckStatusError(errorStatus));
        }

        /// <summary>
        /// Reads the device parameters handled as read that have no value yet or are read on each refresh,
        /// and shows the values.
        /// </summary>
        public void Refresh()
        {
            // Parameters read once keep their device value. Those with none yet, those read on
            // each access and the polled ones are read again.
            this.Read(p => p.DeviceValue == null
                || (GetHandling(p) & (ParameterHandling.ReadNewEachAccess | ParameterHandling.Poll)) != 0);
        }

        /// <summary>
        /// Reads all device parameters handled as read again, whatever the device values held, and shows them.
        /// </summary>
        public void ForceRefresh()
        {
            if (!this.isEnabled || this.device == null)
            {
                return;
            }

            // Every readable name is invalidated before the read, not after, so the read that
            // follows covers all of them.
            List<string> names = this.ReadableNames(p => true);
            if (names.Count > 0)
            {
                this.device.InvalidateParameters(names);
            }

            this.Read(p => true);
        }

        /// <summary>
        /// Writes the values the user changed (all valid values when forced): device parameters to the device,
        /// local ones into their parameters.
        /// </summary>
        /// <param name="forceApply">True to write every writable valid value, changed or not.</param>
        /// <returns>True if all values were written.</returns>
        public bool ApplyChanges(bool forceApply)
        {
            // A disabled cache writes nothing and still reports success.
            if (!this.isEnabled)
            {
                return true;
            }

            var writes = new List<WriteSpecifier>();
            // A copy, so handlers run by writing local values cannot break the loop by changing
            // the dictionary.
            foreach (IParameterViewModel parameter in this.Parameters.Values.ToList())
            {
                ParameterHandling handling = GetHandling(parameter);
                // A local parameter is always writable. A device parameter needs Write without
                // DisplayOnly, so ReadOnly (Read | DisplayOnly) is skipped while WriteOnly is
                // written.
                bool writable = IsLocal(parameter)
                    || ((handling & ParameterHandling.Write) != 0 && (handling & ParameterHandling.DisplayOnly) == 0);
                object value = parameter.ValidatedDisplayValueConverted;
                // Empty or invalid entries are never written, even when forced.
                if (!writable || value == null || parameter.ErrorStatus.Validation.IsSet)
                {
                    continue;
                }

                if (!forceApply && !parameter.DisplayValueUpdated)
                {
                    continue;
                }

                if (IsLocal(parameter))
                {
                    // Local values are written at once, one by one. Device values go to the device
                    // in a single batch below.
                    parameter.DeviceParameter.Value.SetDeviceValue(value);
                }
                else
                {
                    writes.Add(new WriteSpecifier(parameter.DeviceParameter.Info.Name, value));
                }
            }

            if (writes.Count == 0 || this.device == null)
            {
                return true;
            }

            List<WriteResult> results = this.device.WriteParameters(writes);
            // Success needs one Completed result per write. A null or short result list counts as
            // a failure. Local values written above stay written either way.
            return results != null && results.Count == writes.Count && results.All(r => r.Status == WriteStatus.Completed);
        }

        /// <summary>
        /// Drops what the user entered: every parameter shows its device value again.
        /// </summary>
        public void DiscardChanges()
        {
            // RefreshValue drops each entry, so every parameter shows its device value again.
            foreach (IParameterViewModel parameter in this.Parameters.Values.ToList())
            {
                parameter.RefreshValue();
            }
        }

        /// <summary>
        /// Stops the cache: no reading, polling or writing until <see cref="EnableParameters"/>.
        /// </summary>
        public void DisableParameters()
        {
            // The subscription is only paused, not deleted, so EnableParameters can resume it.
            this.isEnabled = false;
            this.SetPollingState(false);
        }

        /// <summary>
        /// Resumes the cache after <see cref="DisableParameters"/>.
        /// </summary>
        public void EnableParameters()
        {
            this.isEnabled = true;
            this.SetPollingState(true);
        }

        /// <summary>
        /// Looks up the texts of all parameters again.
        /// </summary>
        public void Translate()
        {
            foreach (IParameterViewModel parameter in this.Parameters.Values.ToList())
            {
                parameter.Translate();
            }
        }

        /// <summary>
        /// Ends the polling and releases the view models the cache made.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Ends the polling and releases the view models the cache made.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.DeletePolling();
                // Shared view models are not disposed here. The dictionary keeps all of them for
                // reading.
                foreach (IParameterViewModel parameter in this.owned)
                {
                    parameter.Dispose();
                }

                // The view models stay readable: a page may read its values after it navigated away (and was closed)
                this.owned.Clear();
            }

            this.disposed = true;
        }

        private static ParameterHandling GetHandling(IParameterViewModel parameter)
        {
            // A view model not derived from ParameterViewModelBase counts as Normal (Read |
            // Write).
            var known = parameter as ParameterViewModelBase;
            return known != null ? known.Handling : ParameterHandling.Normal;
        }

        private static bool IsLocal(IParameterViewModel parameter)
        {
            var known = parameter as ParameterViewModelBase;
            // Without the handling bits, the parameter class alone decides.
            return known != null
                ? known.IsLocal
                : parameter.DeviceParameter.Info.ParameterClass == ParameterClass.Local;
        }

        private IParameterViewModel CreateViewModel(IParameter parameter, ParameterHandling handling)
        {
            // The three ASCII encodings share one view model. Any other type, including Undefined,
            // gets the undefined view model.
            switch (parameter.Info.ParameterType)
            {
                case ParameterType.Float:
                    // With no device there is no converter, and device unit codes are then taken
                    // as they are.
                    IUnitConverter converter = this.device != null ? this.device.UnitConverter : null;
                    return new FloatParameterViewModel(parameter, this.FindPresentationUnit(parameter), handling, converter);
                case ParameterType.UnsignedInteger:
                    return new UnsignedIntegerParameterViewModel(parameter, handling);
                case ParameterType.Enumerated:
                    return new EnumeratedParameterViewModel(parameter, handling);
                case ParameterType.Bitfield:
                    return new BitfieldParameterViewModel(parameter, handling);
                case ParameterType.Date:
                    return new DateParameterViewModel(parameter, handling);
                case ParameterType.Ascii:
                case ParameterType.PackedAscii:
                case ParameterType.ReverseAscii:
                    return new AsciiParameterViewModel(parameter, handling);
                default:
                    return new UndefinedParameterViewModel(parameter, handling);
            }
        }

        /// <summary>
        /// Finds the presentation unit of a parameter: the one whose presentation unit relation holds the
        /// parameter's device unit.
        /// </summary>
        private IParameter FindPresentationUnit(IParameter parameter)
        {
            // A parameter without a unit parameter has no presentation unit.
            IParameter deviceUnit = parameter.Unit.DeviceUnit;
            if (deviceUnit == null || this.device == null)
            {
                return null;
            }

            foreach (PresentationUnitRelation relation in this.device.Model.PresentationUnitRelations.Values)
            {
                // Parents are compared by reference. The first relation found wins.
                if (relation.Relations.Any(r => r.Parent == deviceUnit))
                {
                    return relation.PresentationUnit;
                }
            }

            return null;
        }

        private List<string> ReadableNames(Func<IParameterViewModel, bool> filter)
        {
            // A parameter without the Read bit (e.g. WriteOnly) is never read, and local ones
            // never.
            return this.Parameters.Values
                .Where(p => !IsLocal(p) && (GetHandling(p) & ParameterHandling.Read) != 0 && filter(p))
                .Select(p => p.DeviceParameter.Info.Name)
                .Distinct()
                .ToList();
        }

        private void Read(Func<IParameterViewModel, bool> filter)
        {
            // A disabled cache, or one without a device, reads nothing.
            if (!this.isEnabled || this.device == null)
            {
                return;
            }

            List<string> names = this.ReadableNames(filter);
            if (names.Count > 0)
            {
                // The device stores the values read in its parameters; the view models follow them.
                this.device.ReadParameters(names);
            }
        }

        private void UpdatePolling()
        {
            if (this.device == null)
            {
                return;
            }

            // The lock keeps the delete and the create together against SetPollingState and
            // DeletePolling on other threads.
            lock (this.syncRoot)
            {
                this.DeletePolling();
                List<string> names = this.Parameters.Values
                    .Where(p => !IsLocal(p) && (GetHandling(p) & ParameterHandling.Poll) != 0)
                    .Select(p => p.DeviceParameter.Info.Name)
                    .Distinct()
                    .ToList();
                if (names.Count > 0)
                {
                    this.pollingSubscription = this.device.CreateSubscription(names, PollingRate, SubscriptionMode.Poll);
                    // A parameter added while disabled must not start polling before
                    // EnableParameters.
                    if (!this.isEnabled)
                    {
                        this.device.SetSubscriptionState(this.pollingSubscription, false);
                    }
                }
            }
        }

        private void SetPollingState(bool enabled)
        {
            lock (this.syncRoot)
            {
                // Without a subscription this does nothing, so enabling or disabling before any
                // polled parameter is fine.
                if (this.pollingSubscription != null && this.device != null)
                {
                    this.device.SetSubscriptionState(this.pollingSubscription, enabled);
                }
            }
        }

        private void DeletePolling()
        {
            lock (this.syncRoot)
            {
                if (this.pollingSubscription != null && this.device != null)
                {
                    this.device.DeleteSubscription(this.pollingSubscription);
                }

                // Cleared even without a device, so later calls skip the deleted subscription.
                this.pollingSubscription = null;
            }
        }
    }
}
