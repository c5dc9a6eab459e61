namespace Solmera.Dalnoren.UI.Pages
{
    using PdfSharp.Pdf;

    /// <summary>
    /// Represents a wrapper to PDF docuemnt creation, manages file and page creation.
    /// </summary>
    public class ReportDocument
    {
        /// <summary>
        /// PDF document object.
        /// </summary>
        private readonly PdfDocument doc;

        /// <summary>
        /// Current PDF page.
        /// </summary>
        private ReportPage currentPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDocument" /> type.
        /// </summary>
        /// <param name="title">Report title to include in the PDF information.</param>
        public ReportDocument(string title)
        {
            this.doc = new PdfDocument();
            // The title goes into the PDF document information, not onto any page.
            this.doc.Info.Title = title;
        }

        /// <summary>
        /// Gets the number of pages the report has.
        /// </summary>
        public int PageCount
        {
            get { return this.doc.PageCount; }
        }

        /// <summary>
        /// Add a new page to the report.
        /// </summary>
        /// <returns>Currently added page.</returns>
        public ReportPage AddPage()
        {
            // Each call replaces the current page reference, so only the latest page is kept by
            // this wrapper.
            this.currentPage = new ReportPage(this.doc);

            return this.currentPage;
        }

        /// <summary>
        /// Save the file.
        /// </summary>
        /// <param name="fileName">Report file path.</param>
        public void Save(string fileName)
        {
            // PdfSharp refuses to save a document with no pages, so at least one page must have
            // been added first.
            this.doc.Save(fileName);
        }
    }
}
