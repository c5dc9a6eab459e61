/*
 * Holds the five parts of a parameter: info, validation, value, unit and access. All are required
 * non-null and fixed at construction. The constructor is internal, so instances come from
 * ParameterFactory. Disposal releases value, unit and access once and leaves info and validation
 * alone.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Container for all parameter details
    /// </summary>
    public class Parameter : IParameter
    {
        /// <summary>
        /// Makes every Dispose call after the first do nothing.
        /// </summary>
        private bool disposed = false;

        internal Parameter(IParameterInfo info, IParameterValidation validation, IParameterValue value,
            IParameterUnit unit, IParameterAccess access)
        {
            // Each part is checked separately, so the exception names the one that is missing.
            Info = info ?? throw new ArgumentNullException("info");
            Validation = validation ?? throw new ArgumentNullException("validation");
            Value = value ?? throw new ArgumentNullException("value");
            Unit = unit ?? throw new ArgumentNullException("unit");
            Access = access ?? throw new ArgumentNullException("access");
        }

        /// <seealso cref="IParameter.Info"/>
        public IParameterInfo Info { get; }

        /// <seealso cref="IParameter.Value"/>
        public IParameterValue Value { get; }

        /// <seealso cref="IParameter.Validation"/>
        public IParameterValidation Validation { get; }

        /// <seealso cref="IParameter.Unit"/>
        public IParameterUnit Unit { get; }

        /// <seealso cref="IParameter.Access"/>
        public IParameterAccess Access { get; }

        /// <summary>
        /// Releases all resources used by this Parameter
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Info and Validation are not disposed. Disposing a ParameterUnit also
                // unsubscribes it from any linked device unit parameter.
                Value.Dispose();
                Unit.Dispose();
                Access.Dispose();
            }

            disposed = true;
        }
    }
}
