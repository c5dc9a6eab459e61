using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A device or local parameter with its description, validation, value, unit and access.
    /// </summary>
    public interface IParameter : IDisposable
    {
        /// <summary>
        /// Gets the parameter description.
        /// </summary>
        IParameterInfo Info { get; }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        IParameterValue Value { get; }

        /// <summary>
        /// Gets the parameter validation.
        /// </summary>
        IParameterValidation Validation { get; }

        /// <summary>
        /// Gets the parameter unit.
        /// </summary>
        IParameterUnit Unit { get; }

        /// <summary>
        /// Gets the parameter access.
        /// </summary>
        IParameterAccess Access { get; }
    }
}
