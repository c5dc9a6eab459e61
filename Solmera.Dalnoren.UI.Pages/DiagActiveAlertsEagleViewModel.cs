/*
 * Lists the alerts currently active on the device. A refresh scans the 32 bits of the alert
 * summary parameter and builds a SimpleAlert for each set bit. Each alert takes its category from
 * the alert information provider, its detail word from a matching holding register and, when that
 * word is non-zero, its sub-alerts. The list is then published sorted by category.
 * AlertSummaryParameter and AlertInformationProvider are set by
 * DiagActiveAlertsEagleViewModelBuilder and must both be set before a refresh runs.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DiagActiveAlertsEagleViewModel : DevicePageBase
    {
        /// <summary>
        /// Each refresh replaces the whole list through the Alerts setter, which raises the change
        /// notification.
        /// </summary>
        private List<SimpleAlert> alerts;

        private bool isNoActiveAlertsVisible;

        internal DiagActiveAlertsEagleViewModel(UipUiTools uipTools, IPage parentPage)
          : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ActiveAlerts";

            this.alerts = new List<SimpleAlert>();
        }

        public override string Name
        {
            get
            {
                return "DiagActiveAlerts";
            }
        }

        public List<SimpleAlert> Alerts
        {
            get
            {
                return alerts;
            }

            private set
            {
                Set("Alerts", ref alerts, value);
            }
        }

        public bool IsNoActiveAlertsVisible
        {
            get
            {
                return isNoActiveAlertsVisible;
            }

            private set
            {
                Set("IsNoActiveAlertsVisible", ref isNoActiveAlertsVisible, value);
            }
        }

        public IParameterViewModel AlertSummaryParameter
        {
            get;
            internal set;
        }

        public IAlertInformationProvider AlertInformationProvider
        { get;
            internal set; }

        public override void Translate()
        {
            // Headers come from ResourceManager strings, so the list is rebuilt before base
            // translation in order to show them in the current language.
            RefreshValuesSync(null);
            base.Translate();
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The lookup below indexes these names by bit number, so entry n must belong to bit n.
            string[] alertDetailsNames = GetAlertDetailsNames();

            ParameterCache parameterCache = new ParameterCache(UipTools.Device);
            for (int paramIndex = 0; paramIndex < alertDetailsNames.Length; paramIndex++)
            {
                parameterCache.AddParameter(alertDetailsNames[paramIndex], ParameterHandling.ReadOnly);
            }

            List<uint> activeBitsNumbers = new List<uint>();

            uint data = (uint)AlertSummaryParameter.DeviceParameter.Value.DeviceValue;
            // Walks from bit 0 upward, shifting one bit out on each pass; for example, 0x0A
            // (binary 1010) gives bits 1 and 3.
            for (uint bitNumber = 0; bitNumber < 32; bitNumber++)
            {
                if ((data & 1) == 1)
                {
                    activeBitsNumbers.Add(bitNumber);
                }

                data >>= 1;
            }

            List<SimpleAlert> activeAlerts = new List<SimpleAlert>();

            foreach (uint activeBitNumber in activeBitsNumbers)
            {
                var alert = new SimpleAlert
                {
                    Category = (uint)AlertInformationProvider.ProvideAlertCategory(activeBitNumber),
                    BitNumber = activeBitNumber,
                };

                // When the register has no value, Details stays 0 and the alert gets no
                // sub-alerts.
                if (parameterCache[alertDetailsNames[activeBitNumber]].DeviceParameter.Value.DeviceValue != null)
                {
                    alert.Details = (uint)parameterCache[alertDetailsNames[activeBitNumber]].DeviceParameter.Value.DeviceValue;
                }

                if (alert.Details > 0)
                {
                    alert.FillSubAlerts(alert.Details, parameterCache[alertDetailsNames[activeBitNumber]]);
                }

                alert.Header = alert.GetBitRelatedText(AlertSummaryParameter, activeBitNumber);

                activeAlerts.Add(alert);
            }

            // Highest category comes first. OrderByDescending is stable, so alerts of equal
            // category keep their ascending bit order.
            Alerts = activeAlerts.OrderByDescending(x => x.Category).ToList();

            // Runs after Alerts is assigned, because it reads the new count.
            this.UpdateVisibility();

            base.RefreshValuesSync(operationCallback);
        }

        private void UpdateVisibility()
        {
            if (Alerts.Count > 0)
            {
                IsNoActiveAlertsVisible = false;
            }
            else
            {
                IsNoActiveAlertsVisible = true;
            }
        }

        private string[] GetAlertDetailsNames()
        {
            // Takes holding registers with addresses from 5102 up to, but not including, 5102 + 32
            // × 2 = 5166. The names keep the order in which GetAllParameters enumerates the
            // parameters; entries that are not holding registers are skipped.
            int alertDetailsStart = 5102;
            int alertBitCount = 32;
            int alertDetailsEnd = alertDetailsStart + alertBitCount * 2;

            var parameters = UipTools.Device.GetAllParameters();

            List<String> alertDetails = new List<string>();
            foreach (var key in parameters)
            {
                var register = key.Value as IRegister;
                if (register != null)
                {
                    if (register.RegisterInfo.RegisterType == RegisterType.Holding)
                    {
                        if (register.RegisterInfo.Address >= alertDetailsStart && 
                            register.RegisterInfo.Address < alertDetailsEnd)
                        {
                            alertDetails.Add(register.Info.Name);
                        }
                    }
                }
            }

            return alertDetails.ToArray();
        }
    }
}
