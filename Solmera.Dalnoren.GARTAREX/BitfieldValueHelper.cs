/*
 * Turns one named bit of a device parameter into a localized display name and a localized Yes or
 * No. Parse picks the mask and the name text only when both the parameter name and the bit name
 * match a known pair. It then tests whether every bit of that mask is set in the parameter's
 * device value.
 */
using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
    public static class BitfieldValueHelper
	{
		/// <summary>
		/// Bit 2 (mask 4) and bit 21 (mask 2097152) of the echo configuration value.
		/// </summary>
		public const UInt32 UsedBottomEchoVisibleWhenTankIsEmpty = 1 << 2;
		public const UInt32 UsedTrackFirstEcho = 1 << 21;

		public static void Parse(IParameter parameter, string bitName, string parameterName, out string name, out string beValue)
		{
			name = string.Empty;
			UInt32 bitMask = 0;
			// The constant's own name is the bit name that callers must pass in bitName.
			if (parameterName == "PM_EchoConfAutoInfo-EchoConfig" && bitName == nameof(UsedBottomEchoVisibleWhenTankIsEmpty))
			{
				name = UI.ResourceManager.FindString("STR_UsedBottomEchoVisibleWhenTankIsEmpty");
				bitMask = UsedBottomEchoVisibleWhenTankIsEmpty;
			}
			else if (parameterName == "PM_EchoConfAutoInfo-EchoConfig" && bitName == nameof(UsedTrackFirstEcho))
			{
				name = UI.ResourceManager.FindString("STR_UsedTrackFirstEcho");
				bitMask = UsedTrackFirstEcho;
			}

			// The device value is read through its string form; if that does not parse as a
			// UInt32, value stays 0, so any non-zero mask gives No.
			UInt32.TryParse(parameter.Value.DeviceValue.ToString(), out uint value);
			// Example: a value of 6 has bit 2 set, so (6 & 4) == 4 gives Yes. When no pair
			// matched, the mask stays 0, and (value & 0) == 0 always gives Yes with an empty name.
			if ((value & bitMask) == bitMask)
				beValue = UI.ResourceManager.FindString("STR_Yes");
			else
				beValue = UI.ResourceManager.FindString("STR_No");
		}
	}
}
