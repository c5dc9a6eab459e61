using System;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A unique identifier: each new instance of <typeparamref name="T"/> gets the next number.
    /// </summary>
    public abstract class BaseId<T> : IEquatable<T>
        where T : BaseId<T>
    {
        private static int lastId;

        protected BaseId()
        {
            // The counter is static per closed type T, so each identifier type numbers from 1 on
            // its own. Interlocked keeps the numbers unique across threads.
            this.Id = Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// Gets the number of the identifier.
        /// </summary>
        public int Id { get; }

        public bool Equals(T other)
        {
            return other != null && other.Id == this.Id;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as T);
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        public override string ToString()
        {
            return typeof(T).Name + " " + this.Id;
        }
    }
}
