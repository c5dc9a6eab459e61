/*
 * Concrete Relation with no members of its own; a null parent throws ArgumentNullException in the
 * base constructor.
 */
namespace Solmera.Dalnoren.Framework
{
    public class RefreshRelation : Relation
    {
        public RefreshRelation(IParameter parent) : base(parent)
        {
        }
    }
}
