/*
 * Three operation kinds numbered 0 to 2; default(OperationType) is Read.
 */
namespace Solmera.Dalnoren.Hart
{
    public enum OperationType
    {
        Read,
        Write,
        Command
    }
}
