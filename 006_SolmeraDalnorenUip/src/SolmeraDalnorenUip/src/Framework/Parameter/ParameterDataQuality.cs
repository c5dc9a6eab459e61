namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The quality of a parameter value.
    /// </summary>
    public enum ParameterDataQuality
    {
        Uncertain,
        Good
    }
}
