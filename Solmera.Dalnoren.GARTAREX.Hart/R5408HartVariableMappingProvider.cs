namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Provides the variable mapping of the GARTAREX HART device: the device variables assigned to the primary
    /// variable (AoutCtrl-PVAssignment) and to the secondary, tertiary and quaternary variables (CM_VarMap-V1..V3).
    /// </summary>
    public class R5408HartVariableMappingProvider : R5408VariableMappingProvider
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R5408HartVariableMappingProvider" /> class.
        /// </summary>
        public R5408HartVariableMappingProvider()
        {
            // The parameterless and count constructors default to GWR, the only
            // SupportedTransmitterModels value.
            this.TransmitterModel = SupportedTransmitterModels.GWR;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R5408HartVariableMappingProvider" /> class.
        /// </summary>
        /// <param name="count">Number of mapped variables</param>
        public R5408HartVariableMappingProvider(int count)
            : base(count)
        {
            this.TransmitterModel = SupportedTransmitterModels.GWR;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R5408HartVariableMappingProvider" /> class for a transmitter model.
        /// </summary>
        /// <param name="transmitterModel">The transmitter model of the device</param>
        public R5408HartVariableMappingProvider(SupportedTransmitterModels transmitterModel)
        {
            // This constructor does not pass a count, so Count is whatever the base parameterless
            // constructor sets.
            this.TransmitterModel = transmitterModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the transmitter model of the device.
        /// </summary>
        public SupportedTransmitterModels TransmitterModel { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Update variable mapping in accordance to new values of mapping parameters
        /// </summary>
        /// <param name="parameters">Parameter cache containing new values of mapping parameters</param>
        public override void UpdateVariableData(ParameterCache parameters)
        {
            // Cleared first, so slots with no valid mapping end up empty instead of keeping
            // earlier data.
            this.ClearVariableData();

            List<uint> mapping = new List<uint>(this.Count);
            // List position decides the slot: the PV assignment first, then V1 to V3. Null
            // parameters, display values that do not parse as uint, and repeats are skipped, and
            // at most Count entries are kept. Example: PV=0, V1=1, V2=0, V3=4 gives [0, 1, 4], so
            // slot 2 holds 4.
            foreach (string mappingParameter in new[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" })
            {
                IParameterViewModel parameter = parameters[mappingParameter];
                uint parameterValue;
                if (mapping.Count < this.Count && parameter != null
                    && uint.TryParse(parameter.DisplayValue, out parameterValue) && !mapping.Contains(parameterValue))
                {
                    mapping.Add(parameterValue);
                }
            }

            for (int i = 0; i < mapping.Count; ++i)
            {
                this.SetVariableData(i, mapping[i], parameters);
            }
        }

        #endregion
    }
}
