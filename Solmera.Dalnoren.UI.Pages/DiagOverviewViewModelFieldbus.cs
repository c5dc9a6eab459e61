namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Implementation of the Diagnostics Overview ViewModel for the Fieldbus devices.
    /// </summary>
    public class DiagOverviewViewModelFieldbus : DiagOverviewViewModelBase
    {
        /// <summary>
        /// Indicates whether this instance has already been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelFieldbus"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        internal DiagOverviewViewModelFieldbus(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Fieldbus hides the analog output section; the Hart view model makes it visible.
            this.AnalogOutputVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the mapping provider.
        /// </summary>
        /// <value>
        /// The mapping provider.
        /// </value>
        public override VariableMappingProvider MappingProvider
        {
            get
            {
                return base.MappingProvider;
            }

            internal set
            {
                // Runs only on a real change. A null provider is accepted and sets Variables to
                // null, without any padding of the list.
                if (this.MappingProvider != value)
                {
                    base.MappingProvider = value;
                    this.Variables = value?.Variables;
                }
            }
        }

        /// <summary>
        /// Called when the Tag parameter has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnTagParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling runs first. Only DisplayValue changes copy the tag text; other
            // property changes are ignored here.
            base.OnTagParameterChanged(sender, e);
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.Tag = this.TagParameter.DisplayValue;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }

            // Only the flag is kept here, with no handlers to remove. base.Dispose runs on every
            // call, including repeated ones.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the PV Range information.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            // After Dispose, the range keeps its last values.
            if (this.disposed)
            {
                return;
            }

            double high = 0;
            IParameterViewModel parameter = this.ReferenceHeightParameter;

            // Only a boxed float counts. Any other type, or null, leaves the top at 0. Example: a
            // reference height of 12.5f gives Range0 = 0 and Range100 = 12.5.
            if (parameter.ValidatedDisplayValueConverted is float floatValue)
            {
                high = floatValue;
            }

            this.Range0 = 0;
            this.Range100 = high;
        }
    }
}
