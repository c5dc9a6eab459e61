// Simulated device of the stand-in FDI host, for tests and the example host (not the vendor's code).
// What the simulated Solmera HART and Fieldbus devices share: read-only registers, the paid software options register
// ("DeviceInfo-SwFuncActive", not purchased until a test sets it), the 65k commands received and the logs
// (SimulatedDeviceLogs), which answer the log commands.

using System;
using System.Collections.Generic;

namespace Fdi.Host
{
    /// <summary>
    /// Base of the simulated Solmera devices.
    /// </summary>
    public abstract class SimulatedSolmeraDevice
    {
        private readonly HashSet<ushort> readOnlyRegisters = new HashSet<ushort>();
        private readonly List<Received65kCommand> received65kCommands = new List<Received65kCommand>();
        private uint purchasedOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedSolmeraDevice"/> class without a software options register.
        /// </summary>
        protected SimulatedSolmeraDevice()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedSolmeraDevice"/> class.
        /// </summary>
        /// <param name="optionsRegisterType">Register space of the software options ("DeviceInfo-SwFuncActive").</param>
        /// <param name="optionsRegisterAddress">Address of the software options register. It reads as the purchased
        /// options (0 until <see cref="SetPurchasedOptions"/>) and cannot be written by the UIP or set as a register.</param>
        protected SimulatedSolmeraDevice(SimulatedRegisterType optionsRegisterType, ushort optionsRegisterAddress)
        {
            this.HasOptionsRegister = true;
            this.OptionsRegisterType = optionsRegisterType;
            this.OptionsRegisterAddress = optionsRegisterAddress;
        }

        /// <summary>
        /// Gets a copy of the 65k commands received so far, oldest first.
        /// </summary>
        public IList<Received65kCommand> Received65kCommands
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.received65kCommands.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the logs and the live echo curve of the device, which a test fills.
        /// </summary>
        public SimulatedDeviceLogs Logs { get; } = new SimulatedDeviceLogs();

        /// <summary>
        /// Gets the lock of the device state.
        /// </summary>
        protected object SyncRoot { get; } = new object();

        /// <summary>
        /// Gets a value indicating whether the device has a software options register.
        /// </summary>
        protected bool HasOptionsRegister { get; }

        /// <summary>
        /// Gets the register space of the software options register.
        /// </summary>
        protected SimulatedRegisterType OptionsRegisterType { get; }

        /// <summary>
        /// Gets the address of the software options register.
        /// </summary>
        protected ushort OptionsRegisterAddress { get; }

        /// <summary>
        /// Gets the purchased software options (0 until <see cref="SetPurchasedOptions"/>).
        /// </summary>
        protected uint PurchasedOptions
        {
            get { return this.purchasedOptions; }
        }

        /// <summary>
        /// Makes a holding register read-only: writes to it are refused.
        /// </summary>
        /// <param name="address">Holding register address.</param>
        public void SetReadOnly(ushort address)
        {
            lock (this.SyncRoot)
            {
                this.readOnlyRegisters.Add(address);
            }
        }

        /// <summary>
        /// Sets the purchased software options (bits of the software options register). Only a test calls this;
        /// until then the options read as not purchased (0).
        /// </summary>
        /// <param name="options">The option bits.</param>
        public void SetPurchasedOptions(uint options)
        {
            lock (this.SyncRoot)
            {
                if (!this.HasOptionsRegister)
                {
                    throw new InvalidOperationException("The device was created without a software options register.");
                }

                this.purchasedOptions = options;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a holding register was made read-only.
        /// </summary>
        /// <param name="address">Holding register address.</param>
        /// <returns>True if writes to it are refused.</returns>
        protected bool IsReadOnly(int address)
        {
            return this.readOnlyRegisters.Contains((ushort)address);
        }

        /// <summary>
        /// Records a received 65k command; a log command fills its raw area.
        /// </summary>
        /// <param name="command">The command.</param>
        protected void Add65kCommand(Received65kCommand command)
        {
            this.received65kCommands.Add(command);
            this.Logs.Serve(command, this.WriteRawData);
        }

        /// <summary>
        /// Writes bytes into holding registers as a raw read gives them back (16-bit words, each little-endian).
        /// Called under the device lock.
        /// </summary>
        /// <param name="address">The holding register of the first word.</param>
        /// <param name="data">The bytes (an even count).</param>
        protected abstract void WriteRawData(int address, byte[] data);
    }
}
