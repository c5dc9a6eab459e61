using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Base of the pages that show device values: a parameter cache, the device subscriptions, sub pages,
    /// and the read (refresh) and write (apply changes) operations that run off the UI thread while the
    /// page's communication is locked.
    /// </summary>
    public abstract class DevicePageBase : PageBase
    {
        private readonly Dispatcher dispatcher;
        private readonly object communicationLock = new object();
        private IPage currentPage;
        private bool isCommunicationBusy;
        private bool hasStatusErrorRead;
        private bool hasStatusErrorWrite;

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds this page, or null.</param>
        protected DevicePageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // This is the dispatcher of the constructing thread. DispatchToUi posts callbacks back
            // to it, so the page must be built on the UI thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.Parameters = new ParameterCache(uipTools?.Device);
            this.Subscriptions = new List<SubscriptionId>();
            this.Pages = new ObservableCollection<IPage>();

            this.ApplyChangesCommand = new RelayCommand<string>(this.ApplyChangesCommandExecute, this.ApplyChangesCommandCanExecute);
            this.RefreshValuesCommand = new RelayCommand<string>(this.RefreshValuesCommandExecute, this.RefreshValuesCommandCanExecute);
            this.ForceRefreshValuesCommand = new RelayCommand<string>(this.ForceRefreshValuesCommandExecute, this.ForceRefreshValuesCommandCanExecute);
        }

        /// <summary>
        /// Gets the device parameters the page shows.
        /// </summary>
        public ParameterCache Parameters { get; }

        /// <summary>
        /// Gets the device subscriptions the page created; they run while the page is loaded.
        /// </summary>
        public List<SubscriptionId> Subscriptions { get; }

        /// <summary>
        /// Gets the sub pages (tabs, wizard pages) of the page.
        /// </summary>
        public ObservableCollection<IPage> Pages { get; }

        /// <summary>
        /// Gets or sets the sub page shown; setting it while the page is loaded unloads the old and loads the new one.
        /// </summary>
        public IPage CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            set
            {
                // Setting the same page again neither unloads nor reloads it.
                if (ReferenceEquals(this.currentPage, value))
                {
                    return;
                }

                IPage oldPage = this.currentPage;
                if (this.IsLoaded && oldPage != null)
                {
                    // The old page is unloaded before the new one is set, so its subscriptions
                    // stop before the new page's start.
                    oldPage.Unload();
                }

                this.CurrentPageInternal = value;

                if (this.IsLoaded && value != null)
                {
                    // A page translates what it has read (DiagAllParameters makes its parameters when it reads them)
                    value.Load();
                    PageBase page = value as PageBase;
                    // This returns false when the sub page already has an operation running; the
                    // page is then translated at once instead of after the read.
                    if (!value.RefreshValues(() =>
                    {
                        // The callback runs later on the UI thread, and by then the page may have
                        // been disposed.
                        if (page == null || !page.IsDisposed)
                        {
                            value.Translate();
                        }
                    }))
                    {
                        value.Translate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a read or write of the page is running.
        /// </summary>
        public bool IsCommunicationBusy
        {
            get
            {
                return this.isCommunicationBusy;
            }

            private set
            {
                this.Set("IsCommunicationBusy", ref this.isCommunicationBusy, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the last read of the page's parameters failed.
        /// </summary>
        public bool HasStatusErrorRead
        {
            get
            {
                return this.hasStatusErrorRead;
            }

            private set
            {
                this.Set("HasStatusErrorRead", ref this.hasStatusErrorRead, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the last write of the page's parameters failed.
        /// </summary>
        public virtual bool HasStatusErrorWrite
        {
            // There is no setter. ApplyChangesSync writes the field from the worker thread, and
            // ApplyChangesCallback raises the change on the UI thread.
            get
            {
                return this.hasStatusErrorWrite;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a parameter of the page has a read or write error.
        /// </summary>
        public bool HasStatusError
        {
            get
            {
                return this.CheckStatusError();
            }
        }

        /// <summary>
        /// Gets a value indicating whether an entered value of the page is invalid.
        /// </summary>
        public bool HasValidationError
        {
            get
            {
                return this.CheckValidationError();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user changed values that are not applied yet.
        /// </summary>
        public bool HasValuesUpdated
        {
            get
            {
                return this.CheckValuesUpdated();
            }
        }

        /// <summary>
        /// Gets the command that writes the changed values to the device.
        /// </summary>
        public ICommand ApplyChangesCommand { get; }

        /// <summary>
        /// Gets the command that reads the page's values.
        /// </summary>
        public ICommand RefreshValuesCommand { get; }

        /// <summary>
        /// Gets the command that reads the page's values from the device, bypassing the cache.
        /// </summary>
        public ICommand ForceRefreshValuesCommand { get; }

        /// <summary>
        /// Gets or sets the sub page shown without loading or unloading pages (for constructors and Navigate).
        /// </summary>
        protected IPage CurrentPageInternal
        {
            get
            {
                return this.currentPage;
            }

            set
            {
                this.Set("CurrentPage", ref this.currentPage, value);
            }
        }

        /// <summary>
        /// Loads the page: enables its parameters and subscriptions and loads the current sub page.
        /// </summary>
        public override void Load()
        {
            base.Load();

            this.Parameters.EnableParameters();
            this.SetSubscriptionsState(true);

            if (this.CurrentPage != null)
            {
                this.CurrentPage.Load();
            }
        }

        /// <summary>
        /// Unloads the page: stops its subscriptions and unloads the current sub page.
        /// </summary>
        public override void Unload()
        {
            if (this.CurrentPage != null)
            {
                this.CurrentPage.Unload();
            }

            this.SetSubscriptionsState(false);
            base.Unload();
        }

        /// <summary>
        /// Translates the page, its parameters and sub pages.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            this.Parameters.Translate();

            // This loops over a copy, so a page that changes Pages while it translates does not
            // break the loop.
            foreach (IPage page in this.Pages.ToList())
            {
                page.Translate();
            }
        }

        /// <summary>
        /// Reads the page's values off the UI thread; <see cref="RefreshValuesCallback"/> follows on the UI thread.
        /// </summary>
        /// <param name="operationCallback">Called on the UI thread when done, or null.</param>
        /// <returns>'False' if another operation of the page is running.</returns>
        public override bool RefreshValues(Action operationCallback)
        {
            return this.StartOperation(this.RefreshValuesSync, this.RefreshValuesCallback, operationCallback);
        }

        /// <summary>
        /// Reads the page's values from the device off the UI thread; <see cref="ForceRefreshValuesCallback"/> follows.
        /// </summary>
        /// <param name="operationCallback">Called on the UI thread when done, or null.</param>
        /// <returns>'False' if another operation of the page is running.</returns>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            return this.StartOperation(this.ForceRefreshValuesSync, this.ForceRefreshValuesCallback, operationCallback);
        }

        /// <summary>
        /// Writes the changed values off the UI thread; <see cref="ApplyChangesCallback"/> follows on the UI thread.
        /// </summary>
        /// <param name="operationCallback">Called on the UI thread when done, or null.</param>
        /// <returns>'False' if another operation of the page is running.</returns>
        public bool ApplyChanges(Action operationCallback)
        {
            return this.StartOperation(this.ApplyChangesSync, this.ApplyChangesCallback, operationCallback);
        }

        /// <summary>
        /// Checks whether a parameter of the page has the given error status.
        /// </summary>
        /// <param name="errorStatus">The error status looked for.</param>
        public virtual bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            return this.Parameters.CheckStatusError(errorStatus);
        }

        /// <summary>
        /// Asks the user what to do with unapplied changes before the page is left.
        /// </summary>
        /// <returns>'True' if the page may be left.</returns>
        public override bool CheckNavigateOutConfirmation()
        {
            // With no unapplied changes the page is left without asking.
            if (!this.CheckUnsavedChanges())
            {
                return true;
            }

            MessageResult result = this.UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString("STR_UnsavedChanges"),
                ResourceManager.FindString("STR_UnsavedChangesMsg"),
                string.Empty,
                MessageButtonPreset.YesNoCancel,
                MessageIcon.Question);

            switch (result)
            {
                case MessageResult.Yes:
                    // If a read or write is running, the page is not left. The write then runs on
                    // the calling thread, so its result decides at once.
                    if (!this.LockCommunication())
                    {
                        return false;
                    }

                    try
                    {
                        this.ApplyChangesSync(null);
                    }
                    finally
                    {
                        this.UnlockCommunication();
                    }

                    return !this.HasStatusErrorWrite;
                case MessageResult.No:
                    // "No" drops the changes of the page and its sub pages, then leaves.
                    this.DiscardChangesSync();
                    return true;
                // Cancel, or a dialog closed without a button, keeps the page.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Closes the sub pages and the page.
        /// </summary>
        /// <param name="silentMode">'True' to close without asking the user anything.</param>
        public override void Close(bool silentMode)
        {
            foreach (IPage page in this.Pages.ToList())
            {
                page.Close(silentMode);
            }

            // A current page that is also in Pages was closed above and is not closed twice.
            if (this.CurrentPage != null && !this.Pages.Contains(this.CurrentPage))
            {
                this.CurrentPage.Close(silentMode);
            }

            base.Close(silentMode);
        }

        /// <summary>
        /// Marks the page's communication as running; returns 'False' if it already was.
        /// </summary>
        protected bool LockCommunication()
        {
            // The test and the set share one lock, so two operations started at the same time
            // cannot both pass.
            lock (this.communicationLock)
            {
                if (this.IsCommunicationBusy)
                {
                    return false;
                }

                this.IsCommunicationBusy = true;
                return true;
            }
        }

        /// <summary>
        /// Marks the page's communication as finished.
        /// </summary>
        protected void UnlockCommunication()
        {
            lock (this.communicationLock)
            {
                this.IsCommunicationBusy = false;
            }
        }

        /// <summary>
        /// Reads the page's values (runs off the UI thread); calls <paramref name="operationCallback"/> at its end.
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected virtual void RefreshValuesSync(Action operationCallback)
        {
            this.Parameters.Refresh();
            // Sub pages are read after the page's own cache.
            this.RefreshSubPagesSync(false);
            this.HasStatusErrorRead = this.CheckStatusError();
            operationCallback?.Invoke();
        }

        /// <summary>
        /// Called on the UI thread after <see cref="RefreshValuesSync"/>.
        /// </summary>
        protected virtual void RefreshValuesCallback()
        {
            this.RaiseStateChanged();
        }

        /// <summary>
        /// Reads the page's values from the device (runs off the UI thread); calls <paramref name="operationCallback"/> at its end.
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected virtual void ForceRefreshValuesSync(Action operationCallback)
        {
            this.Parameters.ForceRefresh();
            this.RefreshSubPagesSync(true);
            this.HasStatusErrorRead = this.CheckStatusError();
            operationCallback?.Invoke();
        }

        /// <summary>
        /// Called on the UI thread after <see cref="ForceRefreshValuesSync"/>.
        /// </summary>
        protected virtual void ForceRefreshValuesCallback()
        {
            this.RaiseStateChanged();
        }

        /// <summary>
        /// Writes the changed values (runs off the UI thread); calls <paramref name="operationCallback"/> at its end.
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected virtual void ApplyChangesSync(Action operationCallback)
        {
            // This is set to true before writing. If ApplyChanges throws, the write counts as
            // failed and the callback does not discard the entered values.
            this.hasStatusErrorWrite = true;
            bool success = this.Parameters.ApplyChanges(false);
            // `&=` always evaluates its right side, so every sub page is written even after an
            // earlier failure.
            foreach (DevicePageBase page in this.Pages.OfType<DevicePageBase>().ToList())
            {
                success &= page.Parameters.ApplyChanges(false);
            }

            this.hasStatusErrorWrite = !success;
            operationCallback?.Invoke();
        }

        /// <summary>
        /// Called on the UI thread after <see cref="ApplyChangesSync"/>: shows the written values.
        /// </summary>
        protected virtual void ApplyChangesCallback()
        {
            // On failure the entered values are kept so the user can correct them or write again.
            if (!this.HasStatusErrorWrite)
            {
                this.Parameters.DiscardChanges();
            }

            // HasStatusErrorWrite has no setter, so its change is raised here on the UI thread.
            this.RaisePropertyChanged("HasStatusErrorWrite");
            this.RaiseStateChanged();
        }

        /// <summary>
        /// Drops the changed values and shows the device values again.
        /// </summary>
        protected virtual void DiscardChangesSync()
        {
            this.Parameters.DiscardChanges();
            foreach (DevicePageBase page in this.Pages.OfType<DevicePageBase>().ToList())
            {
                page.Parameters.DiscardChanges();
            }

            this.RaiseStateChanged();
        }

        /// <summary>
        /// Checks whether the user changed values of the page (or of its sub pages).
        /// </summary>
        protected virtual bool CheckValuesUpdated()
        {
            return this.HasParameterChanges();
        }

        /// <summary>
        /// Checks whether an entered value of the page is invalid.
        /// </summary>
        protected virtual bool CheckValidationError()
        {
            return this.Parameters.HasValidationError
                || this.Pages.OfType<DevicePageBase>().Any(p => p.Parameters.HasValidationError);
        }

        /// <summary>
        /// Checks whether a parameter of the page has a read or write error.
        /// </summary>
        protected virtual bool CheckStatusError()
        {
            return this.Parameters.HasStatusError;
        }

        /// <summary>
        /// Checks whether the page holds changes that would be lost when it is left: values the user changed in its
        /// parameters (or its sub pages'). A page's <see cref="CheckValuesUpdated"/> may also say that its command can
        /// be applied (WriteProtectionDisable always); a page with changes of its own overrides this method.
        /// </summary>
        protected virtual bool CheckUnsavedChanges()
        {
            return this.HasParameterChanges();
        }

        /// <summary>
        /// Checks whether the user changed values in the parameters of the page (or of its sub pages).
        /// </summary>
        private bool HasParameterChanges()
        {
            return this.Parameters.HasValuesUpdated
                || this.Pages.OfType<DevicePageBase>().Any(p => p.Parameters.HasValuesUpdated);
        }

        /// <summary>
        /// Runs when the apply command is invoked: writes the changed values.
        /// </summary>
        /// <param name="str">Command parameter (unused).</param>
        protected virtual void ApplyChangesCommandExecute(string str)
        {
            this.ApplyChanges(null);
        }

        /// <summary>
        /// Whether the apply command may run: values changed, all valid, no operation running, device writable.
        /// </summary>
        /// <param name="param">Command parameter (unused).</param>
        protected virtual bool ApplyChangesCommandCanExecute(object param)
        {
            // A missing device or missing options count as not write protected.
            return !this.IsCommunicationBusy
                && this.CheckValuesUpdated()
                && !this.CheckValidationError()
                && !(this.UipTools?.Device?.Options?.IsWriteProtected ?? false);
        }

        /// <summary>
        /// Runs when the refresh command is invoked: reads the page's values.
        /// </summary>
        /// <param name="str">Command parameter (unused).</param>
        protected virtual void RefreshValuesCommandExecute(string str)
        {
            this.RefreshValues(null);
        }

        /// <summary>
        /// Whether the refresh command may run.
        /// </summary>
        /// <param name="param">Command parameter (unused).</param>
        protected virtual bool RefreshValuesCommandCanExecute(object param)
        {
            return !this.IsCommunicationBusy;
        }

        /// <summary>
        /// Runs when the force refresh command is invoked: reads the page's values from the device.
        /// </summary>
        /// <param name="str">Command parameter (unused).</param>
        protected virtual void ForceRefreshValuesCommandExecute(string str)
        {
            this.ForceRefreshValues(null);
        }

        /// <summary>
        /// Whether the force refresh command may run.
        /// </summary>
        /// <param name="param">Command parameter (unused).</param>
        protected virtual bool ForceRefreshValuesCommandCanExecute(object param)
        {
            return !this.IsCommunicationBusy;
        }

        /// <summary>
        /// Runs an action on the UI thread of the page (at once when already there).
        /// </summary>
        /// <param name="action">The action.</param>
        protected void DispatchToUi(Action action)
        {
            if (action == null)
            {
                return;
            }

            // With no dispatcher, or on its own thread, the action runs at once. Otherwise it is
            // queued and runs after the caller returns.
            if (this.dispatcher == null || this.dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                this.dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }

        /// <summary>
        /// Releases the subscriptions, the parameters and the sub pages.
        /// </summary>
        /// <param name="disposing">'True' when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                FieldDeviceBase device = this.UipTools?.Device;
                foreach (SubscriptionId id in this.Subscriptions)
                {
                    // A failing delete is logged, and the remaining subscriptions, the parameters
                    // and the sub pages are still released.
                    try
                    {
                        device?.DeleteSubscription(id);
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(TraceLevel.Warning, "Deleting a subscription of page {0} failed: {1}", this.Name, ex.Message);
                    }
                }

                this.Subscriptions.Clear();
                this.Parameters.Dispose();

                foreach (IPage page in this.Pages.ToList())
                {
                    page.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private bool StartOperation(Action<Action> operation, Action callback, Action operationCallback)
        {
            if (!this.LockCommunication())
            {
                return false;
            }

            // `complete` can be called twice: by the operation, and again by the catch if the
            // operation throws after calling it. The exchange lets only the first call unlock and
            // dispatch.
            int completed = 0;
            Action complete = () =>
            {
                if (Interlocked.Exchange(ref completed, 1) != 0)
                {
                    return;
                }

                // The lock is released before the callbacks run, so a callback can start the next
                // operation.
                this.UnlockCommunication();
                this.DispatchToUi(() =>
                {
                    // A page disposed in the meantime skips its own callback, but the caller's
                    // callback still runs.
                    if (!this.IsDisposed)
                    {
                        callback();
                    }

                    // A page that passes its own callback again has it run once
                    if (!Equals(operationCallback, callback))
                    {
                        operationCallback?.Invoke();
                    }
                });
            };

            // The operation runs on the thread pool, so true is returned before it finishes.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    operation(complete);
                }
                catch (Exception ex)
                {
                    // Finish the operation anyway, so that the page's callback (which hides the progress) runs.
                    Logger.Trace(TraceLevel.Error, "Operation of page {0} failed: {1}", this.Name, ex);
                    complete();
                }
            });

            return true;
        }

        private void RefreshSubPagesSync(bool force)
        {
            foreach (DevicePageBase page in this.Pages.OfType<DevicePageBase>().ToList())
            {
                // A sub page that shares the parent's cache was already read with it and is not
                // read twice.
                if (!ReferenceEquals(page.Parameters, this.Parameters))
                {
                    if (force)
                    {
                        page.Parameters.ForceRefresh();
                    }
                    else
                    {
                        page.Parameters.Refresh();
                    }
                }
            }
        }

        private void SetSubscriptionsState(bool isEnabled)
        {
            FieldDeviceBase device = this.UipTools?.Device;
            // Without a device the subscriptions are left as they are.
            if (device == null)
            {
                return;
            }

            foreach (SubscriptionId id in this.Subscriptions)
            {
                device.SetSubscriptionState(id, isEnabled);
            }
        }

        /// <summary>
        /// These properties are computed and have no backing field, so their change is raised by
        /// hand after each operation.
        /// </summary>
        private void RaiseStateChanged()
        {
            this.RaisePropertyChanged("HasValuesUpdated");
            this.RaisePropertyChanged("HasValidationError");
            this.RaisePropertyChanged("HasStatusError");
        }
    }
}
