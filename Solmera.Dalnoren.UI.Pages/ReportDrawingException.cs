namespace Solmera.Dalnoren.UI.Pages
{
    using System;

    /// <summary>
    /// Represents a reporting exception.
    /// </summary>
    public class ReportDrawingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDrawingException" /> type.
        /// </summary>
        public ReportDrawingException()
        {
        }
    }
}
