namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// The master address bit of a hart address.
    /// </summary>
    public enum MasterAddress : byte
    {
        /// <summary>
        /// Byte values match the master address bit of the address.
        /// </summary>
        Secondary = 0,
        Primary = 1
    }
}
