/*
 * Builds a BluetoothViewModel in steps. The constructor creates the product and marks the
 * SetBluetoothParameters part as not done. That method registers three named parameters on the
 * product, stores their view models in its properties and marks the part done.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class BluetoothViewModelBuilder : PageBuilder<BluetoothViewModel>
    {
        public BluetoothViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            this.Product = new BluetoothViewModel(uipTools, parentPage);
            this.Parts["SetBluetoothParameters"] = false;
        }

        public BluetoothViewModelBuilder SetBluetoothParameters(
            string bluetoothRadioStatusParameter,
            string bluetoothStatusParameter,
            string bluetoothRadioIdParameter)
        {
            // The radio status is registered read-only, while the other two use the default
            // BinaryValueView handling.
            this.Product.RadioStatusParameter = this.AddParameter(bluetoothRadioStatusParameter, Framework.ParameterHandling.Readonly);
            this.Product.ConnectionStatusParameter = this.AddParameter(bluetoothStatusParameter);
            this.Product.RadioIdParameter = this.AddParameter(bluetoothRadioIdParameter);

            this.Parts["SetBluetoothParameters"] = true;
            // Returns the builder so calls can be chained.
            return this;
        }

        private IParameterViewModel AddParameter(string parameterName, Framework.ParameterHandling parameterHandling = Framework.ParameterHandling.BinaryValueView)
        {
            // Registers the name on the product's parameter collection, then reads back the view
            // model stored under that same name.
            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
    }
}
