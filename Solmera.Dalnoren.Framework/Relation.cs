using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Parent is checked once here, so every subclass always has a non-null Parent.
    /// </summary>
    public abstract class Relation
    {
        /// <summary>
        /// constructor pf object
        /// </summary>
        /// <param name="parent"></param>
        public Relation(IParameter parent)
        {
            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            // Begins empty; callers add children to this list directly, as there is no setter.
            Children = new List<IParameter>();
        }

        /// <summary>
        /// Gets the parent parameter
        /// </summary>
        public IParameter Parent { get; }

        /// <summary>
        /// Gets the List of relation parameter
        /// </summary>
        public List<IParameter> Children { get; }

        /// <summary>
        /// return string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A new relation prints its parent followed by ", Count = 0".
            return Parent.ToString() + ", Count = " + Children.Count.ToString();
        }
    }    
}
