/*
 * Resolves a tank shape code and a bottom shape code, both given as strings, to a bottom shape
 * name through a fixed table.
 */
namespace Solmera.Dalnoren.FENVANOR
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Helps with finding the correct tank bottom shape
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class TankBottomShapeHelper
	{
		/// <summary>
		/// KeyValuePair keys compare field by field, so the strings match by content.
		/// </summary>
		private static readonly Dictionary<KeyValuePair<string, string>, string> BottomShapes = new Dictionary<KeyValuePair<string, string>, string>()
		{
			{ new KeyValuePair<string, string>("0", "0"), "Dome" },
			{ new KeyValuePair<string, string>("0", "1"), "Flat" },
			{ new KeyValuePair<string, string>("0", "2"), "Conical" },
			{ new KeyValuePair<string, string>("0", "3"), "Flat_Inclined" },
			{ new KeyValuePair<string, string>("3", "1"), "Flat" },
			{ new KeyValuePair<string, string>("3", "2"), "Pyramid" },
			{ new KeyValuePair<string, string>("3", "3"), "Flat_Inclined" },
		};

		/// <summary>
		/// Returns the CM_Calc-BottomShape
		/// </summary>
		public static string FindTankBottomShape(string tankShape, string tankBottomShape)
		{
			var key = new KeyValuePair<string, string>(tankShape, tankBottomShape);
			// The indexer throws KeyNotFoundException for pairs not in the table, such as
			// ("3","0"); ("3","2") yields "Pyramid".
			return BottomShapes[key];
		}
	}
}
