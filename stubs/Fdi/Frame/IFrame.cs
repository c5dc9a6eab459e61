// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: 004_FdiUI .../Fdi.UI/UserInterfaceBase.cs (Init parameter, stored and checked for null);
// 008 .../PluginAdapter.cs (typeof(IFrame)). No member of it is called.

namespace Fdi.Frame
{
    /// <summary>
    /// The host's frame (window) that shows a UIP.
    /// </summary>
    public interface IFrame
    {
    }
}
