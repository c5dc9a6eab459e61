namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A line of a summary page (the guided setup summary, a proof test result): a header or an item.
    /// </summary>
    public abstract class SummaryEntryBase
    {
    }

    /// <summary>
    /// A header line of a summary, above the items of a group.
    /// </summary>
    public class SummaryEntryHeader : SummaryEntryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryEntryHeader"/> class.
        /// </summary>
        /// <param name="header">The text of the header.</param>
        public SummaryEntryHeader(string header)
        {
            // The header is kept as given; a null header is not replaced by an empty text.
            this.Header = header;
        }

        /// <summary>
        /// Gets the text of the header.
        /// </summary>
        public string Header { get; }
    }

    /// <summary>
    /// An item line of a summary: a label, its value, and optionally details of the value.
    /// </summary>
    public class SummaryEntryItem : SummaryEntryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryEntryItem"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="value">The value as text.</param>
        public SummaryEntryItem(string label, string value)
            : this(label, value, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryEntryItem"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="value">The value as text.</param>
        /// <param name="detailsValue">The details of the value as text.</param>
        public SummaryEntryItem(string label, string value, string detailsValue)
        {
            // The two-argument constructor passes an empty details text, so DetailsValue is empty
            // rather than null when no details are given.
            this.Label = label;
            // Value is the only settable member, so a shown value can be updated in place after
            // the entry is built; label and details stay fixed.
            this.Value = value;
            this.DetailsValue = detailsValue;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// Gets or sets the value as text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the details of the value as text.
        /// </summary>
        public string DetailsValue { get; }
    }
}
