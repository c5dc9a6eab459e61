/*
 * Translates between numeric Fieldbus unit codes, the framework's unit categories and UIP unit
 * codes; the temperature converter is only handed on to the base class. A unit string can become a
 * code, and a code yields both its category and its exact UIP unit. The three overrides share no
 * state and can be called in any order.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    public class FieldbusUnitConverter : UnitConverterBase
    {
        public FieldbusUnitConverter(ITemperatureConverter temperatureConverter)
            : base(temperatureConverter)
        {
        }

        /// <summary>
        /// Maps just one string per category to its code: the metric unit for length, volume and
        /// velocity, plus Celsius. Matching is exact and case-sensitive, so "M", "mm" or a null
        /// string all fall through to 0.
        /// </summary>
        public override uint GetKnownProtocolUnitValue(string unit)
        {
            // 0 is the result for any string not listed, and no listed case yields 0, so a miss
            // can be told apart from a hit.
            uint retVal = 0;

            switch (unit)
            {
                case "m":
                    retVal = 1010;
                    break;
                case "m3":
                    retVal = 1034;
                    break;
                case "m/s":
                    retVal = 1061;
                    break;
                case "C":
                    retVal = 1001;
                    break;
            }

            // For example, "m/s" gives 1061, which GetProtocolUnitType files as Velocity and
            // ConvertProtocolUnitToUipUnit turns into MeterPerSecond.
            return retVal;
        }

        /// <summary>
        /// Handles the same set of codes as ConvertProtocolUnitToUipUnit, so any code with a known
        /// category also has a known UIP unit.
        /// </summary>
        public override UnitType GetProtocolUnitType(uint unit)
        {
            // Stays Unknown for any code outside the case lists, such as 1011, or 0 from a failed
            // GetKnownProtocolUnitValue lookup.
            var unitType = UnitType.Unknown;
            switch (unit)
            {
                case 1010: // =   "m"
                case 1012: //  =   "mm"
                case 1013: // =   "cm"
                case 1018: // =    "ft"
                case 1019: // =    "in"
                    unitType = UnitType.Length;
                    break;
                case 1034: // =   "m3"
                case 1038: // =    "feet3"
                case 1042: // =  "US gal"
                case 1043: // =  "IMG"
                case 1044: // =  "bbl liq"
                case 1048: // =   "L"
                case 1049: // =  "cf"
                case 1051: // =   "bbl (US, dry)"
                    unitType = UnitType.Volume;
                    break;
                case 1061: // =   "m/s"
                case 1063: // =   "cm/s"
                case 1066: // =  "ft/s"
                case 1067: // =  "in/s"
                case 1069: // = "mm/s"
                    unitType = UnitType.Velocity;
                    break;
                case 1001: // =    "C"
                case 1002: // =   "F"
                    unitType = UnitType.Temperature;
                    break;

            }

            return unitType;
        }

        /// <summary>
        /// Unlike GetProtocolUnitType, this keeps each unit apart: 1049 and 1038 share the Volume
        /// category but give different UIP codes, Feet3_2 and Feet3. Any code not listed returns
        /// UnitCode.Unknown.
        /// </summary>
        public override UnitCode ConvertProtocolUnitToUipUnit(uint protocolUnit)
        {
            // Returns UIP unit
            var unitCode = UnitCode.Unknown;
            switch (protocolUnit)
            {
                case 1018: //   “ft”
                    unitCode =  UnitCode.Feet;
                    break;
                case 1010: //  “m”
                    unitCode =  UnitCode.Meters;
                    break;
                case 1019://  “in”
                    unitCode =  UnitCode.Inches;
                    break;
                case 1012: // “mm”
                    unitCode =  UnitCode.Millimeters;
                    break;
                case 1013: // “cm”
                    unitCode =  UnitCode.Centimeters;
                    break;

                case 1048: // “L”
                    unitCode =  UnitCode.Liters;
                    break;
                case 1038: // “feet3”
                    unitCode =  UnitCode.Feet3;
                    break;
                case 1049: // “cf”
                    unitCode =  UnitCode.Feet3_2;
                    break;
                case 1034: // “m3”
                    unitCode =  UnitCode.Meter3;
                    break;
                case 1051: // “bbl”
                    unitCode =  UnitCode.Bbl;
                    break;
                case 1044: // “bbl_liq”
                    unitCode =  UnitCode.Bbl_liq;
                    break;
                case 1043: // “IMG”
                    unitCode =  UnitCode.IMG;
                    break;
                case 1042: // “USG”
                    unitCode =  UnitCode.USG;
                    break;

                case 1067: // “in_s”
                    unitCode =  UnitCode.InchPerSecond;
                    break;
                case 1061: // “m_s”
                    unitCode =  UnitCode.MeterPerSecond;
                    break;
                case 1066: //  “ft_s”
                    unitCode =  UnitCode.FeetPerSecond;
                    break;
                case 1069: // “mm_s”
                    unitCode =  UnitCode.MillimeterPerSecond;
                    break;
                case 1063: // “cm_s”
                    unitCode =  UnitCode.CentimeterPerSecond;
                    break;

                case 1001: // “C”
                    unitCode =  UnitCode.DegreeCelsius;
                    break;
                case 1002: // “F”
                    unitCode =  UnitCode.DegreeFahrenheit;
                    break;
            }

            return unitCode;
        }
    }
}
