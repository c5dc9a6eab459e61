namespace Solmera.Dalnoren.FENVANOR
{
    using System.Diagnostics.CodeAnalysis;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Helps with bitfields
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class BitfieldValueHelper
    {
        /// <summary>
        /// Single-bit masks into the echo configuration value: bit 2 and bit 21.
        /// </summary>
        public const uint UsedBottomEchoVisibleWhenTankIsEmpty = 0x4;
	    public const uint UsedTrackFirstEcho = 0x200000;

	    /// <summary>
        /// The PM_EchoConfAutoInfo-EchoConfig UsedBottomEchoVisibleWhenTankIsEmpty bit field.
        /// </summary>
		/// <param name="parameter">
		/// The parameter.
		/// </param>
		/// <param name="bitName">
		/// BitName of the parameter
		/// </param>
		/// <param name="parameterName">
		/// The parameter name.
		/// </param>
		/// <param name="name">
        /// BitName
        /// </param>
        /// <param name="beValue">
        /// BitValue
        /// </param>
		public static void Parse(IParameter parameter, string bitName, string parameterName, out string name, out string beValue)
        {
            name = string.Empty;
            uint flag = 0x00;

            if (parameterName == "PM_EchoConfAutoInfo-EchoConfig" && bitName == "UsedBottomEchoVisibleWhenTankIsEmpty")
            {
                name = ResourceManager.FindString("STR_UsedBottomEchoVisibleWhenTankIsEmpty");
                flag = UsedBottomEchoVisibleWhenTankIsEmpty;
            }
            else if (parameterName == "PM_EchoConfAutoInfo-EchoConfig" && bitName == "UsedTrackFirstEcho")
            {
                name = ResourceManager.FindString("STR_UsedTrackFirstEcho");
                flag = UsedTrackFirstEcho;
            }

            // The device value must read as a decimal unsigned integer. If parsing fails, val
            // stays 0 and a known bit reports No.
            uint.TryParse(parameter.Value.DeviceValue.ToString(), out uint val);
            // All bits of flag must be set. For example, a device value of 2097156 (0x200004)
            // reports Yes for both bits.
            beValue = ((val & flag) == flag) ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No");
        }
    }
}
