/*
 * Forwards reading and saving of settings to the ISettingsSource given at construction; a null
 * source throws ArgumentNullException. ReadSettings and SaveSettings drop the FileCheckState
 * returned by the overridable CheckFile methods.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public abstract class SettingsBase : ISettings
    {
        public SettingsBase(ISettingsSource source)
        {
            Source = source ?? throw new ArgumentNullException("settings", "Settings source should not be null.");
        }

        protected ISettingsSource Source { get; }

        public void ReadSettings()
        {
            ReadSettingsCheckFile();
        }

        public virtual FileCheckState ReadSettingsCheckFile()
        {
            return Source.ReadSettingsCheckFile();
        }

        public void SaveSettings()
        {
            SaveSettingsCheckFile();
        }

        public virtual FileCheckState SaveSettingsCheckFile()
        {
            return Source.SaveSettingsCheckFile();
        }
    }
}
