// Stand-in FDI host for tests and the example host (not the vendor's code).
// Implements the FDI device access the UIPs use (FdiConnectionBase): lock, direct access,
// transfer. HART transfers are answered by a SimulatedHartDevice, Foundation Fieldbus transfers (FdiFieldbusConnection,
// FieldbusDataXml.cs) by a SimulatedFieldbusDevice.

using System;
using System.Xml;
using Fdi.DeviceAccess;

namespace Fdi.Host
{
    /// <summary>
    /// The stand-in host's device access: access control, direct access and transfers to a simulated device.
    /// All operations complete at once; errors are thrown by the End... methods.
    /// </summary>
    public class HostDeviceAccess : IDeviceAccess, IAccessControl, IDirectAccess
    {
        private readonly object syncRoot = new object();
        private bool isLocked;
        private bool isDirectAccessOpen;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostDeviceAccess"/> class with an online HART device.
        /// </summary>
        /// <param name="hartDevice">The device that answers HART transfers.</param>
        public HostDeviceAccess(SimulatedHartDevice hartDevice)
            : this(hartDevice, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostDeviceAccess"/> class.
        /// </summary>
        /// <param name="hartDevice">The device that answers HART transfers.</param>
        /// <param name="online">False makes the device unreachable: direct access and transfers fail, so a connect fails.</param>
        public HostDeviceAccess(SimulatedHartDevice hartDevice, bool online)
        {
            this.HartDevice = hartDevice;
            this.OnlineAccessAvailable = online;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostDeviceAccess"/> class with a Foundation Fieldbus device.
        /// </summary>
        /// <param name="fieldbusDevice">The device that answers Fieldbus transfers.</param>
        /// <param name="online">False makes the device unreachable: direct access and transfers fail, so a connect fails.</param>
        public HostDeviceAccess(SimulatedFieldbusDevice fieldbusDevice, bool online = true)
        {
            this.FieldbusDevice = fieldbusDevice;
            this.OnlineAccessAvailable = online;
        }

        /// <summary>
        /// Gets the device that answers HART transfers.
        /// </summary>
        public SimulatedHartDevice HartDevice { get; }

        /// <summary>
        /// Gets the device that answers Foundation Fieldbus transfers.
        /// </summary>
        public SimulatedFieldbusDevice FieldbusDevice { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is online. While false, direct access cannot be opened
        /// and transfers fail.
        /// </summary>
        public bool OnlineAccessAvailable { get; set; }

        /// <summary>
        /// Gets a value indicating whether the device node is locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isLocked;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether direct access is open.
        /// </summary>
        public bool IsDirectAccessOpen
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isDirectAccessOpen;
                }
            }
        }

        /// <summary>
        /// Gets the locking service (this object).
        /// </summary>
        public IAccessControl AccessControl
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the direct access service (this object).
        /// </summary>
        public IDirectAccess DirectAccess
        {
            get { return this; }
        }

