using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// An entry of the navigation menu.
    /// </summary>
    public abstract class MenuEntryBase : ObservableObject, ILocalizable
    {
        /// <summary>
        /// Both flags start true, so a new entry is displayed until it is made unavailable or
        /// hidden as optional.
        /// </summary>
        private bool isVisible = true;
        private bool isShown = true;
        private bool isSelected;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuEntryBase"/> class.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <param name="labelReference">The resource key of the entry's text.</param>
        /// <param name="path">The navigation path the entry opens.</param>
        /// <param name="isOptional">'True' if the entry is shown only while the optional items are shown.</param>
        protected MenuEntryBase(string name, string labelReference, string path, bool isOptional)
        {
            // A null name or path becomes empty; a null label key is handled by LocalizedString.
            this.Name = name ?? string.Empty;
            this.Label = new LocalizedString(labelReference);
            this.Path = path ?? string.Empty;
            this.IsOptional = isOptional;
        }

        /// <summary>
        /// Gets the name of the entry.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the entry's text.
        /// </summary>
        public LocalizedString Label { get; }

        /// <summary>
        /// Gets the navigation path the entry opens.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets a value indicating whether the entry belongs to the optional ("more options") items.
        /// </summary>
        public bool IsOptional { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the UIP offers the entry at all.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                // IsDisplayed depends on this flag, so a real change raises it as well; setting
                // the same value raises nothing.
                if (this.Set("IsVisible", ref this.isVisible, value))
                {
                    this.RaisePropertyChanged("IsDisplayed");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the entry is displayed: offered, and not a hidden optional item.
        /// </summary>
        public bool IsDisplayed
        {
            get
            {
                // Both flags are needed: an offered optional entry is not displayed while the
                // optional items are hidden.
                return this.isVisible && this.isShown;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the entry belongs to the page shown.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.Set("IsSelected", ref this.isSelected, value);
            }
        }

        /// <summary>
        /// Translates the entry's text.
        /// </summary>
        public virtual void Translate()
        {
            // Derived entries may override this to translate further texts; the label is
            // translated here.
            this.Label.Translate();
        }

        /// <summary>
        /// Shows or hides the entry as an optional item.
        /// </summary>
        /// <param name="isShown">'True' to show it.</param>
        internal void SetShown(bool isShown)
        {
            // As with IsVisible, IsDisplayed is raised only when the flag really changes.
            if (this.Set("IsShown", ref this.isShown, isShown))
            {
                this.RaisePropertyChanged("IsDisplayed");
            }
        }
    }
}
