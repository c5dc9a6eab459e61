/*
 * Builds the list of active device alerts for the diagnostics page. Each refresh reads a 32-bit
 * summary bitfield and turns every set bit into a SimpleAlert. It reads that bit's own details
 * parameter to fill sub-alerts, then sorts the result by a fixed category table. Alerts and
 * IsNoActiveAlertsVisible go through Set so bound views update. Translate reruns the whole refresh
 * so headers are rebuilt in the new language.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System.Linq;
using System.Collections.Generic;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DiagActiveAlertsViewModel : DevicePageBase
    {
        private List<SimpleAlert> alerts;
        private bool isNoActiveAlertsVisible;

        public DiagActiveAlertsViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_ActiveAlerts";
            // The list starts empty so bindings see an empty list, not null, before the first
            // refresh.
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
                return this.alerts;
            }
            private set
            {
                this.Set<List<SimpleAlert>>("Alerts", ref this.alerts, value);
            }
        }

        public bool IsNoActiveAlertsVisible
        {
            get
            {
                return this.isNoActiveAlertsVisible;
            }
			private set
            {
                this.Set<bool>("IsNoActiveAlertsVisible", ref this.isNoActiveAlertsVisible, value);
            }
        }

		public override void Translate()
		{			
			// Headers are built from localized bit labels during the refresh, so the values are
			// read again to rebuild them before the base translation runs.
			this.RefreshValuesSync(null);
			base.Translate();
		}

        protected override void RefreshValuesSync(Action operationCallback)
        {
			// Summary bitfield: each set bit flags one alert group whose details parameter is
			// named at the same index in alertsmasks.
			var mask = new BitfieldParameterViewModel(UipTools.Device.GetParameter("AlertBitTree-AlertSummary"), ParameterHandling.Refreshable);
			
			// Exactly 32 names, one per summary bit, so alertsmasks[bit] is valid for every bit 0
			// to 31 the loop below can yield; a name's position in this array is its bit number.
			string[] alertsmasks = new string[] { 
				"AlertBitTree-Alert_Electronics_Com", 
				"AlertBitTree-Alert_Electronics_Sensor",
				"AlertBitTree-Alert_Database_Details",
				"AlertBitTree-Alert_Antenna_Details",
				"AlertBitTree-Alert_Signal_Details",
				"AlertBitTree-Alert_RemHous_Details",
				"AlertBitTree-Alert_Startup_Details",
				"AlertBitTree-Alert_Software_Details",
				"AlertBitTree-Alert_Supply_Details",
				"AlertBitTree-Alert_Config_Details",
				"AlertBitTree-Alert_10_Details",
				"AlertBitTree-Alert_LevSuper_Details",
				"AlertBitTree-Alert_LevMeas_Details",
				"AlertBitTree-Alert_13_Details",
				"AlertBitTree-Alert_TempRange_Details",
				"AlertBitTree-Alert_SupplyLow_Details",
				"AlertBitTree-Alert_Low_Sqm_Details",
				"AlertBitTree-Alert_High_User_Details",
				"AlertBitTree-Alert_Low_User_Details",
				"AlertBitTree-Alert_19_Details",
				"AlertBitTree-Alert_20_Details",
				"AlertBitTree-Alert_21_Details",
				"AlertBitTree-Alert_22_Details",
				"AlertBitTree-Alert_23_Details",
				"AlertBitTree-Alert_DVC_Details",
				"AlertBitTree-Alert_LinVar_Details",
				"AlertBitTree-Alert_DcEst_Details",
				"AlertBitTree-Alert_PowerAdv_Details",
				"AlertBitTree-Alert_Safety_Details",
				"AlertBitTree-Alert_SimTest_Details",
				"AlertBitTree-Alert_Other_Details",
				"AlertBitTree-Alert_NoServ_Details",

				};

			// A per-refresh cache holding all 32 details parameters, so each alert can look up its
			// own by name.
			ParameterCache local = new ParameterCache(UipTools.Device);

			for (int i = 0; i < alertsmasks.Length; i++)
			{
				local.AddParameter(alertsmasks[i], ParameterHandling.Refreshable);
			}

			List<uint> setbits = new List<uint> { };
			uint mvalue = (uint)mask.DeviceParameter.Value.DeviceValue;
			
			// Collects the indices of set bits, lowest first; for example, a summary value of
			// 0x8005 yields bits 0, 2 and 15.
			for (uint i=0; i < 32; i++)
			{
				if ((mvalue & 0x1) == 1)
					setbits.Add(i);
				mvalue = mvalue>>1;
			}

			List<SimpleAlert> l = new List<SimpleAlert>();
			foreach (var bit in setbits)
			{
				SimpleAlert alert = new SimpleAlert
				{
					Category = (uint)AlertCategoryProvider(bit),
					BitNumber = bit
				};

				// A null details value leaves Details at 0, which skips the sub-alert expansion
				// below.
				if (local[alertsmasks[bit]].DeviceParameter.Value.DeviceValue != null)
					alert.Details = (uint)local[alertsmasks[bit]].DeviceParameter.Value.DeviceValue;

				if (alert.Details > 0)
					alert.FillSubAlerts(alert.Details, local[alertsmasks[bit]]);

				// The header uses the summary parameter's localized bit label and falls back to a
				// generic unknown-bit text.
				alert.Header = alert.GetBitRelatedText(mask, bit);

				l.Add(alert);
			}
			// Highest category first. OrderByDescending is stable, so equal categories keep
			// ascending bit order. With 0x8005, bits 0 and 2 (category 4) come before bit 15
			// (category 1).
			Alerts = l.OrderByDescending(x => x.Category).ToList();
			
			
			// Runs after the Alerts assignment because it reads the new count.
			UpdateVisibility();
			base.RefreshValuesSync(operationCallback);
        }

        private void UpdateVisibility()
        {
            if (this.Alerts.Count <= 0)
            {
                this.IsNoActiveAlertsVisible = true;
            }
			else
            {
                this.IsNoActiveAlertsVisible = false;
            }
        }

        /// <summary>
        /// Maps a summary bit number to a sort category from 0 to 4. Bits not listed, such as 3, 5
        /// or 27, get 0 and sort last.
        /// </summary>
        private int AlertCategoryProvider(uint alertCode)
        {
            int category = 0;

            switch (alertCode)
            {
                case 0:
                    category = 4;
                    break;
                case 1:
                    category = 4;
                    break;
                case 2:
                    category = 4;
                    break;
                case 4:
                    category = 4;
                    break;
                case 6:
                    category = 4;
                    break;
                case 7:
                    category = 4;
                    break;
                case 9:
                    category = 4;
                    break;
                case 12:
                    category = 4;
                    break;
                case 14:
                    category = 2;
                    break;
                case 15:
                    category = 1;
                    break;
                case 16:
                    category = 1;
                    break;
                case 17:
                    category = 1;
                    break;
                case 18:
                    category = 1;
                    break;
                case 25:
                    category = 1;
                    break;
                case 26:
                    category = 1;
                    break;
                case 28:
                    category = 3;
                    break;
                case 29:
                    category = 3;
                    break;
                case 30:
                    category = 1;
                    break;
                case 31:
                    category = 3;
                    break;
                default:
                    category = 0;
                    break;
            }

            return category;
        }
    }
}
