/*
 * Looks up a bottom-shape name from a pair of tank-shape and bottom-shape codes given as strings.
 * Only seven fixed pairs are known.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	public static class TankBottomShapeHelper
	{
		/// <summary>
		/// The key is (tank shape code, bottom shape code); the same bottom code can map to
		/// different names, for example "2" maps to Conical under "0" and to Pyramid under "3".
		/// </summary>
		private static readonly Dictionary<KeyValuePair<string, string>, string> BottomShapes = new Dictionary<KeyValuePair<string, string>, string>{
			{new KeyValuePair<string, string>("0", "0") /*Dome*/,  "Dome"},
			{new KeyValuePair<string, string>("0", "1") /*Flat*/,  "Flat"},
			{new KeyValuePair<string, string>("0", "2") /*Conical*/,  "Conical"},
			{new KeyValuePair<string, string>("0", "3") /*Flat_Inclined*/,  "Flat_Inclined"},
			{new KeyValuePair<string, string>("3", "1") /*Flat*/,  "Flat"},
			{new KeyValuePair<string, string>("3", "2") /*Pyramid*/,  "Pyramid"},
			{new KeyValuePair<string, string>("3", "3") /*Flat_Inclined*/,  "Flat_Inclined"},
		};

		public static string FindTankBottomShape(string tankShape, string tankBottomShape)
		{
			var key = new KeyValuePair<string, string>(tankShape, tankBottomShape);
			// The indexer throws KeyNotFoundException for any pair that is not in the table, such
			// as ("3", "0").
			return BottomShapes[key];
		}
	}
}
