namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A page without content: shown for the "Empty" menu entry and for paths the navigation does not know.
    /// </summary>
    public class EmptyViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The root page.</param>
        public EmptyViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The label holds a string table reference, so its text is looked up from the table
            // rather than fixed here.
            this.Label.Reference = "STR_EmptyPage";
        }

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name
        {
            get
            {
                // The internal name stays "Empty" whatever language the label is shown in.
                return "Empty";
            }
        }
    }
}
