using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.UI;
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Provides variable mapping support for the GARTAREX.
    /// </summary>
    public class R5408FieldbusVariableMappingProvider : R5408VariableMappingProvider
    {
        /// <summary>
        /// Initializes a new instance of the R5408VariableMappingProvider.
        /// </summary>
        public R5408FieldbusVariableMappingProvider() : base() { }

        /// <summary>
        /// Initializes a new instance of the R5408VariableMappingProvider.
        /// </summary>
        /// <param name="count">The maximum number of variables supported by the device.</param>
        public R5408FieldbusVariableMappingProvider(int count) : base(count) { }

        /// <summary>
        /// Update the list of supported variables based on the captured response from the device.
        /// </summary>
        public override void UpdateVariableData(ParameterCache parameters)
        {
            // Cleared first so that a failed parse or a zero status leaves no variables from an
            // earlier response.
            ClearVariableData();
            uint writeProtectStatus;

            // Text that does not parse as an unsigned integer leaves the list empty.
            if (uint.TryParse(parameters["CM_HostData-Scratch_49"].DisplayValue, out writeProtectStatus))
            {
                // Variables are collected in ascending bit order and capped at Count, so set bits
                // past the cap are dropped.
                List<uint> variables = new List<uint>(Count);

                // Bit 0
                if ((writeProtectStatus & (1 << 0)) == (1 << 0) && variables.Count < Count && !variables.Contains(0u))
                {
                    variables.Add(0u);
                }

                // Bit 1
                if ((writeProtectStatus & (1 << 1)) == (1 << 1) && variables.Count < Count && !variables.Contains(1u))
                {
                    variables.Add(1u);
                }

                // Bit 4
                if ((writeProtectStatus & (1 << 4)) == (1 << 4) && variables.Count < Count && !variables.Contains(4u))
                {
                    variables.Add(4u);
                }

                // Bit 6
                if ((writeProtectStatus & (1 << 6)) == (1 << 6) && variables.Count < Count && !variables.Contains(5u))
                {
                    // From bit 6 on, the variable number is one below the bit number, so bits 6,
                    // 7, 9 and 10 give variables 5, 6, 8 and 9.
                    variables.Add(5u);
                }

                // Bit 7
                if ((writeProtectStatus & (1 << 7)) == (1 << 7) && variables.Count < Count && !variables.Contains(6u))
                {
                    variables.Add(6u);
                }

                // Bit 9
                if ((writeProtectStatus & (1 << 9)) == (1 << 9) && variables.Count < Count && !variables.Contains(8u))
                {
                    variables.Add(8u);
                }

                // Bit 10
                if ((writeProtectStatus & (1 << 10)) == (1 << 10) && variables.Count < Count && !variables.Contains(9u))
                {
                    variables.Add(9u);
                }

                // Slots are filled from zero in list order. For example, a status of 19 (bits 0, 1
                // and 4) puts variables 0, 1 and 4 in slots 0, 1 and 2.
                for (int index = 0; index < variables.Count; index++)
                {
                    SetVariableData(index, variables[index], parameters);
                }
            }
        }
    }
}
