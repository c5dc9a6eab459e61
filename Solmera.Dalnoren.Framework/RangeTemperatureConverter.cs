using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Temperature unit converter implementation, based on UnitConversionFactors matrix.
    /// </summary>
    public class RangeTemperatureConverter : ITemperatureConverter
    {
        // Mapping between UnitCode enumeration and corresponding unit id in the conversion matrix.
        private readonly List<UnitCode> temperatureUnitsIndex = new List<UnitCode>()
		{
			UnitCode.Celsius,
			UnitCode.Fahrenheit,
			UnitCode.Kelvin
		};

        // Matrix is based on value in Celsius
        private double[,] temperatureUnitsMatrix = new double[,]{
                { 1.0, 0.5555555555555556, 1.0 },
                { 1.8, 1.0, 1.8 },
                { 1.0, 0.5555555555555556, 1.0 }
            };

        /// <seealso cref="ITemperatureConverter.ConvertTemperatureValue(double, UnitCode, UnitCode)"/>.
        public double ConvertTemperatureValue(double sourceValue, UnitCode sourceUnit, UnitCode destinationUnit)
        {
            // Units outside C, F and K, and NaN or infinity, come back unchanged.
            if (!this.temperatureUnitsIndex.Contains(sourceUnit))
            {
                return sourceValue;
            }

            if (!this.temperatureUnitsIndex.Contains(destinationUnit))
            {
                return sourceValue;
            }

            // do not convert NaN or infinity
            if ((double.IsNaN(sourceValue)) || (double.IsInfinity(sourceValue)))
            {
                return sourceValue;
            }

            double resultValue = sourceValue;

            List<UnitCode> unitsIndex = this.temperatureUnitsIndex;
            double[,] unitsMatrix = this.temperatureUnitsMatrix;
            int sourceIndex = unitsIndex.IndexOf(sourceUnit);
            int destinationIndex = unitsIndex.IndexOf(destinationUnit);

            // Both indices are always found here, since the Contains checks above return early
            // otherwise.
            if ((sourceIndex >= 0) && (destinationIndex >= 0))
            {
                // This only scales, with no offset: 10 C gives 1.8 * 10 = 18 F, and Kelvin scales
                // like Celsius. Rows are the destination unit, columns the source unit.
                resultValue = unitsMatrix[destinationIndex, sourceIndex] * sourceValue;
            }

            return resultValue;
        }
    }
}
