namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Defines local constants for the <see cref="R3408HartDevice"/> namespace.
    /// </summary>
    public static class Constants
    {
        #region Constants

        /// <summary>
        /// The default iniVer value for Hart devices.
        /// </summary>
        public static readonly string DefaultIniVersion = "1B0";

        #endregion
    }
}
