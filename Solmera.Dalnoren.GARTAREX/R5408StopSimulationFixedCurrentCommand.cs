using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.Framework;
using System;

namespace Solmera.Dalnoren.GARTAREX
{
    public class R5408StopSimulationFixedCurrentCommand : StopSimulationFixedCurrentCommand
    {
        public R5408StopSimulationFixedCurrentCommand() :base(71, 9999)//Stop Simulation is Command 71, change the operating mode to current
        {
            this.MultiDropStatus = 0x04;
            this.FixedCurrentModeStatus = 0x08;
            this.ExitFixedCurrentModeCommand = 1;
            this.ExitFixedCurrentModeCommandParameter = 0XBADBAD;
            this.CurrentValueRegister = R5408Parameters.LoopCurrentValue;
            this.CurrentStatusRegister = R5408Parameters.LoopCurrentStatus;
            this.AnalogOutputStatusRegister = "AoutInfo-AoutStatus";
            this.ProofTestStateRegister = "PM_HLA_Info-State";
            this.ProofTestStatusRegister = "PM_HLA_Info-Status";
            base.ProofTestStopCommandNumber = 20201;// EXIT_LOOP_TEST
        }

        /// <summary>
        /// PTCI1-153 When using a 5408 with GSW 1.C0 and later, we need to use AUX/PV Loop Test, instead of Proof Test
        /// </summary>
        /// <returns>True if currently in an Instruments Proof/Loop Test, and using GSW 1.C0 or newer</returns>
        protected override bool IsInProofTest()
        {
            //Check for newer GSW
            string connectedGSW = this.UipTools.Device.DeviceInformation.GswRevision;

            // Revisions are compared through their ini files, the connected one from the physical
            // device and the reference from the default location.
            IniFileInfo connectedGSWIniFile = new IniFileInfo($"File_{connectedGSW}.ini", DeviceFileLocationType.PhysicalDevice);
            IniFileInfo firstGSWWithLoopTest = new IniFileInfo("File_1C0.ini");

            // This uses the same ordering as IsGswRevisionActual, and revision 1C0 itself counts
            // as having loop test.
            bool hasLoopTest = connectedGSWIniFile.CompareTo(firstGSWWithLoopTest) >= 0;

            // The && short-circuits, so on older GSW the base check never runs and the result is
            // always false.
            return hasLoopTest && base.IsInProofTest();
        }
    }
}
