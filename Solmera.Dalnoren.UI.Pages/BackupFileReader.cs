using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Reads a backup file (.RMBAK) as the configuration report page writes it: an [INFO] section
    /// ("Protocol=", "DeviceTag=", "DeviceType=", "Version=", "IniVersion=", "UnitID=", ...) and the sections
    /// [HREG] and [IREG] with one "name=value" line per register. The values are read in the types of the
    /// device's parameters (floats and doubles in invariant culture, dates as dd/MM/yyyy).
    /// </summary>
    public class BackupFileReader
    {
        private readonly UipUiTools uipTools;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupFileReader"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools (the device whose parameters give the types of the values).</param>
        public BackupFileReader(UipUiTools uipTools)
        {
            this.uipTools = uipTools;
        }

        /// <summary>
        /// Gets the [INFO] section of the file read.
        /// </summary>
        public BackupFileHeader Header { get; private set; } = new BackupFileHeader();

        /// <summary>
        /// Gets the registers of the file read, in the order of the file.
        /// </summary>
        public List<BackupItem> Items { get; } = new List<BackupItem>();

        /// <summary>
        /// Reads a backup file.
        /// </summary>
        /// <param name="filePath">The file.</param>
        /// <returns>True if the file was read and is a backup file; otherwise false.</returns>
        public bool Read(string filePath)
        {
            // Reset first, so after a failed read the header is empty and no items of an earlier
            // file remain.
            this.Header = new BackupFileHeader();
            this.Items.Clear();

            string[] lines;
            try
            {
                // Only these I/O and path errors give false; other exceptions pass to the caller.
                lines = File.ReadAllLines(filePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                Logger.Trace(ex, "Error while reading backup file '{0}'.", filePath);
                return false;
            }

            // Without a device, every register is kept with a null value.
            Dictionary<string, IParameter> parameters = this.uipTools?.Device?.GetAllParameters() ?? new Dictionary<string, IParameter>();
            bool hasInfo = false;
            string section = string.Empty;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
                {
                    continue;
                }

                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    // Section names are matched case-insensitively: "[info]" counts as INFO.
                    section = line.Substring(1, line.Length - 2).Trim().ToUpperInvariant();
                    hasInfo |= section == "INFO";
                    continue;
                }

                int separator = line.IndexOf('=');
                // Lines without "=" or with an empty name are skipped. The first "=" splits the
                // line, so a value may itself contain "=".
                if (separator <= 0)
                {
                    continue;
                }

                string name = line.Substring(0, separator).Trim();
                // Register values keep their spaces. Float and uint parsing allow surrounding
                // white space; the date format does not.
                string text = line.Substring(separator + 1);
                if (section == "INFO")
                {
                    this.SetHeaderValue(name, text.Trim());
                }
                else if (section == "HREG" || section == "IREG")
                {
                    IParameter parameter;
                    parameters.TryGetValue(name, out parameter);
                    // Unknown names and unparsable values are kept with a null value; duplicate
                    // names give duplicate items.
                    this.Items.Add(new BackupItem(name, text, parameter == null ? null : ParseValue(parameter, text)));
                }
            }

            // True whenever an [INFO] section line was seen, even with no keys and no registers.
            return hasInfo;
        }

        private static object ParseValue(IParameter parameter, string text)
        {
            switch (parameter.Info.ParameterType)
            {
                case ParameterType.Float:
                    float number;
                    // Invariant culture: "1.5" parses, "1,5" gives null.
                    return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : null;

                case ParameterType.UnsignedInteger:
                case ParameterType.Enumerated:
                case ParameterType.Bitfield:
                    uint integer;
                    // A negative value, or one above uint.MaxValue, gives null.
                    return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer) ? (object)integer : null;

                case ParameterType.Date:
                    DateTime date;
                    return DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? (object)date : null;

                case ParameterType.Ascii:
                case ParameterType.PackedAscii:
                case ParameterType.ReverseAscii:
                    return text;

                default:
                    return null;
            }
        }

        private void SetHeaderValue(string name, string value)
        {
            // Keys are case-sensitive. Unknown keys are ignored, and a repeated key overwrites the
            // earlier value.
            switch (name)
            {
                case "Protocol":
                    this.Header.Protocol = value;
                    break;
                case "Address":
                    this.Header.Address = value;
                    break;
                case "DeviceTag":
                    this.Header.DeviceTag = value;
                    break;
                case "DeviceType":
                    this.Header.DeviceType = value;
                    break;
                case "Version":
                    this.Header.Version = value;
                    break;
                case "IniVersion":
                    this.Header.IniVersion = value;
                    break;
                case "UnitID":
                    this.Header.UnitID = value;
                    break;
                case "Time_Stamp":
                    this.Header.TimeStamp = value;
                    break;
            }
        }
    }
}
