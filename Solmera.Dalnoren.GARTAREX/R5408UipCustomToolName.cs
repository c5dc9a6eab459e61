namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Name keys for GARTAREX-specific custom tools.
	/// </summary>
	public class R5408UipCustomToolName
	{
		/// <summary>
		/// Name of the converter for raw values of mcu timestamps.
		/// </summary>
		public const string McuTimestampConverter = "McuTimestampConverter";

		/// <summary>
		/// Name of the CSV file manager to use when storing rows to file.
		/// </summary>
		public const string DataManager = "DataManager";
	}
}
