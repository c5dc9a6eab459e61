/*
 * Declares an empty class with a parameterless constructor; it holds no state.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Controls.Chart;

namespace Solmera.Dalnoren.UI.Pages
{
	public class DummyClass
	{
		public DummyClass()
		{

		}
	}
}
