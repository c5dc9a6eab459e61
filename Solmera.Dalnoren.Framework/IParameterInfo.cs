namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Describes a parameter.
    /// </summary>
    public interface IParameterInfo
    {
        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the size of the parameter value in bytes.
        /// </summary>
        ushort Size { get; }

        /// <summary>
        /// Gets the parameter class.
        /// </summary>
        ParameterClass ParameterClass { get; }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        ParameterType ParameterType { get; }
    }
}
