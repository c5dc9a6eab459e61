/*
 * Declares a store of named settings: loading and saving with file-check variants, typed getters
 * that each take a fallback value, and setters for text, integers, doubles, enums and custom
 * objects.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A store of named setting values.
    /// </summary>
    public interface ISettingsSource
    {
        void ReadSettings();

        FileCheckState ReadSettingsCheckFile();

        void SaveSettings();

        FileCheckState SaveSettingsCheckFile();

        string Get(string name);

        /// <summary>
        /// An omitted fallback is the extreme value of the type, here and in the numeric getters
        /// below: Int32.MinValue, UInt32.MaxValue, Int64.MinValue, UInt64.MaxValue and Double.NaN.
        /// </summary>
        int GetInt32(string name, int defaultValue = Int32.MinValue);

        uint GetUInt32(string name, uint defaultValue = UInt32.MaxValue);

        long GetInt64(string name, long defaultValue = Int64.MinValue);

        ulong GetUInt64(string name, ulong defaultValue = UInt64.MaxValue);

        double GetDouble(string name, double defaultValue = Double.NaN);

        bool GetBool(string name, bool defaultValue = false);

        string GetString(string name, string defaultValue = "");

        object GetEnum(string name, Type enumType, Enum defaultValue = null);

        object GetCustom(string name, Type type, object defaultValue = null);

        void Set(string name, string value);

        void Set(string name, int value);

        void Set(string name, double value);

        void SetEnum(string name, object value);

        void SetCustom(string name, object value);
    }
}
