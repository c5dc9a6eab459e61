/*
 * Converts a temperature between Celsius, Fahrenheit and Kelvin with fixed offsets and the 1.8
 * scale factor, choosing the formula by a switch on the source unit and then on the destination
 * unit. Any pair not listed falls through and returns the input unchanged, which covers same-unit
 * pairs and units other than these three. NaN and infinite inputs are also returned as given.
 */
namespace Solmera.Dalnoren.Framework
{
	/// <summary>
	/// Implementation of <see cref="ITemperatureConverter"/> intended to be used with HART and Modbus Pelvato devices.
	/// </summary>
	public class CommonTemperatureConverter : ITemperatureConverter
    {
        /// <seealso cref="ITemperatureConverter.ConvertTemperatureValue(double, UnitCode, UnitCode)"/>.
		public double ConvertTemperatureValue(double sourceValue, UnitCode sourceUnit, UnitCode destinationUnit)
        {
            // Only conversions between C, F and K are considered
            if (double.IsNaN(sourceValue) || double.IsInfinity(sourceValue))
            {
                // Non-finite input is returned before either unit is looked at.
                return sourceValue;
            }

            // Starting from the source value makes every unmatched pair, such as Celsius to
            // Celsius, an identity conversion.
            double resultValue = sourceValue;
            switch (sourceUnit)
            {
                case UnitCode.Celsius:
                    switch (destinationUnit)
                    {
                        case UnitCode.Fahrenheit:
                            // Example: 100 C gives 100 × 1.8 + 32 = 212 F.
                            resultValue = (sourceValue * 1.8) + 32.0;
                            break;
                        case UnitCode.Kelvin:
                            resultValue = sourceValue + 273.15;
                            break;
                    }
                    break;
                case UnitCode.Fahrenheit:
                    switch (destinationUnit)
                    {
                        case UnitCode.Celsius:
                            resultValue = (sourceValue - 32.0) / 1.8;
                            break;
                        case UnitCode.Kelvin:
                            // Example: 212 F gives (212 − 32) / 1.8 + 273.15 = 373.15 K.
                            resultValue = ((sourceValue - 32.0) / 1.8) + 273.15;
                            break;
                    }
                    break;
                case UnitCode.Kelvin:
                    switch (destinationUnit)
                    {
                        case UnitCode.Celsius:
                            resultValue = sourceValue - 273.15;
                            break;
                        case UnitCode.Fahrenheit:
                            // Example: 273.15 K gives 0 × 1.8 + 32 = 32 F.
                            resultValue = ((sourceValue - 273.15) * 1.8) + 32.0;
                            break;
                    }
                    break;
            }
            return resultValue;
        }
    }
}
