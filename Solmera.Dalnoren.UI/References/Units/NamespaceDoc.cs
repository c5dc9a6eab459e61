namespace Solmera.Dalnoren.UI.References.Units
{
    /// <summary>
    /// Namespace of the unit references. The GARTAREX HART navigation imports it
    /// (<c>using Solmera.Dalnoren.UI.References.Units;</c>) but uses no type of it; this class keeps the namespace in the
    /// assembly so that the import resolves.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
