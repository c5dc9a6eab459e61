/*
 * Converts values between units of length, volume, velocity and temperature, and chooses display
 * formats by unit. A device's protocol unit number is mapped to a UnitCode by the derived class;
 * ConvertValue then finds both units' type and either looks up a factor in the matching table or
 * hands temperature to the injected ITemperatureConverter. Values whose units differ in type, or
 * whose type or table position is unknown, come back unchanged. The tables are only read, so
 * conversions share no changing state.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public abstract class UnitConverterBase : IUnitConverter
    {
        private readonly ITemperatureConverter temperatureConverter;
        /// <summary>
        /// Gives each length unit's row and column in lengthUnitsMatrix, so this order must match
        /// the table's.
        /// </summary>
        private readonly UnitCode[] lengthUnitsIndex = { UnitCode.Foot, UnitCode.Meter, UnitCode.Inch, UnitCode.Centimeter, UnitCode.Millimeter };
        /// <summary>
        /// Entry [destination, source] is how many destination units make one source unit, so the
        /// diagonal is 1.0; meters to feet reads row 0, column 1, 3.280839895.
        /// </summary>
        private readonly double[,] lengthUnitsMatrix = {
            {                    1.0,        3.280839895,          0.083333333333,       0.03280839895,   0.003280839895},
            {                 0.3048,                1.0,                  0.0254,                0.01,           0.001},
            {                   12.0,        39.37007874,                     1.0,       0.3937007874,    0.03937007874},
            {                  30.48,              100.0,                    2.54,                1.0,             0.1},
            {                  304.8,             1000.0,                    25.4,               10.0,             1.0}};

        /// <summary>
        /// Row and column order of volumeUnitsMatrix; cubic meters to liters reads row 1, column 3,
        /// giving 1000.0.
        /// </summary>
        private readonly UnitCode[] volumeUnitsIndex = { UnitCode.UsGallon, UnitCode.Liter, UnitCode.ImpGallon, UnitCode.CubicMeter, UnitCode.Barrel, UnitCode.CubicYard, UnitCode.CubicFoot, UnitCode.CubicInch };
        private readonly double[,] volumeUnitsMatrix = {
        {                           1.0,             0.264172052,          1.2009499255,             264.1720524,           42.00000134,             201.974026,           7.4805194805,         0.004329004329},
        {                   3.785411784,                     1.0,               4.54609,                  1000.0,             158.9873,            764.554858,           28.316846592,            0.016387064},
        {                 0.8326741846,             0.2199692483,                   1.0,             219.9692483,           34.97231687,            168.1785573,           6.228835459,       0.0036046501499},
        {              0.003785411784,                     0.001,            0.00454609,                    1.0,            0.1589873,            0.764554858,         0.028316846592,         1.6387064e-05},
        {                0.0238095230,             0.0062898107704,         0.02859404127,              6.2898107704,                 1.0,             4.80890538,           0.1781076067,       0.00010307153164},
        {               0.00495113169,             0.00130795062,       0.0059460612343,              1.30795062,            0.2079475309,                    1.0,        0.037037037037,            2.14335e-05},
        {              0.1336805556,              0.035314666721,          0.160543653,            35.314666721,             5.6145835124,                     27.0,                    1.0,          0.0005787037037},
        {                      231.0,              61.023744095,          277.4194327,            61023.744095,              9702.0003095,                    46656.0,                 1728.0,                    1.0}};

        /// <summary>
        /// Row and column order of velocityUnitsMatrix; meters per second to meters per hour reads
        /// row 4, column 1, giving 3600.0.
        /// </summary>
        private readonly UnitCode[] velocityUnitsIndex = { UnitCode.FootPerSecond, UnitCode.MeterPerSecond, UnitCode.InchPerSecond, UnitCode.InchPerMinute, UnitCode.MeterPerHour };
        private readonly double[,] velocityUnitsMatrix = {
            {                     1.0,              3.280839895,           0.083333333333,            0.0013888888889,         0.00091134441528},
            {                  0.3048,                     1.0,                   0.0254,            0.00042333333333,          0.00027777777778},
            {                    12.0,              39.37007874,                      1.0,            0.016666666667,            0.010936132983},
            {                   720.0,            2362.2047244,                     60.0,                       1.0,               0.656167979},
            {                 1097.28,                   3600.0,                  91.44,                     1.524,                       1.0}};

        /// <summary>
        /// The temperature converter is used only by ConvertValue for UnitType.Temperature.
        /// </summary>
        public UnitConverterBase(ITemperatureConverter temperatureConverter)
        {
            this.temperatureConverter = temperatureConverter;
        }

        /// <summary>
        /// Recognizes only the four exact strings below, case-sensitively; any other text, null
        /// included, gives UnitType.Unknown.
        /// </summary>
        public UnitType GetKnownUnitType(string unit)
        {
            UnitType unitType = UnitType.Unknown;

            switch (unit)
            {
                case "m":
                    unitType = UnitType.Length;
                    break;

                case "m3":
                    unitType = UnitType.Volume;
                    break;

                case "m/s":
                    unitType = UnitType.Velocity;
                    break;

                case "C":
                    unitType = UnitType.Temperature;
                    break;
            }

            return unitType;
        }

        /// <summary>
        /// ConvertValue uses this grouping to choose a table; every length, volume and velocity
        /// code listed here also has a position in the matching index array.
        /// </summary>
        public UnitType GetUipUnitType(UnitCode unit)
        {
            UnitType unitType = UnitType.Unknown;

            switch (unit)
            {
                case UnitCode.Celsius:
                case UnitCode.Fahrenheit:
                case UnitCode.Kelvin:
                    unitType = UnitType.Temperature;
                    break;

                case UnitCode.FootPerSecond:
                case UnitCode.MeterPerSecond:
                case UnitCode.InchPerSecond:
                case UnitCode.InchPerMinute:
                case UnitCode.MeterPerHour:
                    unitType = UnitType.Velocity;
                    break;

                case UnitCode.UsGallon:
                case UnitCode.Liter:
                case UnitCode.ImpGallon:
                case UnitCode.CubicMeter:
                case UnitCode.Barrel:
                case UnitCode.CubicYard:
                case UnitCode.CubicFoot:
                case UnitCode.CubicInch:
                    unitType = UnitType.Volume;
                    break;

                case UnitCode.Foot:
                case UnitCode.Meter:
                case UnitCode.Inch:
                case UnitCode.Centimeter:
                case UnitCode.Millimeter:
                    unitType = UnitType.Length;
                    break;
            }

            return unitType;
        }

        public double ConvertValueToPresentationUnit(double deviceValue, uint protocolUnit, UnitCode presentationUnit)
        {
            // If the derived mapping yields a code GetUipUnitType does not know, ConvertValue
            // returns deviceValue unchanged.
            UnitCode sourceUnit = ConvertProtocolUnitToUipUnit(protocolUnit);
            return ConvertValue(deviceValue, sourceUnit, presentationUnit);
        }

        /// <summary>
        /// The reverse direction: the mapped protocol unit is the destination, turning a
        /// presentation value back into device units.
        /// </summary>
        public double ConvertValueFromPresentationUnit(double presentationValue, UnitCode presentationUnit, uint protocolUnit)
        {
            UnitCode destinationUnit = ConvertProtocolUnitToUipUnit(protocolUnit);
            return ConvertValue(presentationValue, presentationUnit, destinationUnit);
        }

        public abstract uint GetKnownProtocolUnitValue(string unit);

        public abstract UnitType GetProtocolUnitType(uint unit);

        public abstract UnitCode ConvertProtocolUnitToUipUnit(uint protocolUnit);

        public virtual double ConvertValue(double sourceValue, UnitCode sourceUnit, UnitCode destinationUnit)
        {
            UnitType sourceUnitType = GetUipUnitType(sourceUnit);
            UnitType destinationUnitType = GetUipUnitType(destinationUnit);
            // Converting between different kinds, such as meters to liters, or with an
            // unrecognized unit returns the input as it is rather than failing.
            if (destinationUnitType != sourceUnitType || sourceUnitType == UnitType.Unknown || destinationUnitType == UnitType.Unknown)
            {
                return sourceValue;
            }

            // Stops NaN and infinities before any table or the temperature converter sees them.
            if (double.IsNaN(sourceValue) || double.IsInfinity(sourceValue))
            {
                return sourceValue;
            }

            double destinationValue = sourceValue;
            UnitCode[] unitIndex = null;
            double[,] unitMatrix = null;
            switch (sourceUnitType)
            {
                case UnitType.Length:
                    unitIndex = lengthUnitsIndex;
                    unitMatrix = lengthUnitsMatrix;
                    break;

                case UnitType.Volume:
                    unitIndex = volumeUnitsIndex;
                    unitMatrix = volumeUnitsMatrix;
                    break;

                case UnitType.Velocity:
                    unitIndex = velocityUnitsIndex;
                    unitMatrix = velocityUnitsMatrix;
                    break;

                case UnitType.Temperature:
                    destinationValue =
                        temperatureConverter.ConvertTemperatureValue(sourceValue, sourceUnit, destinationUnit);
                    break;
            }

            // Set only for table-based kinds; temperature already produced its result above.
            if (unitIndex != null && unitMatrix != null)
            {
                int sourceUnitIndex = Array.IndexOf(unitIndex, sourceUnit);
                int destinationUnitIndex = Array.IndexOf(unitIndex, destinationUnit);
                if (sourceUnitIndex >= 0 && destinationUnitIndex >= 0)
                {
                    // Row is the destination, column the source: 2 m to ft gives
                    // lengthUnitsMatrix[0, 1] * 2 = 3.280839895 * 2 = 6.56167979.
                    destinationValue = unitMatrix[destinationUnitIndex, sourceUnitIndex] * sourceValue;
                }
            }

            return destinationValue;
        }

        /// <summary>
        /// Returns a standard fixed-point format with 0, 1 or 3 decimals, e.g. 12.3456 shown with
        /// "F1" is 12.3. The units listed from "m" to "na" share the default "F3" with every
        /// unrecognized unit.
        /// </summary>
        public virtual string GetUnitBasedDisplayMask(string unit)
        {
            var mask = "F3";
            switch (unit)
            {
                case "mV":
                case "ms":
                case "1/5s":
                    mask = "F0";
                    break;
                case "C":
                case "F":
                case "s":
                case "dB":
                case "%":
                case "Hz":
                    mask = "F1";
                    break;
                case "m":
                case "mA":
                case "m/s":
                case "V":
                case "m3":
                case "MHz":
                case "ppm":
                case "#":
                case "na":
                default:
                    break;
            }
            return mask;
        }

        /// <summary>
        /// Same choice by UnitCode, adding "F2" for inches; codes not listed, such as Meter or
        /// Foot, get "F3".
        /// </summary>
        public virtual string GetUnitBasedDisplayMask(UnitCode unit)
        {
            var mask = "F3";
            switch (unit)
            {
                case UnitCode.Liter:
                case UnitCode.CubicInch:
                case UnitCode.Millimeter:
                    mask = "F0";
                    break;
                case UnitCode.Celsius:
                case UnitCode.Fahrenheit:
                case UnitCode.Kelvin:
                case UnitCode.UsGallon:
                case UnitCode.ImpGallon:
                case UnitCode.Centimeter:
                    mask = "F1";
                    break;
                case UnitCode.Inch:
                    mask = "F2";
                    break;
            }
            return mask;
        }
    }
}
