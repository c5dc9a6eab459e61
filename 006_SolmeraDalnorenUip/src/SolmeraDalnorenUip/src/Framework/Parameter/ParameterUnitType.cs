namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// How the unit of a parameter is given.
    /// </summary>
    public enum ParameterUnitType
    {
        Constant,
        Value,
        Enumerated
    }
}
