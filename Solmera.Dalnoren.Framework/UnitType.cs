namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The physical quantity of a unit.
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// The order gives the numbers 0 to 6. None shares 0 with Unknown, so a default UnitType
        /// reads as Unknown.
        /// </summary>
        Unknown,
        Length,
        Volume,
        Velocity,
        Temperature,

        /// <summary>
        /// A volume per time.
        /// </summary>
        Flow,

        /// <summary>
        /// A totalized volume (HART total units). Not an alias of <see cref="Volume"/>: the names of the
        /// known unit parameters are made of the type's name ("VolumeUnit_m3").
        /// </summary>
        Total,

        /// <summary>
        /// No unit type (a value without a convertible unit): same as <see cref="Unknown"/>.
        /// </summary>
        None = Unknown
    }
}
