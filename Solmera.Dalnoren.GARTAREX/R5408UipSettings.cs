using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Class for GARTAREX specific settings.
	/// </summary>
	public class R5408UipSettings : GeneralUipSettings
	{
		/// <summary>
		/// No extra setup; values come from ReadSettingsCheckFile.
		/// </summary>
		public R5408UipSettings(ISettingsSource source) : base(source)
		{
			
		}
		/// <summary>
		/// Gets the maximum Hart Query Length.
		/// </summary>
		public UInt32 MaxHartQueryLength { get; set; }

		/// <summary>
		/// Reads the settings from the settings source.
		/// </summary>
		public override FileCheckState ReadSettingsCheckFile()
		{
			// Base settings are read first, and the base result is returned unchanged.
			FileCheckState result = base.ReadSettingsCheckFile();

			MaxHartQueryLength = Source.GetUInt32("MaxHartQueryLength", 72); //if not preset in settingsfile (old) use 72 (original value)

			return result;
		}

		/// <summary>
		/// Stores the settings in the settings source.
		/// </summary>
		public override FileCheckState SaveSettingsCheckFile()
		{
			// Set before the base save runs, so the key is already in the source at that point.
			Source.Set("MaxHartQueryLength", MaxHartQueryLength);

			return base.SaveSettingsCheckFile();
		}
	}
}
