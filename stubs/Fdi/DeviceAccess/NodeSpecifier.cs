// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiConnectionBase: new NodeSpecifier("/", deviceAccess.OnlineAccessAvailable).

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Names a node of the host's device model.
    /// </summary>
    public class NodeSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeSpecifier"/> class.
        /// </summary>
        /// <param name="path">The node path ("/" is the device itself).</param>
        /// <param name="online">True for the online (device) side, false for the offline data set.</param>
        public NodeSpecifier(string path, bool online)
        {
            this.Path = path;
            this.Online = online;
        }

        /// <summary>
        /// Gets the node path.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets a value indicating whether the node is meant online.
        /// </summary>
        public bool Online { get; }
    }
}
