namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The limits and default value of a parameter.
    /// </summary>
    public interface IParameterValidation
    {
        /// <summary>
        /// Gets the default value.
        /// </summary>
        object GetDefaultValue();

        /// <summary>
        /// Takes the limits of another validation of the same kind.
        /// </summary>
        /// <returns>'True' if the validation was updated.</returns>
        bool Update(IParameterValidation validation);
    }
}
