namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The buttons of the enable safety mode setup, in the order the page shows them (their index in the
    /// button group).
    /// </summary>
    public enum EnableSafetyModeButtonState
    {
        /// <summary>
        /// Enable the safety mode without a password.
        /// </summary>
        EnableSafetyNoPassword = 0,

        /// <summary>
        /// Enable the safety mode protected by a password.
        /// </summary>
        EnableSafetyWithPassword = 1,

        /// <summary>
        /// Do not enable the safety mode.
        /// </summary>
        DontEnableSafety = 2,
    }
}
