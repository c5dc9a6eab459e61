using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A point of a table (strapping table, scaled variable table): an input and an output float value, each
    /// kept in a local parameter and entered in its presentation unit.
    /// </summary>
    public class FloatParameterPair : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatParameterPair"/> class with two empty values.
        /// </summary>
        public FloatParameterPair()
        {
            // Each value is its own local parameter, so a point is edited without writing to the
            // device.
            this.InputValue = CreateValue("InputValue");
            this.OutputValue = CreateValue("OutputValue");
        }

        /// <summary>
        /// Gets the input value of the point (for example the level).
        /// </summary>
        public IParameterViewModel InputValue { get; }

        /// <summary>
        /// Gets the output value of the point (for example the volume).
        /// </summary>
        public IParameterViewModel OutputValue { get; }

        /// <summary>
        /// Releases both values.
        /// </summary>
        public void Dispose()
        {
            this.InputValue.Dispose();
            this.OutputValue.Dispose();
            // The pair created these parameters, so it also disposes them, after the view models
            // that use them.
            this.InputValue.DeviceParameter.Dispose();
            this.OutputValue.DeviceParameter.Dispose();
        }

        private static IParameterViewModel CreateValue(string name)
        {
            IParameter parameter = ParameterFactory.Create(
                new ParameterInfo(name, ParameterClass.Local, ParameterType.Float, 4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0f));
            // With no presentation unit and no converter, values are shown and entered without
            // conversion.
            return new FloatParameterViewModel(parameter, null, ParameterHandling.UserConvertedValue, null);
        }
    }
}
