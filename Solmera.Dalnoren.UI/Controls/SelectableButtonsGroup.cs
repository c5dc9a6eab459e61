using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// A group of answer buttons of which one at most is selected (the big option buttons of the wizard pages).
    /// </summary>
    public class SelectableButtonsGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableButtonsGroup" /> class.
        /// </summary>
        /// <param name="entries">The buttons, in display order.</param>
        public SelectableButtonsGroup(IEnumerable<SelectableButtonEntry> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException(nameof(entries));
            }

            // The entries are enumerated once and copied, so later changes to the source sequence
            // are not seen. Null entries must not be passed, because Select and Translate use each
            // item.
            this.Items = new ObservableCollection<SelectableButtonEntry>(entries);
        }

        /// <summary>
        /// Gets the buttons, in display order.
        /// </summary>
        public ObservableCollection<SelectableButtonEntry> Items { get; }

        /// <summary>
        /// Selects the button with the given value and deselects all others (no button is selected when none has it).
        /// </summary>
        /// <param name="value">The value of the button to select.</param>
        public void Select(int value)
        {
            foreach (var item in this.Items)
            {
                // Every item is assigned a value, so earlier selections are cleared. At most one
                // entry ends up selected only when the values are unique; duplicates would all be
                // selected.
                item.IsSelected = item.Value == value;
            }
        }

        /// <summary>
        /// Translates the labels of all buttons.
        /// </summary>
        public void Translate()
        {
            foreach (var item in this.Items)
            {
                item.Translate();
            }
        }
    }
}
