using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The navigation menu of the root page: its entries, and whether the optional entries are shown.
    /// </summary>
    public class NavigationMenu : ObservableObject, ILocalizable
    {
        private bool isOptionalShown;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationMenu"/> class.
        /// </summary>
        /// <param name="entries">The menu entries.</param>
        /// <param name="isOptionalShown">'True' if the optional entries are shown at start.</param>
        public NavigationMenu(IEnumerable<MenuEntryBase> entries, bool isOptionalShown)
        {
            // Null entries give an empty menu.
            this.MenuItems = new ObservableCollection<MenuEntryBase>(entries ?? Enumerable.Empty<MenuEntryBase>());
            this.isOptionalShown = isOptionalShown;
            // The field is set directly, which raises no PropertyChanged, so the visibility is
            // applied here once.
            this.ApplyOptionalVisibility();
            this.SwitchOptionalItemsVisibilityCommand = new RelayCommand<string>(s => this.SwitchOptionalItemsVisibility());
        }

        /// <summary>
        /// Gets the menu entries.
        /// </summary>
        public ObservableCollection<MenuEntryBase> MenuItems { get; }

        /// <summary>
        /// Gets a value indicating whether the optional entries are shown.
        /// </summary>
        public bool IsOptionalShown
        {
            get
            {
                return this.isOptionalShown;
            }

            private set
            {
                // The entries are updated only when the value actually changed.
                if (this.Set("IsOptionalShown", ref this.isOptionalShown, value))
                {
                    this.ApplyOptionalVisibility();
                }
            }
        }

        /// <summary>
        /// Gets the command that shows or hides the optional entries.
        /// </summary>
        public ICommand SwitchOptionalItemsVisibilityCommand { get; }

        /// <summary>
        /// Shows the optional entries if hidden, hides them if shown.
        /// </summary>
        public void SwitchOptionalItemsVisibility()
        {
            this.IsOptionalShown = !this.IsOptionalShown;
        }

        /// <summary>
        /// Gets the category entry of the given name, or null.
        /// </summary>
        /// <param name="name">The category name.</param>
        public CategoryMenuEntry FindCategory(string name)
        {
            // Names are compared exactly and case-sensitively, and the first match wins. Entries
            // that are not categories are never returned.
            return this.MenuItems.OfType<CategoryMenuEntry>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// Marks the entries that belong to the shown path: the entry whose path it is, or whose name
        /// names one of its elements (the category and the page).
        /// </summary>
        /// <param name="path">The navigation path shown.</param>
        public void Select(string path)
        {
            string[] elements = (path ?? string.Empty).Split('\\');
            foreach (MenuEntryBase entry in this.MenuItems)
            {
                if (entry is SeparatorMenuEntry)
                {
                    continue;
                }

                // Several entries can be selected at once: the one with the exact path and every
                // entry named by a path element. Entries without a name match only by path.
                entry.IsSelected = entry.Path == path
                    || (!string.IsNullOrEmpty(entry.Name) && elements.Contains(entry.Name));
            }
        }

        /// <summary>
        /// Translates the entries' texts.
        /// </summary>
        public void Translate()
        {
            foreach (MenuEntryBase entry in this.MenuItems)
            {
                entry.Translate();
            }
        }

        private void ApplyOptionalVisibility()
        {
            foreach (MenuEntryBase entry in this.MenuItems)
            {
                // Non-optional entries are always shown.
                entry.SetShown(!entry.IsOptional || this.isOptionalShown);
            }
        }
    }
}
