namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	/// <summary>
	/// Class with the application specific constants
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// The initial INI version to use for a newly reported device.
		/// </summary>
		public static readonly string DefaultIniVersion = "1D0";
	}
}
