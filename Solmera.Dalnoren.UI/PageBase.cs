using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Base of all pages: name, label, parent page, life cycle (load, navigate, close) and property notification.
    /// </summary>
    public abstract class PageBase : ObservableObject, IPage
    {
        private bool isInitialized;
        private bool isLoaded;
        private bool isBackAvailable;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds this page, or null.</param>
        protected PageBase(UipUiTools uipTools, IPage parentPage)
        {
            this.UipTools = uipTools;
            this.ParentPage = parentPage;
            this.Label = new LocalizedString(string.Empty);
            // Lets derived pages react to their own changes by overriding OnPropertyChanged.
            // Dispose removes the handler.
            this.PropertyChanged += this.OnOwnPropertyChanged;
        }

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the localized title of the page.
        /// </summary>
        public LocalizedString Label { get; }

        /// <summary>
        /// Gets the page that holds this page, or null.
        /// </summary>
        public IPage ParentPage { get; }

        /// <summary>
        /// Gets the breadcrumbs the page wants shown instead of the navigation history; null by default.
        /// </summary>
        public virtual List<PathElement> BreadcrumbsLabels
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the page has been loaded once (and initialized).
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }

            private set
            {
                this.Set("IsInitialized", ref this.isInitialized, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the page is loaded (shown).
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return this.isLoaded;
            }

            private set
            {
                this.Set("IsLoaded", ref this.isLoaded, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user may navigate back from the page.
        /// </summary>
        public bool IsBackAvailable
        {
            get
            {
                return this.isBackAvailable;
            }

            private set
            {
                this.Set("IsBackAvailable", ref this.isBackAvailable, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the page has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Gets the UIP tools.
        /// </summary>
        public UipUiTools UipTools { get; }


        /// <summary>
        /// Loads the page (initializing it first if needed) and reads its values.
        /// </summary>
        public virtual void Init()
        {
            this.Load();
            this.RefreshValues(null);
        }

        /// <summary>
        /// Called when the page is about to be shown; initializes the page the first time.
        /// </summary>
        public virtual void Load()
        {
            // IsInitialized is set only after Initialize returns. If Initialize throws, the next
            // Load tries again.
            if (!this.IsInitialized)
            {
                this.Initialize();
                this.IsInitialized = true;
            }

            this.IsLoaded = true;
        }

        /// <summary>
        /// Called when the page is no longer shown.
        /// </summary>
        public virtual void Unload()
        {
            // IsInitialized stays set, so a page loaded again does not run Initialize again.
            this.IsLoaded = false;
        }

        /// <summary>
        /// Translates the page's texts into the current language.
        /// </summary>
        public virtual void Translate()
        {
            this.Label.Translate();
        }

        /// <summary>
        /// Called before the page is shown, with the path that starts with the page's own name.
        /// </summary>
        /// <param name="path">The path from this page's element on.</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        /// <param name="history">The navigation history.</param>
        public virtual void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Overrides must call this, or IsBackAvailable keeps its old value.
            this.IsBackAvailable = isBackAvailable;
        }

        /// <summary>
        /// Asks whether the page may be left for another page.
        /// </summary>
        public virtual bool CheckNavigateOutConfirmation()
        {
            return true;
        }

        /// <summary>
        /// Asks whether the page may be left by navigating back.
        /// </summary>
        public virtual bool CheckNavigateBackConfirmation()
        {
            // By default, leaving by back needs the same confirmation as leaving for another page.
            return this.CheckNavigateOutConfirmation();
        }

        /// <summary>
        /// Reads the page's values; a page without device values has nothing to read.
        /// </summary>
        /// <param name="operationCallback">Called when done, or null.</param>
        public virtual bool RefreshValues(Action operationCallback)
        {
            // Nothing is read, so the callback runs at once, on the calling thread.
            operationCallback?.Invoke();
            return true;
        }

        /// <summary>
        /// Reads the page's values from the device; a page without device values has nothing to read.
        /// </summary>
        /// <param name="operationCallback">Called when done, or null.</param>
        public virtual bool ForceRefreshValues(Action operationCallback)
        {
            return this.RefreshValues(operationCallback);
        }

        /// <summary>
        /// Closes the page: unloads and disposes it.
        /// </summary>
        /// <param name="silentMode">'True' to close without asking the user anything.</param>
        public virtual void Close(bool silentMode)
        {
            // Unload runs only for a loaded page. Closing twice is harmless, because Dispose does
            // nothing the second time.
            if (this.IsLoaded)
            {
                this.Unload();
            }

            this.Dispose();
        }

        /// <summary>
        /// Releases the page.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called once, on the first <see cref="Load"/>, after the constructors of the derived pages have run.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Releases the page's resources.
        /// </summary>
        /// <param name="disposing">'True' when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The handler is removed only on Dispose(), not on a finalizer path.
                this.PropertyChanged -= this.OnOwnPropertyChanged;
            }

            this.IsDisposed = true;
        }

        /// <summary>
        /// Sets a property's field and raises PropertyChanged if it changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="storage">The field of the property.</param>
        /// <param name="value">The new value.</param>
        /// <returns>'True' if the value changed.</returns>
        protected new bool Set<T>(string propertyName, ref T storage, T value)
        {
            // Hides the base Set, so the overloads below forward to one method.
            return base.Set(propertyName, ref storage, value);
        }

        /// <summary>
        /// Sets a property's field and raises PropertyChanged for the property the expression names (() => this.Property).
        /// </summary>
        /// <param name="propertyExpression">The property.</param>
        /// <param name="field">The field of the property.</param>
        /// <param name="value">The new value.</param>
        /// <returns>'True' if the value changed.</returns>
        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T value)
        {
            // A body that is not a member access gives a null property name.
            string propertyName = (propertyExpression?.Body as MemberExpression)?.Member.Name;
            return this.Set(propertyName, ref field, value);
        }

        /// <summary>
        /// Sets a property's field and raises PropertyChanged with the calling property's name if it changed.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the name of the property that calls this.
            return this.Set(propertyName, ref field, value);
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names (() => this.Property).
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Expressions that are not member accesses raise nothing.
            if (propertyExpression?.Body is MemberExpression member)
            {
                this.RaisePropertyChanged(member.Member.Name);
            }
        }

        /// <summary>
        /// Called after a property of the page changed.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        private void OnOwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }
    }
}
