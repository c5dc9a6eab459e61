/*
 * Fieldbus settings read and save only the general UIP settings and add no keys.
 */
namespace Solmera.Dalnoren.Framework
{
    public class FieldbusUipSettings : GeneralUipSettings
    {
        public FieldbusUipSettings(ISettingsSource source) :
            base(source)
        {
        }
    }
}
