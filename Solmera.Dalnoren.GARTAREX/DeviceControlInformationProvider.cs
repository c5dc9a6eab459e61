/*
 * Derives the UI antenna kind from a device's numeric antenna type string and an optional
 * extension length. The seal kind is a constant that ignores both inputs.
 */
using System;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DeviceControlInformationProvider : IDeviceControlInformationProvider
    {
        /// <summary>
        /// Returns Unknown when the type string does not parse as an unsigned integer or is not in
        /// any listed set. The length counts only when it arrives boxed as a float, so a boxed
        /// double is treated as 0.
        /// </summary>
        public DeviceControlAntennaType ProvideAntennaType(string antennaType, object antennaExtensionLength)
        {
            var length = 0f;
            if (antennaExtensionLength != null && antennaExtensionLength is float)
            {
                length = (float)antennaExtensionLength;
            }

            uint type;
            if (uint.TryParse(antennaType, out type))
            {
                // Any magnitude above 0.00001 counts, negative values included. Example: "1311"
                // with 0.2f gives ThreadedHeavyDuty, while with null or 0f it gives HornAntenna.
                var hasAntennaExtensionLength = Math.Abs(length) > 0.00001;
                switch (type)
                {
                    case 1211:
                    case 1221:
                    case 1311:
                    case 1321:
                    case 1411:
                    case 1421:
                        {
                            return hasAntennaExtensionLength ? DeviceControlAntennaType.ThreadedHeavyDuty : DeviceControlAntennaType.HornAntenna;
                        }
                    case 2611:
                        {
                            return DeviceControlAntennaType.StandardHornBlock;
                        }
                    case 3211:
                    case 3311:
                    case 3411:
                        {
                            return DeviceControlAntennaType.NozzleMounted;
                        }
                }
            }

            return DeviceControlAntennaType.Unknown;
        }

        /// <summary>
        /// Returns NotRequired for every argument pair, including null.
        /// </summary>
        public DeviceControlSealType ProvideSealType(string antennaType, object antennaExtensionLength)
        {
            return DeviceControlSealType.NotRequired;
        }
    }
}
