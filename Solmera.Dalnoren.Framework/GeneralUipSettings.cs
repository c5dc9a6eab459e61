using System;

namespace Solmera.Dalnoren.Framework
{
	public class GeneralUipSettings : SettingsBase
	{
		public GeneralUipSettings(ISettingsSource source) :
			base(source)
		{			
		}

        public string LanguageCode { get; set; }

        public bool UsePresentationUnits { get; set; }

        /// <summary>
        /// The unit that is used for lengths. This unit can be mapped to the units supported by the different protocols.
        /// </summary>
        public uint LengthUnit { get; set; }

        /// <summary>
        /// The unit that is used for volumes. This unit can be mapped to the units supported by the different protocols.
        /// </summary>
        public uint VolumeUnit { get; set; }

        /// <summary>
        /// The unit that is used for velocities. This unit can be mapped to the units supported by the different protocols.
        /// </summary>
        public uint VelocityUnit { get; set; }

        /// <summary>
        /// The unit that is used for temperatures. This unit can be mapped to the units supported by the different protocols.
        /// </summary>
        public uint TemperatureUnit { get; set; }

        public string BackupReportFolder { get; set; }

        public string DefaultSavePath { get; set; }

        public string RestoreFolderPath { get; set; }

        public double TimelineResolution { get; set; }
        
        public double PlaybackSpeed { get; set; }
        
        public bool ShowExtendedEchoCurve { get; set; }

        public bool ShowMoreOptions { get; set; }

        public bool ShowAllVariables { get; set; }

        /// <summary>
        /// Base settings are read first, then each key here falls back to its default when missing.
        /// The returned state is the base one; these reads never change it.
        /// </summary>
        public override FileCheckState ReadSettingsCheckFile()
        {
            FileCheckState result = base.ReadSettingsCheckFile();

            LanguageCode = Source.GetString("LanguageCode", "en");
            UsePresentationUnits = Source.GetBool("UsePresentationUnits", false);
            // These default unit codes are the same ones GenericUnitConverter returns for "m",
            // "m3", "m/s" and "C".
            LengthUnit = Source.GetUInt32("LengthUnit", 41u);
            VolumeUnit = Source.GetUInt32("VolumeUnit", 33u);
            VelocityUnit = Source.GetUInt32("VelocityUnit", 21u);
            TemperatureUnit = Source.GetUInt32("TemperatureUnit", 10u);
            // The three folder defaults share one path, expanded from %UserProfile% each time
            // settings are read.
            BackupReportFolder = Source.GetString("BackupReportFolder", Environment.ExpandEnvironmentVariables(@"%UserProfile%\Documents\Pelvato Radar Master\"));
            DefaultSavePath = Source.GetString("DefaultSavePath", Environment.ExpandEnvironmentVariables(@"%UserProfile%\Documents\Pelvato Radar Master\"));
            RestoreFolderPath = Source.GetString("RestoreFolderPath", Environment.ExpandEnvironmentVariables(@"%UserProfile%\Documents\Pelvato Radar Master\"));
            ShowMoreOptions = Source.GetBool("ShowMoreOptions", false);
            ShowAllVariables = Source.GetBool("ShowAllVariables", false);
            TimelineResolution = Source.GetDouble("TimelineResolution", 3);
            PlaybackSpeed = Source.GetDouble("PlaybackSpeed", 0.25);
            ShowExtendedEchoCurve = Source.GetBool("ShowExtendedEchoCurve", false);

            return result;
        }

		/// <summary>
		/// Every value here is set on Source before the base save runs, and the base result is
		/// returned.
		/// </summary>
		public override FileCheckState SaveSettingsCheckFile()
		{
            Source.Set("LanguageCode", this.LanguageCode);
            // Bools are stored as their ToString text and unsigned unit codes as double; the read
            // side parses them back.
            Source.Set("UsePresentationUnits", UsePresentationUnits.ToString());
            Source.Set("LengthUnit", (double)LengthUnit);
            Source.Set("VolumeUnit", (double)VolumeUnit);
            Source.Set("VelocityUnit", (double)VelocityUnit);
            Source.Set("TemperatureUnit", (double)TemperatureUnit);
            Source.Set("BackupReportFolder", BackupReportFolder);
            Source.Set("DefaultSavePath", DefaultSavePath);
            Source.Set("RestoreFolderPath", RestoreFolderPath);
            Source.Set("ShowMoreOptions", ShowMoreOptions.ToString());
			Source.Set("ShowAllVariables", ShowAllVariables.ToString());
			Source.Set("TimelineResolution", TimelineResolution);
            Source.Set("PlaybackSpeed", PlaybackSpeed);
            Source.Set("ShowExtendedEchoCurve", ShowExtendedEchoCurve.ToString());
            return base.SaveSettingsCheckFile();
		}
    }
}