        /// <summary>
        /// Locks the node. An online node can only be locked while the device is online.
        /// </summary>
        /// <param name="node">The node to lock.</param>
        /// <param name="lockContext">The lock context (not checked).</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public IAsyncResult BeginInitLock(NodeSpecifier node, string lockContext, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Run(
                () =>
                {
                    if (node == null)
                    {
                        throw new ArgumentNullException(nameof(node));
                    }

                    lock (this.syncRoot)
                    {
                        if (node.Online && !this.OnlineAccessAvailable)
                        {
                            throw new InvalidOperationException("The device is not online.");
                        }

                        this.isLocked = true;
                    }

                    return null;
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Ends <see cref="BeginInitLock"/>; throws if the lock failed.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginInitLock"/>.</param>
        public void EndInitLock(IAsyncResult asyncResult)
        {
            CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>
        /// Releases the lock.
        /// </summary>
        /// <param name="node">The locked node.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Run(
                () =>
                {
                    lock (this.syncRoot)
                    {
                        this.isLocked = false;
                    }

                    return null;
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Ends <see cref="BeginExitLock"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginExitLock"/>.</param>
        public void EndExitLock(IAsyncResult asyncResult)
        {
            CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>
        /// Opens direct access; needs the lock and an online device.
        /// </summary>
        /// <param name="accessContext">The access context (not checked).</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public IAsyncResult BeginInitDirectAccess(string accessContext, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Run(
                () =>
                {
                    lock (this.syncRoot)
                    {
                        if (!this.OnlineAccessAvailable)
                        {
                            throw new InvalidOperationException("The device is not online.");
                        }

                        if (!this.isLocked)
                        {
                            throw new InvalidOperationException("Direct access needs the device lock.");
                        }

                        this.isDirectAccessOpen = true;
                    }

                    return null;
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Ends <see cref="BeginInitDirectAccess"/>; throws if direct access could not be opened.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginInitDirectAccess"/>.</param>
        public void EndInitDirectAccess(IAsyncResult asyncResult)
        {
            CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>
        /// Closes direct access.
        /// </summary>
        /// <param name="force">Not used.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public IAsyncResult BeginExitDirectAccess(bool force, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Run(
                () =>
                {
                    lock (this.syncRoot)
                    {
                        this.isDirectAccessOpen = false;
                    }

                    return null;
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Ends <see cref="BeginExitDirectAccess"/>.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginExitDirectAccess"/>.</param>
        public void EndExitDirectAccess(IAsyncResult asyncResult)
        {
            CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>
        /// Transfers one request to the device; needs open direct access and an online device.
        /// </summary>
        /// <param name="sendData">The request XML.</param>
        /// <param name="callback">Called when the operation has completed.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Run(
                () =>
                {
                    lock (this.syncRoot)
                    {
                        if (!this.OnlineAccessAvailable)
                        {
                            throw new InvalidOperationException("The device is not online.");
                        }

                        if (!this.isDirectAccessOpen)
                        {
                            throw new InvalidOperationException("Direct access is not open.");
                        }
                    }

                    return this.Transfer(sendData);
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Ends <see cref="BeginTransfer"/>; throws if the transfer failed.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="BeginTransfer"/>.</param>
        /// <returns>The reply XML.</returns>
        public string EndTransfer(IAsyncResult asyncResult)
        {
            return (string)CompletedAsyncResult.End(asyncResult);
        }

        /// <summary>
        /// Answers one request by its profile namespace: HART by <see cref="TransferHart"/>, Fieldbus by
        /// <see cref="TransferFieldbus"/>.
        /// </summary>
        /// <param name="sendData">The request XML.</param>
        /// <returns>The reply XML.</returns>
        protected virtual string Transfer(string sendData)
        {
            var document = new XmlDocument();
            document.LoadXml(sendData);

            string profile = document.DocumentElement.NamespaceURI;
            if (profile == HartTransferXml.Namespace)
            {
                return this.TransferHart(document.DocumentElement);
            }

            if (profile == FieldbusTransferXml.Namespace)
            {
                return this.TransferFieldbus(document.DocumentElement);
            }

            throw new NotSupportedException("Unknown transfer profile '" + profile + "'.");
        }

        /// <summary>
        /// Answers a HART request (sendData) from <see cref="HartDevice"/> with a receiveData reply.
        /// </summary>
        /// <param name="sendData">The root element of the request.</param>
        /// <returns>The reply XML.</returns>
        protected virtual string TransferHart(XmlElement sendData)
        {
            if (this.HartDevice == null)
            {
                throw new InvalidOperationException("No HART device is attached to the host.");
            }

            uint command;
            byte[] request = HartTransferXml.ReadSendData(sendData, out command);

            byte[] reply = command <= ushort.MaxValue
                ? this.HartDevice.ProcessCommand((ushort)command, request)
                : this.HartDevice.CommandNotImplementedReply();

            return HartTransferXml.WriteReceiveData(command, reply);
        }

        /// <summary>
        /// Answers a Foundation Fieldbus request (sendData) from <see cref="FieldbusDevice"/> with a receiveData reply.
        /// </summary>
        /// <param name="sendData">The root element of the request.</param>
        /// <returns>The reply XML.</returns>
        protected virtual string TransferFieldbus(XmlElement sendData)
        {
            if (this.FieldbusDevice == null)
            {
                throw new InvalidOperationException("No Fieldbus device is attached to the host.");
            }

            string operation;
            uint index;
            uint subIndex;
            byte[] data = FieldbusTransferXml.ReadSendData(sendData, out operation, out index, out subIndex);

            ushort errorClass;
            short additionalCode;
            byte[] reply = new byte[0];
            if (operation == "WRITE")
            {
                this.FieldbusDevice.Write(index, subIndex, data, out errorClass, out additionalCode);
            }
            else if (operation == "READ")
            {
                reply = this.FieldbusDevice.Read(index, subIndex, out errorClass, out additionalCode);
            }
            else
            {
                throw new NotSupportedException("The Fieldbus operation " + operation + " is not simulated.");
            }

            return FieldbusTransferXml.WriteReceiveData(reply, errorClass, additionalCode);
        }
    }
}
