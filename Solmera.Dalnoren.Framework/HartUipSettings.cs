/*
 * Adds the MaxHartQueryLength key to the general UIP settings. It is read after the base keys and
 * set before the base save runs.
 */
namespace Solmera.Dalnoren.Framework
{
    public class HartUipSettings : GeneralUipSettings
    {
        public HartUipSettings(ISettingsSource source) :
            base(source)
        {
        }

        public uint MaxHartQueryLength { get; set; }

        public override FileCheckState ReadSettingsCheckFile()
        {
            FileCheckState result = base.ReadSettingsCheckFile();

            // The base read runs first and its check state is returned unchanged. The value
            // defaults to 72 when the source has none.
            MaxHartQueryLength = Source.GetUInt32("MaxHartQueryLength", 72);

            return result;
        }

        public override FileCheckState SaveSettingsCheckFile()
        {
            // Stored as a double, like the unit codes in the base class.
            Source.Set("MaxHartQueryLength", (double)MaxHartQueryLength);

            return base.SaveSettingsCheckFile();
        }
    }
}
