/*
 * Concrete Relation held in PresentationUnitRelation.Relations; a null parent throws
 * ArgumentNullException in the base constructor.
 */
namespace Solmera.Dalnoren.Framework
{
    public class UnitRelation : Relation
    {
        public UnitRelation(IParameter parent) : base(parent)
        {
        }
    }
}
