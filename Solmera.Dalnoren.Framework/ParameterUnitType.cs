namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// How the unit of a parameter is given.
    /// </summary>
    public enum ParameterUnitType
    {
        /// <summary>
        /// Constant is 0, so a unit type that was never set means a fixed unit. These take 0 to 2,
        /// and UnitPair is pinned to 3 just after, so a member inserted here would push Enumerated
        /// onto 3.
        /// </summary>
        Constant,
        Value,
        Enumerated,

        /// <summary>
        /// The unit follows a pair of unit parameters (device unit and presentation unit) chosen by the unit type of the value.
        /// </summary>
        UnitPair = 3,

        /// <summary>
        /// A device unit mapped to the presentation unit by the unit type of the value: same as <see cref="UnitPair"/>.
        /// </summary>
        DeviceWithMapping = UnitPair,

        /// <summary>
        /// A fixed unit text (or none): same as <see cref="Constant"/>.
        /// </summary>
        Static = Constant,

        /// <summary>
        /// The unit is the value of a unit parameter, shown as it is without conversion: same as <see cref="Value"/>.
        /// </summary>
        PresentationOnly = Value,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// A unit given by a device unit and a presentation unit parameter: same as <see cref="UnitPair"/>.
        /// </summary>
        DynamicIndexedUnit = UnitPair,

        /// <summary>
        /// A fixed unit text: same as <see cref="Constant"/>.
        /// </summary>
        EmbeddedString = Constant,

        /// <summary>
        /// A unit given by the text of a parameter: same as <see cref="Value"/>.
        /// </summary>
        StaticIndexedUnit = Value
    }
}
