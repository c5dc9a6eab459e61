/*
 * Maps between protocol unit values and UnitCode by treating a protocol value as a UnitCode number
 * directly. A value that names no UnitCode member becomes None or Unknown. The temperature
 * converter is only handed on to the base class.
 */
namespace Solmera.Dalnoren.Framework
{
	/// <summary>
	/// Protocol generic implementation of <see cref="UnitConverterBase"/>. Can be used for all protocols, but has limited scope.
	/// </summary>
    public class GenericUnitConverter : UnitConverterBase
    {
        public GenericUnitConverter(ITemperatureConverter temperatureConverter)
            : base(temperatureConverter)
        {            
        }

        /// <seealso cref="UnitConverterBase.GetKnownProtocolUnitValue(string)"/>
        public override uint GetKnownProtocolUnitValue(string unit)
        {
            // Zero is returned for any string not matched below. Matching is exact and
            // case-sensitive, so "M" yields 0.
            uint code = 0U;

            switch (unit)
            {
                case "m":
                    code = 41u;
                    break;
                case "m3":
                    code = 33u;
                    break;
                case "m/s":
                    code = 21u;
                    break;
                case "C":
                    code = 10u;
                    break;
            }

            return code;
        }

        /// <seealso cref="UnitConverterBase.GetProtocolUnitType(uint)"/>
        public override UnitType GetProtocolUnitType(uint unit)
        {
            UnitType type = UnitType.Unknown;
            // If the value names no UnitCode member, the result is Unknown and GetUipUnitType is
            // never called with it.
            if (System.Enum.IsDefined(typeof(UnitCode), (int)unit))
            {
                type = GetUipUnitType((UnitCode)unit);
            }
            return type;
        }

        /// <seealso cref="UnitConverterBase.ConvertProtocolUnitToUipUnit(uint)"/>
        public override UnitCode ConvertProtocolUnitToUipUnit(uint protocolUnit)
        {
            UnitCode code = UnitCode.None;

            // Only values that name a UnitCode member are cast. Any other value gives
            // UnitCode.None.
            if (System.Enum.IsDefined(typeof(UnitCode), (int)protocolUnit))
            {
                code = (UnitCode)protocolUnit;
            }

            return code;
        }
    }
}
