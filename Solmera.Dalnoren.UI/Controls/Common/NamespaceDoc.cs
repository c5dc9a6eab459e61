namespace Solmera.Dalnoren.UI.Controls.Common
{
    /// <summary>
    /// Namespace of the common control types. The pages' converters import it (<c>using Solmera.Dalnoren.UI.Controls.Common;</c>)
    /// for the parameter status types, which now live in <c>Solmera.Dalnoren.UI</c>; this class keeps the namespace in the assembly
    /// so that those imports resolve.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
