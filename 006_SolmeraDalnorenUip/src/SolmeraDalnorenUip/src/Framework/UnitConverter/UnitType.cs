namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The physical quantity of a unit.
    /// </summary>
    public enum UnitType
    {
        Unknown,
        Length,
        Volume,
        Velocity,
        Temperature
    }
}
