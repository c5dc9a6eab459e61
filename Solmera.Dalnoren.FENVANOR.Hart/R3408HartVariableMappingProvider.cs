namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Provides methods to access user defined FENVANOR iXXXVar parameters
    /// </summary>
    public class R3408HartVariableMappingProvider : R3408VariableMappingProvider
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R3408HartVariableMappingProvider" /> class.
        /// </summary>
        public R3408HartVariableMappingProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R3408HartVariableMappingProvider" /> class.
        /// </summary>
        /// <param name="count">Number of user defined iXXXVar parameters</param>
        public R3408HartVariableMappingProvider(int count)
            : base(count)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update variable mapping in accordance to new values of mapping parameters
        /// </summary>
        /// <param name="parameters">Parameter cache containing new values of mapping parameters</param>
        public override void UpdateVariableData(ParameterCache parameters)
        {
            // Earlier slots are cleared first, so entries from a previous mapping do not remain
            // when fewer values are found now.
            this.ClearVariableData();

            List<uint> mapping = new List<uint>(this.Count);
            uint parameterValue;

            // Sources fill slots in fixed priority: PV assignment, then V1, V2 and V3. A display
            // value that does not parse, or a number already taken, is skipped. No source is added
            // once Count slots are filled. For example, PV=5, V1=5, V2=7 and Count=2 give [5, 7].
            if (mapping.Count < this.Count && uint.TryParse(parameters["AoutCtrl-PVAssignment"].DisplayValue, out parameterValue) && !mapping.Contains(parameterValue))
            {
                // AoutCtrl-PVAssignment
                mapping.Add(parameterValue);
            }

            if (mapping.Count < this.Count && uint.TryParse(parameters["CM_VarMap-V1"].DisplayValue, out parameterValue) && !mapping.Contains(parameterValue))
            {
                // CM_VarMap-V1
                mapping.Add(parameterValue);
            }

            if (mapping.Count < this.Count && uint.TryParse(parameters["CM_VarMap-V2"].DisplayValue, out parameterValue) && !mapping.Contains(parameterValue))
            {
                // CM_VarMap-V2
                mapping.Add(parameterValue);
            }

            if (mapping.Count < this.Count && uint.TryParse(parameters["CM_VarMap-V3"].DisplayValue, out parameterValue) && !mapping.Contains(parameterValue))
            {
                // CM_VarMap-V3
                mapping.Add(parameterValue);
            }

            // Slot i is the position in the deduplicated list, not the source parameter. If a
            // source is skipped, later values move up a slot.
            for (int i = 0; i < mapping.Count; ++i)
            {
                this.SetVariableData(i, mapping[i], parameters);
            }
        }

        #endregion
    }
}
