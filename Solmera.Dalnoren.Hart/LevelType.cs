/*
 * Three outcome levels numbered 0 to 2; default(LevelType) is Success.
 */
namespace Solmera.Dalnoren.Hart
{
    public enum LevelType
    {
        Success,
        Warning,
        Error
    }
}
