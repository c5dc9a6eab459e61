namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The units of the UIP, numbered as the device's unit codes (see GenericUnitConverter).
    /// </summary>
    public enum UnitCode
    {
        None = 0,
        Unknown = 1,
        Celsius = 10,
        Fahrenheit = 11,
        Kelvin = 12,
        FootPerSecond = 20,
        MeterPerSecond = 21,
        InchPerSecond = 22,
        InchPerMinute = 23,
        MeterPerHour = 24,
        UsGallon = 30,
        Liter = 31,
        ImpGallon = 32,
        CubicMeter = 33,
        Barrel = 34,
        CubicYard = 35,
        CubicFoot = 36,
        CubicInch = 37,
        Foot = 40,
        Meter = 41,
        Inch = 42,
        Centimeter = 43,
        Millimeter = 44
    }
}
