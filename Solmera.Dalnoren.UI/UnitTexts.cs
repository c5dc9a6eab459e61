/*
 * Maps unit codes to the short texts shown next to values, using a static dictionary filled once
 * when the class is first used. Get looks a code up there and returns an empty text for any code
 * without an entry, so it never returns null.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The short texts of the units a value is shown in.
    /// </summary>
    internal static class UnitTexts
    {
        /// <summary>
        /// Only read after the static initializer has run. A key listed twice here would make Add
        /// throw during type initialization, and every later use of the class would then fail.
        /// </summary>
        private static readonly Dictionary<UnitCode, string> Texts = new Dictionary<UnitCode, string>
        {
            { UnitCode.Celsius, "°C" },
            { UnitCode.Fahrenheit, "°F" },
            { UnitCode.Kelvin, "K" },
            { UnitCode.FootPerSecond, "ft/s" },
            { UnitCode.MeterPerSecond, "m/s" },
            { UnitCode.InchPerSecond, "in/s" },
            { UnitCode.InchPerMinute, "in/min" },
            { UnitCode.MeterPerHour, "m/h" },
            { UnitCode.FPM, "ft/min" },
            { UnitCode.MPM, "m/min" },
            { UnitCode.MillimeterPerSecond, "mm/s" },
            { UnitCode.CentimeterPerSecond, "cm/s" },
            { UnitCode.UsGallon, "gal" },
            { UnitCode.Liter, "l" },
            { UnitCode.ImpGallon, "Imp gal" },
            { UnitCode.CubicMeter, "m³" },
            { UnitCode.Barrel, "bbl" },
            { UnitCode.Bbl_liq, "bbl liq" },
            { UnitCode.CubicYard, "yd³" },
            { UnitCode.CubicFoot, "ft³" },
            { UnitCode.CubicInch, "in³" },
            { UnitCode.Foot, "ft" },
            { UnitCode.Meter, "m" },
            { UnitCode.Inch, "in" },
            { UnitCode.Centimeter, "cm" },
            { UnitCode.Millimeter, "mm" },
            { UnitCode.FT3_PER_MINUTE, "ft³/min" },
            { UnitCode.FT3_PER_HOUR, "ft³/h" },
            { UnitCode.FT3_PER_DAY, "ft³/d" },
            { UnitCode.M3_PER_HOUR, "m³/h" },
            { UnitCode.M3_PER_DAY, "m³/d" },
            { UnitCode.IN_H2O, "inH2O" },
        };

        /// <summary>
        /// Gives the short text of a unit, or an empty text for a unit without one.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns>The text.</returns>
        public static string Get(UnitCode unit)
        {
            string text;
            // TryGetValue avoids a KeyNotFoundException: Get(UnitCode.Meter) gives "m", and a code
            // not listed gives "".
            return Texts.TryGetValue(unit, out text) ? text : string.Empty;
        }
    }
}
