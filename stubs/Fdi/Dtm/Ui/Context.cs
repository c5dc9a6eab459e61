// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: UserInterfaceBase (Init parameter); PluginAdapter (Context.Editor).

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// The context in which the host starts a UIP.
    /// </summary>
    public enum Context
    {
        /// <summary>
        /// The UIP is started as an editor of the device.
        /// </summary>
        Editor,
    }
}
