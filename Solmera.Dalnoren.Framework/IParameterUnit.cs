using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The unit of a parameter: a constant text or another parameter holding the unit.
    /// </summary>
    public interface IParameterUnit : IDisposable
    {
        /// <summary>
        /// Raised when the unit changes.
        /// </summary>
        event EventHandler<EventArgs> DeviceUnitChanged;

        /// <summary>
        /// Gets or sets the parameter holding the unit.
        /// </summary>
        IParameter DeviceUnit { get; set; }

        /// <summary>
        /// Gets the kind of unit.
        /// </summary>
        ParameterUnitType DeviceUnitType { get; }

        /// <summary>
        /// Gets or sets the constant unit text.
        /// </summary>
        string ConstantUnit { get; set; }
    }
}
