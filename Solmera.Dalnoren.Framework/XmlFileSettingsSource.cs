using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Settings kept in an XML file: &lt;Settings&gt;&lt;Setting Name="..." Value="..." /&gt;...&lt;/Settings&gt;.
    /// A file that does not exist yet reads as no settings (the defaults).
    /// </summary>
    public class XmlFileSettingsSource : SettingsSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlFileSettingsSource"/> class.
        /// </summary>
        /// <param name="filePath">The settings file.</param>
        public XmlFileSettingsSource(string filePath)
        {
            this.FilePath = filePath;
        }

        /// <summary>
        /// Gets the settings file.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// Reads the settings from the file.
        /// </summary>
        /// <returns>Ok (also for a file not written yet), or what kept the file from being read (the settings are empty then).</returns>
        public override FileCheckState ReadSettingsCheckFile()
        {
            // Cleared first so a missing or unreadable file leaves no settings from an earlier
            // read.
            this.Settings.Clear();
            try
            {
                // A missing file is taken as the first run and reports Ok with empty settings.
                if (!File.Exists(this.FilePath))
                {
                    return FileCheckState.Ok;
                }

                foreach (XElement setting in XDocument.Load(this.FilePath).Root.Elements("Setting"))
                {
                    // A repeated Name keeps the last Value. A missing Value attribute converts to
                    // null.
                    this.Settings[(string)setting.Attribute("Name")] = (string)setting.Attribute("Value");
                }

                return FileCheckState.Ok;
            }
            catch (XmlException exception)
            {
                // Load parses the whole file before any setting is stored, so a malformed file
                // leaves the settings empty.
                Logger.Trace(TraceLevel.Warning, "Settings file '{0}' is not valid: {1}", this.FilePath, exception.Message);
                this.Settings.Clear();
                return FileCheckState.InvalidPath;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                Logger.Trace(TraceLevel.Warning, "Settings file '{0}' cannot be read: {1}", this.FilePath, exception.Message);
                // PathTooLongException derives from IOException, so it must be tested inside this
                // catch to be reported apart.
                return exception is PathTooLongException ? FileCheckState.PathTooLong : FileCheckState.FileNoAccess;
            }
        }

        /// <summary>
        /// Writes the settings to the file, creating its folder if needed.
        /// </summary>
        /// <returns>Ok, or what kept the file from being written.</returns>
        public override FileCheckState SaveSettingsCheckFile()
        {
            try
            {
                // GetFullPath comes first because GetDirectoryName of a bare file name is empty,
                // which CreateDirectory rejects.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.FilePath)));
                // Keys are sorted ordinally so the same settings always give the same file. A null
                // value is written as empty and reads back as an empty string, not null.
                new XDocument(new XElement(
                    "Settings",
                    this.Settings.OrderBy(pair => pair.Key, StringComparer.Ordinal)
                        .Select(pair => new XElement("Setting", new XAttribute("Name", pair.Key), new XAttribute("Value", pair.Value ?? string.Empty)))))
                    .Save(this.FilePath);
                return FileCheckState.Ok;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                Logger.Trace(TraceLevel.Warning, "Settings file '{0}' cannot be written: {1}", this.FilePath, exception.Message);
                // Same split as in reading: PathTooLongException is an IOException.
                return exception is PathTooLongException ? FileCheckState.PathTooLong : FileCheckState.NoAccess;
            }
        }
    }
}
