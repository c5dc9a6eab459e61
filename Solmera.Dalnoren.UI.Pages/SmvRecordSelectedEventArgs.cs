using System;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// This class defines data provided on record selected in SMV record page.
    /// </summary>
    public class SmvRecordSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SmvRecordSelectedEventArgs"/> class.
        /// </summary>
        /// <param name="recordId">Id of selected record.</param>
        public SmvRecordSelectedEventArgs(uint recordId)
        {
            // Set only here. A uint ID cannot be negative, and 0 is accepted as an ordinary ID.
            this.RecordId = recordId;
        }

        /// <summary>
        /// Gets the selected record ID.
        /// </summary>
        public uint RecordId { get; }
    }
}
