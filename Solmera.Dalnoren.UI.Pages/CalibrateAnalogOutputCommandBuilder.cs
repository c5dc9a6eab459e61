/*
 * Fluent builder that fills in a calibrate-analog-output command, whose properties can only be set
 * from inside this assembly. Each method copies one group of values onto the single command
 * created in the constructor, flags that group in the parts dictionary, and returns the builder
 * for chaining. Build hands back that same instance.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class CalibrateAnalogOutputCommandBuilder
    {
        private readonly CalibrateAnalogOutputCommand product;
        private readonly Dictionary<string, bool> parts;

        public CalibrateAnalogOutputCommandBuilder()
        {
            product = new CalibrateAnalogOutputCommand();
            parts = new Dictionary<string, bool>
            {
                { "LoopCurrentRegisters", false },
                { "FixedCurrentModeCommand", false },
                { "AnalogOutputStatus", false }
            };
        }

        /// <summary>
        /// The first two registers are re-read after a fixed-current exit; the third is the one
        /// tested against the mask.
        /// </summary>
        public CalibrateAnalogOutputCommandBuilder LoopCurrentRegisters(string currentValueRegister, string currentStatusRegister, string analogOutputStatusRegister)
        {
            product.CurrentValueRegister = currentValueRegister;
            product.CurrentStatusRegister = currentStatusRegister;
            product.AnalogOutputStatusRegister = analogOutputStatusRegister;
            parts["LoopCurrentRegisters"] = true;
            return this;
        }

        public CalibrateAnalogOutputCommandBuilder FixedCurrentModeCommand(uint commandNumber, uint firstArgument, uint secondArgument)
        {
            product.FixedCurrentModeCommandNumber = commandNumber;
            product.FixedCurrentModeCommandArg1 = firstArgument;
            product.FixedCurrentModeCommandArg2 = secondArgument;
            parts["FixedCurrentModeCommand"] = true;
            return this;
        }

        /// <summary>
        /// The mask is combined with the status register value by bitwise AND, and any nonzero
        /// result means fixed-current mode.
        /// </summary>
        public CalibrateAnalogOutputCommandBuilder AnalogOutputStatus(uint fixedCurrentModeStatus)
        {
            product.FixedCurrentModeStatus = fixedCurrentModeStatus;
            parts["AnalogOutputStatus"] = true;
            return this;
        }

        /// <summary>
        /// Returns the same object on every call, so building twice yields one shared command.
        /// </summary>
        public CalibrateAnalogOutputCommand Build()
        {
            return product;
        }
    }
}
