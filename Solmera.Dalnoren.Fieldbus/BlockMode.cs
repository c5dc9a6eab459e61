namespace Solmera.Dalnoren.Fieldbus
{
    public enum BlockMode : uint
    {
        Auto = 8,
        OutOfService = 128,

        /// <summary>
        /// Out of service (same as <see cref="OutOfService"/>; name of the GARTAREX Fieldbus UIP (012)).
        /// </summary>
        Oos = OutOfService
    }
}
