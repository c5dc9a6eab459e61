/*
 * View model for the Bluetooth page, holding three parameter view models that its builder assigns.
 * On load it subscribes the device to the connection status parameter once, then runs the base
 * page load.
 */
using System.Linq;

namespace Solmera.Dalnoren.UI.Pages
{
    public class BluetoothViewModel : DevicePageBase
    {
        internal BluetoothViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Bluetooth";
        }

        public override string Name { get { return "Bluetooth"; } }


        public IParameterViewModel RadioStatusParameter { get; internal set; }
        public IParameterViewModel ConnectionStatusParameter { get; internal set; }
        public IParameterViewModel RadioIdParameter { get; internal set; }

        public override void Load()
        {
            // Subscriptions are created only while none exist, so repeated Load calls don't add
            // duplicates.
            if (!this.Subscriptions.Any())
            {
                // ConnectionStatusParameter must already be set by the builder, or this
                // dereference throws.
                var directlyRefreshedParameters = new System.Collections.Generic.List<string>
                {
                    ConnectionStatusParameter.DeviceParameter.Info.Name
                };

                Framework.SubscriptionId subscription = this.UipTools.Device.CreateSubscription(
                    directlyRefreshedParameters, 5000);

                this.Subscriptions.Add(subscription);
            }

            // The base load runs on every call, whether or not a subscription was just made.
            base.Load();
        }
    }
}
