/*
 * Declares conversions between numeric protocol unit codes and the UIP's UnitCode values, both for
 * unit kinds and for numbers, plus display masks looked up by unit text or code.
 */
namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Converts values between the device's protocol units and the UIP's units.
    /// </summary>
    public interface IUnitConverter
    {
        UnitType GetKnownUnitType(string unit);

        UnitType GetUipUnitType(UnitCode unit);

        uint GetKnownProtocolUnitValue(string unit);

        UnitType GetProtocolUnitType(uint unit);

        UnitCode ConvertProtocolUnitToUipUnit(uint protocolUnit);

        /// <summary>
        /// ConvertValueFromPresentationUnit below takes the same units in the reverse order.
        /// </summary>
        double ConvertValueToPresentationUnit(double deviceValue, uint protocolUnit, UnitCode presentationUnit);

        double ConvertValueFromPresentationUnit(double presentationValue, UnitCode presentationUnit, uint protocolUnit);

        double ConvertValue(double sourceValue, UnitCode sourceUnit, UnitCode destinationUnit);

        string GetUnitBasedDisplayMask(string unit);

        string GetUnitBasedDisplayMask(UnitCode unit);
    }
}
