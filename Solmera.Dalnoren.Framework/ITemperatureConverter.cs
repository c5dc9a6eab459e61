namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Converts temperature values between units.
    /// </summary>
    public interface ITemperatureConverter
    {
        /// <summary>
        /// The units are passed beside the value. Temperature units differ by an offset as well as
        /// a factor.
        /// </summary>
        double ConvertTemperatureValue(double sourceValue, UnitCode sourceUnit, UnitCode destinationUnit);
    }
}
