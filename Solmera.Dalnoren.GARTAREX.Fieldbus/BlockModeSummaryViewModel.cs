/*
 * Summarizes the actual modes of the RB, MTB and RTB blocks as per-block and device-wide integer
 * flags for binding. The constructor registers the three read-only parameters and hooks their
 * change events. Load adds one fixed-rate subscription for them. Each DisplayValue change reparses
 * all three and republishes the flags, per-block flags first. Dispose unhooks the handlers and
 * sets the flag that makes later updates return early.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	public class BlockModeSummaryViewModel : DevicePageBase
	{
		public BlockModeSummaryViewModel(UipUiTools uipTools, IPage parentPage)	: base(uipTools, parentPage)
		{
			// -1 means not yet derived. UpdateDeviceBlockMode only assigns 0 or 1, so -1 stays
			// until all three parameters parse.
			deviceBlockMode = -1;
			rbBlockMode = -1;
			mtbBlockMode = -1;
			rtbBlockMode = -1;

			Label.Reference = "STR_BlockModeSummary";
			// These keys must match the ones used by the subscription list, the handlers and
			// Dispose.
			Parameters.AddParameter( "RB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly );
			Parameters.AddParameter( "MTB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly );
			Parameters.AddParameter( "RTB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly );

			((INotifyPropertyChanged)Parameters["RB.MODE_BLK.ACTUAL"]).PropertyChanged += OnBlockModeChanged;
			((INotifyPropertyChanged)Parameters["MTB.MODE_BLK.ACTUAL"]).PropertyChanged += OnBlockModeChanged;
			((INotifyPropertyChanged)Parameters["RTB.MODE_BLK.ACTUAL"]).PropertyChanged += OnBlockModeChanged;
		}

		public override string Name
		{
			get { return "BlockModeSummary"; }
		}

		public int DeviceBlockMode
		{
			get { return deviceBlockMode; }
			private set { Set( "DeviceBlockMode", ref deviceBlockMode, value ); }
		}
		private int deviceBlockMode;

		public int RbBlockMode
		{
			get { return rbBlockMode; }
			private set { Set( "RbBlockMode", ref rbBlockMode, value ); }
		}
		private int rbBlockMode;

		public int MtbBlockMode
		{
			get { return mtbBlockMode; }
			private set { Set( "MtbBlockMode", ref mtbBlockMode, value ); }
		}
		private int mtbBlockMode;

		public int RtbBlockMode
		{
			get { return rtbBlockMode; }
			private set { Set( "RtbBlockMode", ref rtbBlockMode, value ); }
		}
		private int rtbBlockMode;

		public override void Load()
		{
			// The subscription is created only on the first Load, so later Loads reuse it instead
			// of adding another.
			if(Subscriptions.Count == 0)
			{
				List<string> subscriptionParameters = new List<string> { "RB.MODE_BLK.ACTUAL", "MTB.MODE_BLK.ACTUAL", "RTB.MODE_BLK.ACTUAL" };
				SubscriptionId subId = UipTools.Device.CreateSubscription(subscriptionParameters, 5000, SubscriptionMode.FixedRate);
				Subscriptions.Add(subId);
			}

			base.Load();
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls do nothing, so the handlers are detached and the base is
			// disposed once.
			if( disposed )
				return;

			if( disposing )
			{
				((INotifyPropertyChanged)Parameters["RB.MODE_BLK.ACTUAL"]).PropertyChanged -= OnBlockModeChanged;
				((INotifyPropertyChanged)Parameters["MTB.MODE_BLK.ACTUAL"]).PropertyChanged -= OnBlockModeChanged;
				((INotifyPropertyChanged)Parameters["RTB.MODE_BLK.ACTUAL"]).PropertyChanged -= OnBlockModeChanged;
			}

			disposed = true;
			base.Dispose( disposing );
		}

		private void OnBlockModeChanged(object sender, PropertyChangedEventArgs e)
		{
			// All other property changes are ignored.
			if(e.PropertyName == "DisplayValue")
				UpdateDeviceBlockMode();
		}

		private void UpdateDeviceBlockMode()
		{
			// Change events that arrive after disposal are dropped.
			if(disposed)
				return;

			uint rbMode;
			uint mtbMode;
			uint rtbMode;

			bool bRb = uint.TryParse(Parameters["RB.MODE_BLK.ACTUAL"].DisplayValue, out rbMode);
			bool bMtb = uint.TryParse(Parameters["MTB.MODE_BLK.ACTUAL"].DisplayValue, out mtbMode);
			bool bRtb = uint.TryParse(Parameters["RTB.MODE_BLK.ACTUAL"].DisplayValue, out rtbMode);
			// If any value fails to parse, for example empty or non-numeric text, all four
			// properties keep their previous values.
			if(bRb && bMtb && bRtb)
			{
				// The result is 0 when the bit value 8 is set and 1 otherwise. For example, mode 9
				// gives 0 and mode 4 gives 1.
				int rbBmTarget = (rbMode & 8u) == 8u ? 0 : 1;
				int mtbBmTarget = (mtbMode & 8u) == 8u ? 0 : 1;
				int rtbBmTarget = (rtbMode & 8u) == 8u ? 0 : 1;
				// The device flag is 0 only when all three blocks have the bit set. For example,
				// RB 8, MTB 8 and RTB 4 give 1.
				int deviceBmTarget = ((rbMode & 8u) == 8u && (mtbMode & 8u) == 8u && (rtbMode & 8u) == 8u) ? 0 : 1;

				// NOTE: also need the RbBlockMode, MtbBlockMode, RtbBlockMode because the "Block Mode Summary" control will read those mode and attempt to write RB Target Mode or 
				// MTB Target Mode or RTB Target Mode depending upon those mode. If the RbBlockMode, MtbBlockMode, or RtbBlockMode is properly set before DeviceBlockMode is 
				// set, then the correct block will be written to when writing to DeviceBlockMode (ex. set RB Target Mode = O/S)
				RbBlockMode = rbBmTarget;
				MtbBlockMode = mtbBmTarget;
				RtbBlockMode = rtbBmTarget;

				// This is assigned last, after the per-block flags, as the note above requires.
				DeviceBlockMode = deviceBmTarget;
			}
		}

		/// <summary>
		/// Set by Dispose and checked there and in UpdateDeviceBlockMode.
		/// </summary>
		private bool disposed;
	}
}
