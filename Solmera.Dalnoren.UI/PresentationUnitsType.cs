namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Which presentation units changed (<see cref="UiPresentationUnits.Update"/>).
    /// </summary>
    public enum PresentationUnitsType
    {
        /// <summary>
        /// All presentation units may have changed.
        /// </summary>
        AllChanged = 0
    }
}
