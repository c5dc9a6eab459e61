/*
 * Fluent builder for the loop test command. Each method copies a group of values onto the one
 * command created in the constructor, flags that group in the parts dictionary, and returns the
 * builder for chaining. Build returns that same instance.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class LoopTestCommandBuilder
    {
        private readonly LoopTestCommand product;
        private readonly Dictionary<string, bool> parts;

        public LoopTestCommandBuilder()
        {
            product = new LoopTestCommand();
            parts = new Dictionary<string, bool>
            {
                { "LoopCurrentRegisters", false },
                { "FixedCurrentModeCommand", false },
                { "AnalogOutputStatus", false }
            };
        }

        public LoopTestCommandBuilder LoopCurrentRegisters(string currentValueRegister, string currentStatusRegister, string analogOutputStatusRegister)
        {
            product.CurrentValueRegister = currentValueRegister;
            product.CurrentStatusRegister = currentStatusRegister;
            product.AnalogOutputStatusRegister = analogOutputStatusRegister;
            parts["LoopCurrentRegisters"] = true;
            return this;
        }

        public LoopTestCommandBuilder FixedCurrentModeCommand(uint commandNumber, uint firstArgument, uint secondArgument)
        {
            product.FixedCurrentModeCommandNumber = commandNumber;
            product.FixedCurrentModeCommandArg1 = firstArgument;
            product.FixedCurrentModeCommandArg2 = secondArgument;
            parts["FixedCurrentModeCommand"] = true;
            return this;
        }

        /// <summary>
        /// Both masks are applied to the analog output status value. The first needs any matching
        /// bit; the second needs all of its bits set.
        /// </summary>
        public LoopTestCommandBuilder AnalogOutputStatus(uint fixedCurrentModeStatus, uint multiDropModeStatus)
        {
            product.FixedCurrentModeStatus = fixedCurrentModeStatus;
            product.MultiDropModeStatus = multiDropModeStatus;
            parts["AnalogOutputStatus"] = true;
            return this;
        }

        /// <summary>
        /// Repeated calls return one shared command.
        /// </summary>
        public LoopTestCommand Build()
        {
            return product;
        }
    }
}
