using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    ///     Builder class for creating a view-model for the EchoCurveSuppressedEchoes page.
    /// </summary>
    public class EchoCurveSuppressedEchoesViewModelBuilder : PageBuilder<EchoCurveSuppressedEchoesViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the EchoCurveSuppressedEchoesViewModelBuilder class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page (to notify of dirty flag) - only used for pages in process data tabs.</param>
        public EchoCurveSuppressedEchoesViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            this.Product = new EchoCurveSuppressedEchoesViewModel(uipTools, parentPage);

            // Each flag stays false until its Set method has been called.
            this.Parts["SetSuppressedEchoes"] = false;
            this.Parts["SetSuppressedEchoesTableStatusParameter"] = false;
        }

        public EchoCurveSuppressedEchoesViewModelBuilder SetSuppressedEchoes(IList<string> distanceParameters, IList<string> widthParameters, IList<string> suppressedParameters)
        {
            // distanceParameters sets the row count, so widthParameters and suppressedParameters
            // need at least as many entries.
            for (int i = 0; i < distanceParameters.Count; i++)
            {
                this.Product.DistanceParameters[i] = this.AddParameter(distanceParameters[i]);
                this.Product.WidthParameters[i] = this.AddParameter(widthParameters[i]);

                this.Product.SuppressedEchoRegisters.Add(suppressedParameters[i]);

                // Numbers are 1-based. Both parameters must be FloatParameterViewModel or the cast
                // throws.
                EchoRowData echoRow = new EchoRowData()
                {
                    Number = (uint)(i + 1),
                    Distance = (FloatParameterViewModel)this.Product.DistanceParameters[i],
                    Width = (FloatParameterViewModel)this.Product.WidthParameters[i]
                };

                echoRow.Distance.DeviceParameter.Value.Invalidate();
                echoRow.Width.DeviceParameter.Value.Invalidate();

                this.Product.RowsList.Add(echoRow);
            }

            this.Parts["SetSuppressedEchoes"] = true;

            return this;
        }

        /// <summary>
        /// Sets suppressed echoes table status parameter.
        /// </summary>
        /// <param name="suppressedEchoesTableStatusParameter">SuppressedEchoesTableStatus parameter name.</param>
        /// <returns>Builder instance.</returns>
        public EchoCurveSuppressedEchoesViewModelBuilder SetSuppressedEchoesTableStatusParameter(string suppressedEchoesTableStatusParameter)
        {
            this.Product.SuppressedEchoesTableStatusParameter = this.AddParameter(suppressedEchoesTableStatusParameter);

            this.Parts["SetSuppressedEchoesTableStatusParameter"] = true;

            return this;
        }

        /// <summary>
        /// Registers the parameter and then returns the view-model stored under the same name.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            this.Product.Parameters.AddParameter(parameterName);

            return this.Product.Parameters[parameterName];
        }
    }
}
