/*
 * Backs the configurable status bar with live device values. The constructor registers the tag,
 * serial number, software revision, model code and alert summary parameters for reading, and hooks
 * change handlers on the tag and alert summary ones. Initialize then subscribes the alert summary
 * parameter alone for periodic updates. When a watched DisplayValue changes, the tag is recomputed
 * from the tag list, and the alert summary is mapped through a supplied delegate to an integer.
 * Dispose removes those handlers once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ConfigStatusBarViewModel : DevicePageBase
    {
        /// <summary>
        /// Tag parameter names in priority order; the first one with a non-empty display value
        /// supplies Tag.
        /// </summary>
        private readonly List<string> tags = new List<string>();

        private readonly string alertSummaryParameterName;
        /// <summary>
        /// Maps the raw alert summary number to the value exposed as AlertSummary. When this is
        /// null, the summary is never updated.
        /// </summary>
        private readonly Func<uint, int> provideAlertSummaryStatus;

        private string tag;
        /// <summary>
        /// -1 stays in place until a parseable alert summary arrives.
        /// </summary>
        private int alertSummary = -1;
        private bool disposed;

        public ConfigStatusBarViewModel(UipUiTools uipTools, IPage parentPage, ConfigStatusBarInitInfo initInfo)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_StatusBar";

            // A null or empty list leaves tags empty, so RefreshTag always falls back to the none
            // string.
            if (initInfo.TagParameters != null && initInfo.TagParameters.Count > 0)
            {
                tags.AddRange(initInfo.TagParameters);

                foreach (var tagParameter in tags)
                {
                    Parameters.AddParameter(tagParameter, ParameterHandling.Read);
                    Parameters[tagParameter].PropertyChanged += TagParameterChanged;
                }
            }

            DeviceType = DeviceTypeProvider.GetFullName(initInfo.DeviceType);
            Protocol = ProtocolTypeProvider.GetShortName(initInfo.Protocol);

            Parameters.AddParameter(initInfo.SerialNumberParameter, ParameterHandling.Read);
            SerialNumberParameter = Parameters[initInfo.SerialNumberParameter];

            Parameters.AddParameter(initInfo.SoftwareRevisionParameter, ParameterHandling.Read);
            SoftwareRevisionParameter = Parameters[initInfo.SoftwareRevisionParameter];

            Parameters.AddParameter(initInfo.ModelCodeParameter, ParameterHandling.Read);
            ModelCodeParameter = Parameters[initInfo.ModelCodeParameter];

            // IniVersion and PackageVersion are fixed here and not refreshed later.
            var iniVersion = IniFileInfo.FromConvertedString(UipTools.Device.DeviceInformation.GswRevision);
            IniVersion = iniVersion.FormattedVersionString;

            PackageVersion = initInfo.PackageVersion;

            alertSummaryParameterName = initInfo.AlertSummaryParameter;
            Parameters.AddParameter(alertSummaryParameterName, ParameterHandling.Read);
            Parameters[alertSummaryParameterName].PropertyChanged += AlertSummaryParameterChanged;

            provideAlertSummaryStatus = initInfo.ProvideAlertSummaryStatus;
        }

        public override string Name => "StatusBar";

        public string Tag
        {
            get { return tag; }
            set { Set(nameof(Tag), ref tag, value); }
        }

        public int AlertSummary
        {
            get { return alertSummary; }
            set { Set(nameof(AlertSummary), ref alertSummary, value); }
        }

        public string DeviceType { get; }

        public string Protocol { get; }

        public IParameterViewModel SerialNumberParameter { get; }

        public IParameterViewModel SoftwareRevisionParameter { get; }

        public IParameterViewModel ModelCodeParameter { get; }

        public string IniVersion { get; }

        public string PackageVersion { get; }

        public override void Translate()
        {
            // Recomputing the tag first re-localizes the none fallback before the base translation
            // runs.
            RefreshTag();
            base.Translate();
        }

        protected override void Initialize()
        {
            var parameters = new List<string> { alertSummaryParameterName };
            // Only the alert summary is subscribed, with a period argument of 5000. The returned
            // id is kept in the base Subscriptions collection.
            var subscriptionId = UipTools.Device.CreateSubscription(parameters, 5000, SubscriptionMode.Normal, null);
            Subscriptions.Add(subscriptionId);

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against unhooking the handlers twice when Dispose is called more than once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                foreach (var tagParameter in tags)
                {
                    Parameters[tagParameter].PropertyChanged -= TagParameterChanged;
                }
                Parameters[alertSummaryParameterName].PropertyChanged -= AlertSummaryParameterChanged;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void TagParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on a tag parameter are ignored; only DisplayValue triggers a
            // refresh.
            if (e.PropertyName != "DisplayValue")
            {
                return;
            }

            RefreshTag();
        }

        private void RefreshTag()
        {
            // Example: with tags A and B, where A is empty and B shows LT-200, Tag becomes LT-200.
            // If both are empty, Tag becomes the localized none string.
            if (tags.Count > 0)
            {
                foreach (var tagParameter in tags)
                {
                    var displayValue = Parameters[tagParameter].DisplayValue;
                    if (!string.IsNullOrEmpty(displayValue))
                    {
                        Tag = displayValue;
                        return;
                    }
                }
            }

            Tag = ResourceManager.FindString("STR_none");
        }

        private void AlertSummaryParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "DisplayValue")
            {
                return;
            }

            RefreshAlertSummary();
        }

        private void RefreshAlertSummary()
        {
            if (provideAlertSummaryStatus == null)
            {
                return;
            }

            var value = Parameters[alertSummaryParameterName].DisplayValue;
            uint alertSummaryValue;
            // An empty or non-numeric value leaves AlertSummary at its previous value.
            if (!string.IsNullOrEmpty(value) && uint.TryParse(value, out alertSummaryValue))
            {
                AlertSummary = provideAlertSummaryStatus(alertSummaryValue);
            }
        }
    }
}
