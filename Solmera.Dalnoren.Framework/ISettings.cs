namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The settings of the UIP, read from and saved to an <see cref="ISettingsSource"/>.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Reading and saving each come in two forms: a plain one and one that returns a
        /// FileCheckState.
        /// </summary>
        void ReadSettings();

        FileCheckState ReadSettingsCheckFile();

        void SaveSettings();

        FileCheckState SaveSettingsCheckFile();
    }
}
