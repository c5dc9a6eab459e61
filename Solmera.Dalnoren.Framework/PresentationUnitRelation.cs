using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Same shape as Relation but not derived from it; holds UnitRelation entries for one unit.
    /// </summary>
    public class PresentationUnitRelation
    {
        /// <summary>
        /// Create a new presentation unit relation
        /// </summary>
        /// <param name="parent"></param>
        public PresentationUnitRelation(IParameter parent)
        {
            // A null parent is rejected here, so ToString never dereferences null.
            PresentationUnit = parent ?? throw new ArgumentNullException(nameof(parent));
            // Starts empty, never null; the getter-only list is fixed, its contents are not.
            Relations = new List<UnitRelation>();
        }

        /// <summary>
        /// Gets the presentation unit
        /// </summary>
        public IParameter PresentationUnit { get; }

        /// <summary>
        /// Gets the List of relations
        /// </summary>
        public List<UnitRelation> Relations { get; }

        /// <summary>
        /// String representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return PresentationUnit.ToString() + ", Count = " + Relations.Count.ToString();
        }
    }
}
