/*
 * Fieldbus geometry page that keeps every behaviour of GsGeometryViewModel unchanged.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using Solmera.Dalnoren.UI;

	public class GsGeometryFieldbusViewModel : GsGeometryViewModel
	{
		public GsGeometryFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
		}
	}
}
