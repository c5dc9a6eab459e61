using System;
using System.Globalization;
using System.IO;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The version of a device INI file: the general software (GSW) revision of the device it describes.
    /// The revision is written "1D0" in the file names ("File_1D0.ini", "267A_1D0.ini") and in the device
    /// information (<see cref="SolmeraFieldDeviceInfo.GswRevision"/>), and "1.D0" where it is shown: the major
    /// revision in hexadecimal, a point, and the minor revision as two hexadecimal digits.
    /// </summary>
    public class IniFileInfo : IComparable<IniFileInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileInfo"/> class from the name of an INI file
        /// ("File_1D0.ini", "267A_1D0.ini"): the revision is the part after the last '_'.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public IniFileInfo(string fileName)
        {
            // A null name reads as empty. Without a '_', the whole name is the revision, so
            // "1D0.ini" gives 1.D0.
            string name = Path.GetFileNameWithoutExtension(fileName ?? string.Empty);
            int separator = name.LastIndexOf('_');
            this.Parse(separator >= 0 ? name.Substring(separator + 1) : name);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileInfo"/> class from the name of an INI file and
        /// where it is read from.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="location">Where the file is read from.</param>
        public IniFileInfo(string fileName, DeviceFileLocationType location)
            : this(fileName)
        {
            this.Location = location;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileInfo"/> class from the three characters of a
        /// revision as the file names write it: (1, 'D', 0) is "1D0", revision 1.D0.
        /// </summary>
        /// <param name="major">The major revision.</param>
        /// <param name="minorHigh">The first (hexadecimal) digit of the minor revision.</param>
        /// <param name="minorLow">The second digit of the minor revision.</param>
        /// <param name="location">Where the file is read from.</param>
        public IniFileInfo(uint major, char minorHigh, uint minorLow, DeviceFileLocationType location)
        {
            // (1, 'D', 0) formats as "1D0", which Parse splits into major "1" and minor "D0". If
            // minorLow is above 0xF it takes two digits: (1, 'D', 0x10) gives "1D10", which reads
            // as major 0x1D, minor 0x10.
            this.Parse(string.Format(CultureInfo.InvariantCulture, "{0:X}{1}{2:X}", major, minorHigh, minorLow));
            this.Location = location;
        }

        /// <summary>
        /// Only FromConvertedString uses this. Location keeps its default there.
        /// </summary>
        private IniFileInfo()
        {
        }

        /// <summary>
        /// Gets where the file is read from.
        /// </summary>
        public DeviceFileLocationType Location { get; private set; }

        /// <summary>
        /// Gets the major revision.
        /// </summary>
        public uint Major { get; private set; }

        /// <summary>
        /// Gets the minor revision.
        /// </summary>
        public uint Minor { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the revision could be read.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Gets the revision as the device files name it ("1D0"); an empty string if it could not be read.
        /// </summary>
        public string VersionString
        {
            get
            {
                // The minor always gets two digits, so revision 1.0D reads "10D". Parse reads
                // "10D" back as major 1, minor 0x0D.
                return this.IsValid
                    ? string.Format(CultureInfo.InvariantCulture, "{0:X}{1:X2}", this.Major, this.Minor)
                    : string.Empty;
            }
        }

        /// <summary>
        /// Gets the revision as it is shown ("1.D0"); an empty string if it could not be read.
        /// </summary>
        public string FormattedVersionString
        {
            get
            {
                return this.IsValid
                    ? string.Format(CultureInfo.InvariantCulture, "{0:X}.{1:X2}", this.Major, this.Minor)
                    : string.Empty;
            }
        }

        /// <summary>
        /// Reads a revision text: "1.D0" (as the GSW revision converter gives it) or "1D0" (as the device files
        /// name it).
        /// </summary>
        /// <param name="version">The revision text.</param>
        /// <returns>The version; <see cref="IsValid"/> tells whether the text was a revision.</returns>
        public static IniFileInfo FromConvertedString(string version)
        {
            var info = new IniFileInfo();
            info.Parse(version);
            return info;
        }

        /// <summary>
        /// Compares the revisions: major first, then minor.
        /// </summary>
        /// <param name="other">The other version.</param>
        /// <returns>Less than zero if this revision is older, zero if equal, more than zero if newer.</returns>
        public int CompareTo(IniFileInfo other)
        {
            // A null other sorts before every version. An invalid version has Major and Minor 0,
            // so it compares equal to 0.00.
            if (other == null)
            {
                return 1;
            }

            int result = this.Major.CompareTo(other.Major);
            return result != 0 ? result : this.Minor.CompareTo(other.Minor);
        }

        /// <summary>
        /// Gives the revision as it is shown.
        /// </summary>
        /// <returns>The text.</returns>
        public override string ToString()
        {
            return this.FormattedVersionString;
        }

        private void Parse(string version)
        {
            string text = (version ?? string.Empty).Trim();
            string major;
            string minor;
            // A point splits the text at the first point: "1.D0" gives minor 0xD0, but "1.D" gives
            // minor 0x0D. "1.2.3" fails, because "2.3" is not hexadecimal.
            int point = text.IndexOf('.');
            if (point >= 0)
            {
                major = text.Substring(0, point);
                minor = text.Substring(point + 1);
            }
            else if (text.Length > 2)
            {
                // The minor revision is the last two digits.
                major = text.Substring(0, text.Length - 2);
                minor = text.Substring(text.Length - 2);
            }
            else
            {
                // Major and Minor stay unset here, so they remain 0.
                this.IsValid = false;
                return;
            }

            uint majorNumber;
            uint minorNumber;
            // HexNumber accepts no sign and no "0x" prefix. An empty part fails, and so does a
            // major above uint.MaxValue. The minor must fit one byte so that it shows as two
            // digits.
            if (uint.TryParse(major, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out majorNumber)
                && uint.TryParse(minor, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minorNumber)
                && minorNumber <= 0xFF)
            {
                this.Major = majorNumber;
                this.Minor = minorNumber;
                this.IsValid = true;
            }
            else
            {
                this.IsValid = false;
            }
        }
    }
}
