namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The units of the UIP, numbered as the device's unit codes (see GenericUnitConverter).
    /// </summary>
    public enum UnitCode
    {
        /// <summary>
        /// Values are the device's unit codes and must not be renumbered. Each decade groups one
        /// quantity: temperatures from 10, velocities from 20, volumes from 30, lengths from 40.
        /// None (0) is the default of an unset field.
        /// </summary>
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
        Millimeter = 44,

        // Names of the HART unit converter (HartUnitConverter). Where the unit is one of the above, the name is
        // an alias; the other units get numbers from 1000 on, outside the device's unit codes, so that
        // GenericUnitConverter takes no device code for them.
        DEG_C = Celsius,
        DEG_F = Fahrenheit,
        FPS = FootPerSecond,
        MPS = MeterPerSecond,
        M3 = CubicMeter,
        FT3 = CubicFoot,
        BARREL = Barrel,

        /// <summary>
        /// Foot per minute.
        /// </summary>
        FPM = 1000,

        /// <summary>
        /// Meter per minute.
        /// </summary>
        MPM = 1001,

        /// <summary>
        /// Cubic foot per minute.
        /// </summary>
        FT3_PER_MINUTE = 1010,

        /// <summary>
        /// Cubic foot per hour.
        /// </summary>
        FT3_PER_HOUR = 1011,

        /// <summary>
        /// Cubic foot per day.
        /// </summary>
        FT3_PER_DAY = 1012,

        /// <summary>
        /// Cubic meter per hour.
        /// </summary>
        M3_PER_HOUR = 1013,

        /// <summary>
        /// Cubic meter per day.
        /// </summary>
        M3_PER_DAY = 1014,

        /// <summary>
        /// Cubic foot total, lower scale (a total unit of HART; its scale factor is not given).
        /// </summary>
        FT3_LOWER = 1020,

        /// <summary>
        /// Cubic foot total, higher scale (a total unit of HART; its scale factor is not given).
        /// </summary>
        FT3_HIGHER = 1021,

        /// <summary>
        /// Cubic meter total, lower scale (a total unit of HART; its scale factor is not given).
        /// </summary>
        M3_LOWER = 1022,

        /// <summary>
        /// Cubic meter total, higher scale (a total unit of HART; its scale factor is not given).
        /// </summary>
        M3_HIGHER = 1023,

        /// <summary>
        /// Barrel total, lower scale (a total unit of HART; its scale factor is not given).
        /// </summary>
        BARREL_LOWER = 1024,

        /// <summary>
        /// Inch of water (a pressure).
        /// </summary>
        IN_H2O = 1030,

        // Names of the Fieldbus unit converter (FieldbusUnitConverter); aliases where the unit is one of the
        // above, else numbers from 1000 on like the HART-only units.
        Feet = Foot,
        Meters = Meter,
        Inches = Inch,
        Millimeters = Millimeter,
        Centimeters = Centimeter,
        Liters = Liter,
        Feet3 = CubicFoot,
        /// <summary>
        /// Feet3 and Feet3_2 are two names for one value. Parsing either gives CubicFoot, and
        /// formatting gives one of the names sharing 36, not necessarily this one.
        /// </summary>
        Feet3_2 = CubicFoot,
        Meter3 = CubicMeter,
        Bbl = Barrel,
        IMG = ImpGallon,
        USG = UsGallon,
        FeetPerSecond = FootPerSecond,
        DegreeCelsius = Celsius,
        /// <summary>
        /// The Fieldbus-only units below take free numbers of the 1000 range (1002, 1003, 1025). A
        /// new unit needs a number not used above, or it silently becomes an alias of another unit.
        /// </summary>
        DegreeFahrenheit = Fahrenheit,
        /// <summary>Liquid barrel (31.5 US gallons); no UIP unit of its own.</summary>
        Bbl_liq = 1025,
        /// <summary>Millimeter per second; no UIP unit of its own.</summary>
        MillimeterPerSecond = 1002,
        /// <summary>Centimeter per second; no UIP unit of its own.</summary>
        CentimeterPerSecond = 1003
    }
}
