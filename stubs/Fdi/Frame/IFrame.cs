// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (Init parameter, stored and checked for null); PluginAdapter (typeof(IFrame)).
// No member of it is called.

namespace Fdi.Frame
{
    /// <summary>
    /// The host's frame (window) that shows a UIP.
    /// </summary>
    public interface IFrame
    {
    }
}
