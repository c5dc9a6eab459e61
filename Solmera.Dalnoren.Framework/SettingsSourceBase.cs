/*
 * Stores settings as name and value strings in a dictionary whose reading and saving derived
 * classes implement. Every getter goes through the indexer, which logs a warning and returns null
 * for an unknown name, and then falls back to its default when the text is missing or does not
 * parse. Setters turn values into strings, with custom objects written as XML through
 * Serialization.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public abstract class SettingsSourceBase : ISettingsSource
    {
        public SettingsSourceBase()
        {
            Settings = new Dictionary<string, string>();
        }

        protected Dictionary<string, string> Settings { get; }

        /// <summary>
        /// A name stored with a null value counts as missing and logs the same warning; a null name
        /// throws from the dictionary.
        /// </summary>
        protected string this[string name]
        {
            get
            {
                string result = null;
                if (Settings.ContainsKey(name))
                {
                    result = Settings[name];
                }

                if (result == null)
                {
                    Logger.Trace(TraceLevel.Warning, "Attempt to get non-existing user setting '{0}' detected.", name);
                }
                return result;
            }
            set
            {
                Settings[name] = value;
            }
        }

        public void ReadSettings()
        {
            ReadSettingsCheckFile();
        }

        public abstract FileCheckState ReadSettingsCheckFile();

        public void SaveSettings()
        {
            SaveSettingsCheckFile();
        }

        public abstract FileCheckState SaveSettingsCheckFile();

        #region Getters Implementation.

        public string Get(string name)
        {
            return this[name];
        }

        /// <summary>
        /// TryParse overwrites value on failure, so its initial value never reaches the caller;
        /// "12" gives 12, while "abc" or a missing name gives defaultValue, Int32.MinValue unless
        /// passed.
        /// </summary>
        public int GetInt32(string name, int defaultValue = Int32.MinValue)
        {
            int value = Int32.MaxValue;
            if (this[name] != null && Int32.TryParse(this[name], out value))
            {
                return value;
            }

            return defaultValue;
        }

        public uint GetUInt32(string name, uint defaultValue = UInt32.MaxValue)
        {
            uint value = UInt32.MaxValue;
            if (this[name] != null && UInt32.TryParse(this[name], out value))
            {
                return value;
            }

            return defaultValue;
        }

        public long GetInt64(string name, long defaultValue = Int64.MinValue)
        {
            long value = Int64.MaxValue;
            if (this[name] != null && Int64.TryParse(this[name], out value))
            {
                return value;
            }

            return defaultValue;
        }

        public ulong GetUInt64(string name, ulong defaultValue = UInt64.MaxValue)
        {
            ulong value = UInt64.MaxValue;
            if (this[name] != null && UInt64.TryParse(this[name], out value))
            {
                return value;
            }

            return defaultValue;
        }

        public double GetDouble(string name, double defaultValue = Double.NaN)
        {
            double value = Double.NaN;
            if (this[name] != null && this[name].TryParseDouble(out value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case.
        /// </summary>
        public bool GetBool(string name, bool defaultValue = false)
        {
            bool value;
            if (this[name] != null && Boolean.TryParse(this[name], out value))
            {
                return value;
            }

            return defaultValue;
        }

        public string GetString(string name, string defaultValue = "")
        {
            if (this[name] != null)
            {
                return this[name];
            }

            return defaultValue;
        }

        /// <summary>
        /// Enum.Parse accepts a member name or a number; an unmatched name throws
        /// ArgumentException, which is logged and leaves defaultValue as the result. A null
        /// enumType or missing name returns defaultValue without that log.
        /// </summary>
        public object GetEnum(string name, Type enumType, Enum defaultValue = null)
        {
            object enumValue = defaultValue;
            if (this[name] != null && enumType != null)
            {
                try
                {
                    enumValue = Enum.Parse(enumType, this[name]);
                    return enumValue;
                }
                catch (ArgumentException)
                {
                    Logger.Trace(TraceLevel.Warning, "Attempt to get incorrect enumerated user setting '{0}' detected.", name);
                }
            }

            return enumValue;
        }

        /// <summary>
        /// Only a missing name yields defaultValue; stored text is always deserialized as type, and
        /// failures of that call are not caught here.
        /// </summary>
        public object GetCustom(string name, Type type, object defaultValue = null)
        {
            object value = defaultValue;
            if (this[name] != null)
            {
                value = Serialization.DeserializeXmlString(this[name], type);
            }

            return value;
        }
        #endregion

        #region Setters Implementation.

        public void Set(string name, string value)
        {
            this[name] = value;
        }

        /// <summary>
        /// Written with the current culture, which Int32.TryParse also uses, so GetInt32 reads the
        /// value back.
        /// </summary>
        public void Set(string name, int value)
        {
            this[name] = value.ToString();
        }

        public void Set(string name, double value)
        {
            this[name] = value.ToString();
        }

        public void SetEnum(string name, object value)
        {
            this[name] = value.ToString();
        }

        /// <summary>
        /// The XML written here is what GetCustom deserializes, so both sides need the same type.
        /// </summary>
        public void SetCustom(string name, object value)
        {
            this[name] = Serialization.SerializeToXmlString(value);
        }
        #endregion
    }
}
