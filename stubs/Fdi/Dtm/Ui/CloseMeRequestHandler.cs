// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (this.CloseMeRequestCallback()); PluginAdapter
// (new CloseMeRequestHandler(CloseMeRequestCallback), a void method without parameters).

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Called by a UIP to ask the host to close it.
    /// </summary>
    public delegate void CloseMeRequestHandler();
}
