namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A register of a backup file (.RMBAK): its name and value.
    /// </summary>
    public class BackupItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackupItem"/> class.
        /// </summary>
        /// <param name="name">The name of the register.</param>
        /// <param name="text">The value as the file holds it.</param>
        /// <param name="value">The value as the device holds it, or null if the text is no value of the register.</param>
        public BackupItem(string name, string text, object value)
        {
            // Text is kept even when Value is null, so a register the device cannot take still
            // carries the text the file held.
            this.Name = name;
            this.Text = text;
            this.Value = value;
        }

        /// <summary>
        /// Gets the name of the register.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the value as the file holds it.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets the value in the type of the device's parameter (float, uint, string, date), or null when the
        /// device has no such parameter or the text is no value of it.
        /// </summary>
        public object Value { get; }
    }
}
