namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// An object whose texts come from the string table and are looked up again when the language changes.
    /// </summary>
    public interface ILocalizable
    {
        /// <summary>
        /// Looks up the object's texts again in the string table.
        /// </summary>
        void Translate();
    }
}
