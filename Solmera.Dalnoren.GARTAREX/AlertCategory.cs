namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

    /// <summary>
    /// The category of a GARTAREX alert, as <see cref="AlertInformationProvider"/> gives it: the values of
    /// <see cref="AlertCategories"/>, which the alert pages and the history timeline show.
    /// </summary>
    public enum AlertCategory
    {
        /// <summary>
        /// An alert without a known category.
        /// </summary>
        Unknown = AlertCategories.None,

        /// <summary>
        /// A warning.
        /// </summary>
        Warning = AlertCategories.Warning,

        /// <summary>
        /// An information.
        /// </summary>
        Information = AlertCategories.Information,

        /// <summary>
        /// An important alert.
        /// </summary>
        Important = AlertCategories.Important,

        /// <summary>
        /// A critical alert.
        /// </summary>
        Critical = AlertCategories.Critical
    }
}
