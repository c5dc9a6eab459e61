namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// The length units of the Pelvato transmitter ("CM_Unit-LengthUnit"), numbered as the HART unit codes
    /// the device takes (see HartUnitConverter).
    /// </summary>
    public enum PelvatoLengthUnit : uint
    {
        /// <summary>
        /// The numbers are the codes the device reads and writes, so each entry must keep its exact
        /// value. The values have gaps (46 sits in the volume enum), and order carries no meaning.
        /// </summary>
        Feet = 44,
        Meters = 45,
        Inches = 47,
        Centimeters = 48,
        Millimeters = 49
    }

    /// <summary>
    /// The temperature units of the Pelvato transmitter ("CM_Unit-TemperatureUnit"), numbered as the HART unit codes.
    /// </summary>
    public enum PelvatoTemperatureUnit : uint
    {
        DegreesCelsius = 32,
        DegreesFahrenheit = 33
    }

    /// <summary>
    /// The velocity units of the Pelvato transmitter ("CM_Unit-VelocityUnit"), numbered as the HART unit codes.
    /// </summary>
    public enum PelvatoVelocityUnit : uint
    {
        FeetSecond = 20,
        MetersSecond = 21,
        InchesSecond = 114,
        InchesMinute = 115,
        MetersHour = 120
    }

    /// <summary>
    /// The volume units of the Pelvato transmitter ("CM_Unit-VolumeUnit"), numbered as the HART unit codes.
    /// </summary>
    public enum PelvatoVolumeUnit : uint
    {
        UsGallons = 40,
        Liters = 41,
        UkGallons = 42,
        CubicMeters = 43,
        Barrels = 46,
        CubicYards = 111,
        CubicFeet = 112,
        CubicInches = 113
    }
}

namespace Pelvato.Messaging.Transmitter
{
    /// <summary>
    /// The device variables a user defined alert of the Pelvato transmitter can watch ("PM_MeasVars-UDA_High_SourceDV",
    /// "PM_MeasVars-UDA_Low_SourceDV"), numbered as the device's variable indexes (see R3408VariableMappingProvider).
    /// </summary>
    public enum AlertVariableSelection : uint
    {
        /// <summary>
        /// Each value is a device variable index. The same indexes appear in UipNavigation's
        /// SimulateVariable list and SmartEchoLevelTest status map (Level 0, Ullage 1, Volume 4,
        /// ScaledVariable 6, UserDefinedVariable 9), so renumbering either side breaks the other.
        /// </summary>
        Level = 0,
        Ullage = 1,
        LevelRate = 2,
        SignalStrength = 3,
        Volume = 4,
        SignalQuality = 5,
        ScaledVariable = 6,
        PvPercentOfRange = 7,
        AuxPercentOfRange = 8,
        UserDefinedVariable = 9,
        ElectronicsTemperature = 10,
        None_ = 11
    }
}
