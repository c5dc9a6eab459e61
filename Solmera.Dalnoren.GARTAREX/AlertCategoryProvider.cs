/*
 * Maps an unsigned alert code to a category number: the listed codes fall into groups returning 4,
 * 2, 1 or 3, and every other code, such as 3 or 100, returns 0.
 */
using System;

namespace Solmera.Dalnoren.GARTAREX
{
	public static class AlertCategoryProvider
	{
		public static Int32 ProvideAlertCategory(UInt32 alertCode)
		{
			switch (alertCode)
			{
				case 0:
				case 1:
				case 2:
				case 4:
				case 6:
				case 7:
				case 9:
				case 12:
					return 4;

				case 14:
					return 2;

				case 15:
				case 16:
				case 17:
				case 18:
				case 25:
				case 26:
				case 30:
					return 1;

				case 28:
				case 29:
				case 31:
					return 3;

				default:
					return 0;
			}
		}
	}
}
