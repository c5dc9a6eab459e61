/*
 * Declares a delegate taking a sender and ProofTestStepFinishedArgs, for finished proof test
 * steps.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public delegate void ProofTestStepFinishedHandler(object sender, ProofTestStepFinishedArgs args);
}
