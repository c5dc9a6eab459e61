namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Gives the category, header and description texts of the device's alerts (each UIP has one).
    /// </summary>
    public interface IAlertInformationProvider
    {
        /// <summary>
        /// Gives the category of an alert: 0 none, 1 warning, 2 electronics temperature, 3 maintenance, 4 device failure.
        /// </summary>
        /// <param name="alertCode">The alert code (bit number in the alert summary).</param>
        /// <returns>The category.</returns>
        int ProvideAlertCategory(uint alertCode);

        /// <summary>
        /// Gives the category of the first active class of alerts in an alert summary.
        /// </summary>
        /// <param name="alertSummary">The alert summary bits.</param>
        /// <returns>The category (as <see cref="ProvideAlertCategory" />).</returns>
        int ProvideAlertSummaryStatus(uint alertSummary);

        /// <summary>
        /// Gives the header text of an alert.
        /// </summary>
        /// <param name="alertCode">The alert code.</param>
        /// <returns>The header text.</returns>
        string ProvideAlertHeader(int alertCode);

        /// <summary>
        /// Gives the description text of an alert.
        /// </summary>
        /// <param name="alertCode">The alert code.</param>
        /// <returns>The description text.</returns>
        string ProvideAlertDescription(int alertCode);

        /// <summary>
        /// Gives the header text of the detail (sub-alert) of an alert.
        /// </summary>
        /// <param name="alertCode">The alert code.</param>
        /// <param name="alertDetails">The alert detail bits.</param>
        /// <returns>The header text.</returns>
        string ProvideSubAlertHeader(int alertCode, uint alertDetails);

        /// <summary>
        /// Gives the description text of the detail (sub-alert) of an alert.
        /// </summary>
        /// <param name="alertCode">The alert code.</param>
        /// <param name="alertDetails">The alert detail bits.</param>
        /// <returns>The description text.</returns>
        string ProvideSubAlertDescription(int alertCode, uint alertDetails);
    }
}
