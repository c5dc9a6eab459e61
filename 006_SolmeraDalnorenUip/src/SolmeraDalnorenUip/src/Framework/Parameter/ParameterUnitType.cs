namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// How the unit of a parameter is given.
    /// </summary>
    public enum ParameterUnitType
    {
        Constant,
        Value,
        Enumerated,

        /// <summary>
        /// The unit follows a pair of unit parameters (device unit and presentation unit) chosen by the unit type of the value.
        /// </summary>
        UnitPair = 3
    }
}
