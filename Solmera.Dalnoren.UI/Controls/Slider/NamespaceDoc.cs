namespace Solmera.Dalnoren.UI.Controls.Slider
{
    /// <summary>
    /// Namespace of the slider controls. The analog output calibration page imports it
    /// (<c>using Solmera.Dalnoren.UI.Controls.Slider;</c>) but uses no type of it; this class keeps the namespace in the
    /// assembly so that the import resolves.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
