/*
 * Enumerates step value kinds: Current is 0, Level 1, SmartEchoLevel 2.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public enum PtStepHandledValueType
    {
        Current = 0,
        Level,
        SmartEchoLevel
    }
}
