/*
 * Lists four binding kinds, numbered 0 to 3 in declaration order.
 */
namespace Solmera.Dalnoren.Hart
{
    public enum BindType
    {
        Variable,
        Index,
        Expression,
        Comparison,
    }
}
