namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The buttons of the disable safety mode setup, in the order the page shows them (their index in the
    /// button group).
    /// </summary>
    public enum DisableSafetyModeButtonState
    {
        /// <summary>
        /// Disable the safety mode.
        /// </summary>
        Yes = 0,

        /// <summary>
        /// Keep the safety mode.
        /// </summary>
        No = 1,
    }
}
