// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiConnectionBase (InternalConnect, Disconnect).

using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Locks a node of the host's device model for the UIP.
    /// </summary>
    public interface IAccessControl
    {
        /// <summary>
        /// Starts to lock the given node.
        /// </summary>
        /// <param name="node">The node to lock.</param>
        /// <param name="lockContext">The context the lock is taken for (the callers pass "DA").</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginInitLock(NodeSpecifier node, string lockContext, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends a lock operation started with <see cref="BeginInitLock"/>; throws if the lock failed.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginInitLock"/>.</param>
        void EndInitLock(IAsyncResult asyncResult);

        /// <summary>
        /// Starts to release the lock of the given node.
        /// </summary>
        /// <param name="node">The locked node.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The pending operation.</returns>
        IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Ends an unlock operation started with <see cref="BeginExitLock"/>; throws if it failed.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginExitLock"/>.</param>
        void EndExitLock(IAsyncResult asyncResult);
    }
}
