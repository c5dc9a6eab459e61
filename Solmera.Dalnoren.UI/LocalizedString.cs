using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A text given by its key in the string table ("STR_..."): <see cref="Value"/> is the text of
    /// <see cref="Reference"/> in the current language.
    /// </summary>
    public class LocalizedString : ObservableObject, ILocalizable
    {
        private string reference;
        private string value;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedString"/> class.
        /// </summary>
        /// <param name="reference">The key of the text in the string table.</param>
        public LocalizedString(string reference)
        {
            // A null key becomes empty, so the key is never null; the setter does the same.
            this.reference = reference ?? string.Empty;
            // The constructor sets the text without a change notification; Lookup is virtual, so
            // an override runs here before the derived constructor body.
            this.value = this.Lookup();
        }

        /// <summary>
        /// Gets or sets the key of the text in the string table.
        /// </summary>
        public string Reference
        {
            get
            {
                return this.reference;
            }

            set
            {
                // The text is looked up again only when Set reports that the key changed.
                if (this.Set(nameof(this.Reference), ref this.reference, value ?? string.Empty))
                {
                    this.Translate();
                }
            }
        }

        /// <summary>
        /// Gets the text in the current language.
        /// </summary>
        public string Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gives the text of a localized string.
        /// </summary>
        /// <param name="localizedString">The localized string.</param>
        public static implicit operator string(LocalizedString localizedString)
        {
            // A null localized string converts to a null string, with no exception.
            return localizedString == null ? null : localizedString.Value;
        }

        /// <summary>
        /// Looks up the text of <see cref="Reference"/> again.
        /// </summary>
        public void Translate()
        {
            // Going through Set raises Value's change, so bindings follow a language change.
            this.Set(nameof(this.Value), ref this.value, this.Lookup());
        }

        /// <summary>
        /// Gives the text in the current language.
        /// </summary>
        /// <returns>The text.</returns>
        public override string ToString()
        {
            return this.Value;
        }

        /// <summary>
        /// Gives the text for <see cref="Reference"/>.
        /// </summary>
        /// <returns>The text.</returns>
        protected virtual string Lookup()
        {
            return ResourceManager.FindString(this.reference);
        }
    }
}
