/*
 * Checks GenericUnitConverter, built on a CommonTemperatureConverter, and the two temperature
 * converters against known conversions. Values convert from a numeric device unit code to a
 * UnitCode presentation unit and back. A presentation unit of another unit type, or an unknown
 * device code, leaves the value unchanged, and NaN passes through. Temperature values convert with
 * the scale offset, while RangeTemperatureConverter converts spans by the factor alone. Display
 * masks choose the number of decimals from a unit given as text or as a UnitCode.
 */
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class UnitConverterTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test case, so each case gets its own
        /// converter.
        /// </summary>
        private readonly GenericUnitConverter converter = new GenericUnitConverter(new CommonTemperatureConverter());

        [Theory]
        [InlineData(10.0, 41u, UnitCode.Foot, 32.80839895)]          // length m -> ft
        [InlineData(2.0, 33u, UnitCode.Liter, 2000.0)]               // volume m3 -> l
        [InlineData(1.0, 21u, UnitCode.MeterPerHour, 3600.0)]        // velocity m/s -> m/h
        [InlineData(100.0, 10u, UnitCode.Fahrenheit, 212.0)]         // temperature C -> F
        [InlineData(3.0, 41u, UnitCode.Liter, 3.0)]                  // other unit type: unchanged
        [InlineData(3.0, 99u, UnitCode.Meter, 3.0)]                  // unknown device unit: unchanged
        [InlineData(double.NaN, 41u, UnitCode.Foot, double.NaN)]
        public void DeviceValueIsConvertedToThePresentationUnit(double value, uint deviceUnit, UnitCode presentation, double expected)
        {
            // Precision 6 compares to six decimal places: 10 m times 3.280839895 ft per metre
            // gives 32.80839895.
            Assert.Equal(expected, converter.ConvertValueToPresentationUnit(value, deviceUnit, presentation), 6);
        }

        [Theory]
        [InlineData(UnitCode.Celsius, UnitCode.Fahrenheit, 100.0, 212.0)]
        [InlineData(UnitCode.Celsius, UnitCode.Kelvin, 0.0, 273.15)]
        [InlineData(UnitCode.Fahrenheit, UnitCode.Celsius, 212.0, 100.0)]
        [InlineData(UnitCode.Fahrenheit, UnitCode.Kelvin, 32.0, 273.15)]
        [InlineData(UnitCode.Kelvin, UnitCode.Celsius, 273.15, 0.0)]
        [InlineData(UnitCode.Kelvin, UnitCode.Fahrenheit, 373.15, 212.0)]
        [InlineData(UnitCode.Celsius, UnitCode.Celsius, 21.5, 21.5)]
        [InlineData(UnitCode.Celsius, UnitCode.Fahrenheit, double.PositiveInfinity, double.PositiveInfinity)]
        public void TemperatureValueIsConvertedWithOffset(UnitCode from, UnitCode to, double value, double expected)
        {
            // With the offset, 32 °F becomes 0 °C, which is 273.15 K.
            Assert.Equal(expected, new CommonTemperatureConverter().ConvertTemperatureValue(value, from, to), 6);
        }

        [Theory]
        [InlineData(UnitCode.Celsius, UnitCode.Fahrenheit, 10.0, 18.0)]
        [InlineData(UnitCode.Fahrenheit, UnitCode.Kelvin, 18.0, 10.0)]
        [InlineData(UnitCode.Meter, UnitCode.Fahrenheit, 10.0, 10.0)]
        [InlineData(UnitCode.Celsius, UnitCode.Meter, 10.0, 10.0)]
        [InlineData(UnitCode.Celsius, UnitCode.Fahrenheit, double.NaN, double.NaN)]
        public void TemperatureRangeIsConvertedByFactorOnly(UnitCode from, UnitCode to, double span, double expected)
        {
            // A span has no offset: 10 °C wide is 10 × 1.8 = 18 °F wide, and 18 °F is 18 / 1.8 =
            // 10 K. A pair that is not two temperatures leaves the span as it is.
            Assert.Equal(expected, new RangeTemperatureConverter().ConvertTemperatureValue(span, from, to), 6);
        }

        [Fact]
        public void PresentationValueIsConvertedBackToTheDeviceUnit()
        {
            // 39.37007874 inches is 1 metre, so converting back to device code 41 gives 1.0.
            Assert.Equal(1.0, converter.ConvertValueFromPresentationUnit(39.37007874, UnitCode.Inch, 41u), 6);
        }

        [Fact]
        public void DisplayMaskFollowsTheUnit()
        {
            // The text forms follow the same pattern as the UnitCode forms below: mV and mm get no
            // decimals, C and K get one, and m gets three.
            Assert.Equal("F0", converter.GetUnitBasedDisplayMask("mV"));
            Assert.Equal("F1", converter.GetUnitBasedDisplayMask("C"));
            Assert.Equal("F3", converter.GetUnitBasedDisplayMask("m"));
            Assert.Equal("F0", converter.GetUnitBasedDisplayMask(UnitCode.Millimeter));
            Assert.Equal("F1", converter.GetUnitBasedDisplayMask(UnitCode.Kelvin));
            // Inches get two decimals, one fewer than metres.
            Assert.Equal("F2", converter.GetUnitBasedDisplayMask(UnitCode.Inch));
            Assert.Equal("F3", converter.GetUnitBasedDisplayMask(UnitCode.Meter));
        }
    }
}
