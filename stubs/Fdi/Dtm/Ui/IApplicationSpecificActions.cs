// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (property type only; no member is called).

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// The application specific actions a UIP offers to the host.
    /// </summary>
    public interface IApplicationSpecificActions
    {
    }
}
