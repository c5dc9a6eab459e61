namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Used to instantiate <see cref="StopSimulationFixedCurrentCommand"/>
    /// in order to enforce the proper construction process and values for proper functioning.
    /// </summary>
    public class StopSimulationFixedCurrentCommandBuilder
    {
        /// <summary>
        /// This single instance is created up front and returned by Build. Setters called after
        /// Build change the command already handed out, and every Build call returns the same
        /// object.
        /// </summary>
        private readonly StopSimulationFixedCurrentCommand product;

        private bool setProofTestRegistersCalled;
        private bool setLoopCurrentRegistersCalled;
        private bool setExitFixedCurrentModeCommandCalled;
        private bool setProofTestStopCommandCalled;
        private bool setProofTestInactiveStateCalled;
        private bool setAnalogOutputStatusesCalled;

        /// <summary>
        /// These values pass straight through as the stop command number and its first argument.
        /// </summary>
        public StopSimulationFixedCurrentCommandBuilder(uint stopSimulationCommand, uint stopSimulationCommandParameterValue)
        {
            this.product = new StopSimulationFixedCurrentCommand(stopSimulationCommand, stopSimulationCommandParameterValue);
        }

        /// <summary>
        /// Sets the minimum required configuration for the Proof Test registers.
        /// </summary>
        /// <param name="proofTestStateRegister">HLA symbolic name for the register holding the Proof Test State.</param>
        /// <param name="proofTestStatusRegister">HLA symbolic name for the register holding the Proof Test Status.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetProofTestRegisters(string proofTestStateRegister, string proofTestStatusRegister)
        {
            // The state register is read on every run after a successful stop. The status register
            // is read only when stopping the proof test times out.
            this.product.ProofTestStateRegister = proofTestStateRegister;
            this.product.ProofTestStatusRegister = proofTestStatusRegister;
            this.setProofTestRegistersCalled = true;
            return this;
        }

        /// <summary>
        /// Sets the configuration for the Analog Output registers.
        /// </summary>
        /// <param name="currentValueRegister">HLA symbolic name for the register holding the Loop Current value.</param>
        /// <param name="currentStatusRegister">HLA symbolic name for the register holding the Loop Current Status.</param>
        /// <param name="analogOutputStatusRegister">HLA symbolic name for the register holding the Analog Output Status.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetLoopCurrentRegisters(string currentValueRegister, string currentStatusRegister, string analogOutputStatusRegister)
        {
            // The analog output status register decides whether fixed current mode is exited. The
            // other two registers are only read again after a successful exit.
            this.product.CurrentValueRegister = currentValueRegister;
            this.product.CurrentStatusRegister = currentStatusRegister;
            this.product.AnalogOutputStatusRegister = analogOutputStatusRegister;
            this.setLoopCurrentRegistersCalled = true;
            return this;
        }

        /// <summary>
        /// Sets the Exit Fixed Current Mode command information.
        /// </summary>
        /// <param name="commandNumber">The 65K command number.</param>
        /// <param name="commandParameter">The 65K command parameter.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetExitFixedCurrentModeCommand(uint commandNumber, uint commandParameter)
        {
            // Used only when the fixed current bit is set and the multidrop bit is clear. Calling
            // this again overwrites the earlier values.
            this.product.ExitFixedCurrentModeCommand = commandNumber;
            this.product.ExitFixedCurrentModeCommandParameter = commandParameter;
            this.setExitFixedCurrentModeCommandCalled = true;
            return this;
        }

        /// <summary>
        /// Sets the Proof Test command number.
        /// </summary>
        /// <param name="commandNumber">The command number.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetProofTestStopCommand(uint commandNumber)
        {
            // Sent only when the state register shows the device is in proof test.
            this.product.ProofTestStopCommandNumber = commandNumber;
            this.setProofTestStopCommandCalled = true;
            return this;
        }

        /// <summary>
        /// Sets the Proof Test state HLA code for inactive state.
        /// </summary>
        /// <param name="inactiveStateValue">The HLA code for inactive state.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetProofTestInactiveState(int inactiveStateValue)
        {
            // Compared with uint reads after widening to long, so a negative value never matches a
            // read state.
            this.product.StateHlaInactive = inactiveStateValue;
            this.setProofTestInactiveStateCalled = true;
            return this;
        }

        /// <summary>
        /// Sets the mask values for the Analog Output Status.
        /// </summary>
        /// <param name="multiDropStatus">Mask value for Multidrop status.</param>
        /// <param name="fixedCurrentModeStatus">Mask value for Fixed Current mode.</param>
        /// <returns>The <see cref="StopSimulationFixedCurrentCommandBuilder"/> instance.</returns>
        public StopSimulationFixedCurrentCommandBuilder SetAnalogOutputStatuses(uint multiDropStatus, uint fixedCurrentModeStatus)
        {
            // The multidrop mask comes first; swapping the two arguments reverses the exit
            // decision.
            this.product.MultiDropStatus = multiDropStatus;
            this.product.FixedCurrentModeStatus = fixedCurrentModeStatus;
            this.setAnalogOutputStatusesCalled = true;
            return this;
        }

        /// <summary>
        /// Builds the command.
        /// </summary>
        /// <returns>A <see cref="StopSimulationFixedCurrentCommand"/></returns>
        public StopSimulationFixedCurrentCommand Build()
        {
            return this.product;
        }
    }
}
