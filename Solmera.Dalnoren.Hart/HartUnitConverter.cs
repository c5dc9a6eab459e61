using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// This class contains the unit conversion for the Hart Protocol. 
    /// </summary>
    public class HartUnitConverter : UnitConverterBase
    {
        public HartUnitConverter(ITemperatureConverter temperatureConverter)
            : base(temperatureConverter)
        { }

        /// <summary>
        /// Gets the known protocol unit value base on the string unit value.
        /// </summary>
        /// <param name="unit">The string unit to be converted.</param>
        /// <returns>uint - The protocol unit value uint.</returns>
        public override uint GetKnownProtocolUnitValue(string unit)
        {
            // Any other text, including null, gives 0. The match is case-sensitive, so "c" also
            // gives 0. Code 0 has no case in the other two methods, so it maps to Unknown there.
            uint protocolUnit = 0;

            switch (unit)
            {
                case "m": { protocolUnit = 45; } break;
                // Example: "m3" gives 43, which is typed Total and converts to M3.
                case "m3": { protocolUnit = 43; } break;
                case "m/s": { protocolUnit = 21; } break;
                // Example: "C" gives 32, which GetProtocolUnitType reports as Temperature and
                // ConvertProtocolUnitToUipUnit as DEG_C.
                case "C": { protocolUnit = 32; } break;
            }

            return protocolUnit;
        }

        /// <summary>
        /// Gets the protocol unit type based on the uint unit value.
        /// </summary>
        /// <param name="unit">The uint unit value to get the unit type for.</param>
        /// <returns>UnitType - The unit type for the given uint unit value.</returns>
        public override UnitType GetProtocolUnitType(uint unit)
        {
            // Codes without a case, including 0, stay Unknown.
            UnitType unitType = UnitType.Unknown;

            // The twenty codes typed here are the same twenty that ConvertProtocolUnitToUipUnit
            // maps, so every typed code also has a unit code. A new code needs a case in both
            // methods.
            switch (unit)
            {
                // temperature units
                case 32:
                case 33: 
                { 
                    unitType = UnitType.Temperature;
                } break;

                // flow units
                case 44:
                case 45:
                case 47:
                case 48:
                case 49:
                { 
                    unitType = UnitType.Flow;
                } break;

                // velocity units
                case 20:
                case 21: 
                case 114:
                case 115:
                case 120:
                { 
                    unitType = UnitType.Velocity;
                } break;

                // totals
                case 40:
                case 41:
                case 42:
                case 43:
                case 46:
                case 111:
                case 112:
                case 113:
                { 
                    unitType = UnitType.Total;
                } break;
            }

            return unitType;
        }

        /// <summary>
        /// Converts protocol unit to a UnitCode enum.
        /// </summary>
        /// <param name="protocolUnit">The uint unit value to convert to a UnitCode enum.</param>
        /// <returns>UnitCode - The UnitCode enum unit value parsed from the protocol unit.</returns>
        public override UnitCode ConvertProtocolUnitToUipUnit(uint protocolUnit)
        {
            // Unmapped codes return Unknown rather than throwing.
            UnitCode unitCode = UnitCode.Unknown;
            switch (protocolUnit)
            {
                // hart doesn't have an AFPM flow, so just return cubic ft/min...
                case 44: { unitCode = UnitCode.FT3_PER_MINUTE; } break;

                case 45: { unitCode = UnitCode.FT3_PER_HOUR; } break;
                case 47: { unitCode = UnitCode.FT3_PER_DAY; } break;
                case 48: { unitCode = UnitCode.M3_PER_HOUR; } break;
                case 49: { unitCode = UnitCode.M3_PER_DAY; } break;

                case 40: { unitCode = UnitCode.FT3; } break;
                case 41: { unitCode = UnitCode.FT3_LOWER; } break;
                case 42: { unitCode = UnitCode.FT3_HIGHER; } break;
                case 43: { unitCode = UnitCode.M3; } break;
                case 46: { unitCode = UnitCode.M3_LOWER; } break;
                case 111: { unitCode = UnitCode.M3_HIGHER; } break;
                case 112: { unitCode = UnitCode.BARREL; } break;
                case 113: { unitCode = UnitCode.BARREL_LOWER; } break;

                case 20: { unitCode = UnitCode.FPS; } break;
                case 21: { unitCode = UnitCode.MPS; } break;

                case 114: { unitCode = UnitCode.FPM; } break;
                case 115: { unitCode = UnitCode.MPM; } break;
                case 120: { unitCode = UnitCode.IN_H2O; } break;

                case 32: { unitCode = UnitCode.DEG_C; } break;
                case 33: { unitCode = UnitCode.DEG_F; } break;
            }

            return unitCode;
        }
    }
}
