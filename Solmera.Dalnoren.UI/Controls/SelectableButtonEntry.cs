using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// One answer button of a <see cref="SelectableButtonsGroup" />: a label, the value the page receives when the
    /// user selects it, an optional icon, and the parameters that only apply when it is selected.
    /// </summary>
    public class SelectableButtonEntry : ObservableObject
    {
        /// <summary>
        /// The untranslated key or text is kept so that Translate can run again after a language
        /// change.
        /// </summary>
        private readonly string labelReference;
        private string label;
        private bool isSelected;
        private System.Windows.Size size = new System.Windows.Size(double.NaN, double.NaN);

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableButtonEntry" /> class.
        /// </summary>
        /// <param name="label">The resource key (STR_...) or the text of the label.</param>
        /// <param name="value">The value of the button.</param>
        public SelectableButtonEntry(string label, int value)
            : this(label, value, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableButtonEntry" /> class.
        /// </summary>
        /// <param name="label">The resource key (STR_...) or the text of the label.</param>
        /// <param name="value">The value of the button.</param>
        /// <param name="icon">The icon (image source string); null for none.</param>
        public SelectableButtonEntry(string label, int value, string icon)
            : this(label, value, icon, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableButtonEntry" /> class.
        /// </summary>
        /// <param name="label">The resource key (STR_...) or the text of the label.</param>
        /// <param name="value">The value of the button.</param>
        /// <param name="icon">The icon (image source string); null for none.</param>
        /// <param name="dependentParameters">The parameters the page shows only when this button is selected; null for none.</param>
        public SelectableButtonEntry(string label, int value, string icon, IList<IParameterViewModel> dependentParameters)
        {
            // A null label becomes an empty one, so Translate never calls StartsWith on null and
            // Label is "".
            this.labelReference = label ?? string.Empty;
            this.label = this.labelReference;
            this.Value = value;
            this.Icon = icon;
            // DependentParameters is never null, and the list passed in is kept by reference, so
            // later changes to it are seen.
            this.DependentParameters = dependentParameters ?? new List<IParameterViewModel>();
            // Translate runs here so that Label holds the translated text right after
            // construction.
            this.Translate();
        }

        /// <summary>
        /// Gets the (translated) label of the button.
        /// </summary>
        public string Label
        {
            get { return this.label; }
            private set { this.Set(nameof(this.Label), ref this.label, value); }
        }

        /// <summary>
        /// Gets the value of the button.
        /// </summary>
        public int Value { get; }

        /// <summary>
        /// Gets the icon (image source string), or null.
        /// </summary>
        public string Icon { get; }

        /// <summary>
        /// Gets or sets the size the view gives the icon of the button; width and height are NaN (the icon's
        /// own size) until a page sets them.
        /// </summary>
        public System.Windows.Size Size
        {
            get { return this.size; }
            set { this.Set(nameof(this.Size), ref this.size, value); }
        }

        /// <summary>
        /// Gets the parameters the page shows only when this button is selected.
        /// </summary>
        public IList<IParameterViewModel> DependentParameters { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the button is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            // This setter does not deselect the other entries; SelectableButtonsGroup.Select keeps
            // at most one entry selected.
            set { this.Set(nameof(this.IsSelected), ref this.isSelected, value); }
        }

        /// <summary>
        /// Translates the label into the current UI language.
        /// </summary>
        public void Translate()
        {
            // The prefix test is ordinal and case-sensitive: "str_X" is not looked up and is shown
            // as written.
            if (this.labelReference.StartsWith("STR_", System.StringComparison.Ordinal))
            {
                this.Label = ResourceManager.FindString(this.labelReference);
            }
            else
            {
                // Any label without the prefix is plain text and is shown unchanged in every
                // language.
                this.Label = this.labelReference;
            }
        }
    }
}
