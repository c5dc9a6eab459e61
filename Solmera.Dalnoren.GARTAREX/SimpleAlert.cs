/*
 * Models one alert as a bit number with its one-hot code, a sort category, a details bitfield and
 * a localized header. It holds one nested SimpleAlert per set details bit. Property changes go
 * through Set for binding. FillSubAlerts and GetBitRelatedText turn bitfields into labeled entries
 * using the parameter's validation items.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class SimpleAlert : ObservableObject
    {
        private List<SimpleAlert> items;
        private uint category;
        private uint bitNumber;
        private uint code;
		private uint details;
		private string header;

        public SimpleAlert()
        {
            // Items starts empty so ToString and bindings see an empty list before any sub-alerts
            // are filled.
            this.items = new List<SimpleAlert>();
		}

        public List<SimpleAlert> Items
        {
            get
            {
                return this.items;
            }
			private set
            {
                this.Set<List<SimpleAlert>>("Items", ref this.items, value);
            }
        }

        public uint Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.Set<uint>("Category", ref this.category, value);
            }
        }
		
		public uint BitNumber
        {
            get
            {
                return this.bitNumber;
            }
            set
            {
                this.Set<uint>("BitNumber", ref this.bitNumber, value);
                // Code is derived from BitNumber, so it is recomputed on every assignment.
                this.UpdateAlertCode();
            }
        }

		public uint Code
        {
            get
            {
                return this.code;
            }
            private set
            {
                this.Set<uint>("Code", ref this.code, value);
            }
		}

		public uint Details
        {
            get
            {
                return this.details;
            }
            set
            {
                this.Set<uint>("Details", ref this.details, value);
            }
		}

		public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.Set<string>("Header", ref this.header, value);
            }
		}

		/// <summary>
		/// Expands each set bit of details, lowest first, into a category-0 sub-alert with a header
		/// from the parameter's bit labels; for example, details 0x6 yields sub-alerts for bits 1
		/// and 2. With no bits set, Items is left unchanged.
		/// </summary>
		public void FillSubAlerts(uint details, IParameterViewModel parameter)
		{
			List<uint> setbits = new List<uint> { };
			uint dvalue = details;

			for (uint i=0; i < 32; i++)
			{
				if ((dvalue & 0x1) == 1)
					setbits.Add(i);
				dvalue = dvalue>>1;
			}

			List<SimpleAlert> l = new List<SimpleAlert>();
			foreach (var bit in setbits)
			{
				SimpleAlert subalert = new SimpleAlert
				{
					Category = 0,
					BitNumber = bit,
					Details = 0,
					Header = GetBitRelatedText(parameter, bit)
				};

				l.Add(subalert);
			}
			if (l.Count > 0)
				Items = l;
			
		}
		
        public string GetBitRelatedText(IParameterViewModel parameter, uint bitNumber)
        {
			string unknown = ResourceManager.FindString("STR_Unknown");
            string bitMask = ResourceManager.FindString("STR_Bit");
            string header = $"{unknown} [{bitMask} {bitNumber}]";
            // parameter.ValidationInfo must be a ValueWithItemsParameterValidation<uint>, or the
            // cast throws.
            var entries = ((ValueWithItemsParameterValidation<uint>)parameter.ValidationInfo).Items;
            foreach (ParameterValidationEntry<uint> entry in entries)
            {
                uint v = entry.Value;
                var i = 0;
                // Finds the bit position of a one-hot entry value by shifting until it equals 1:
                // 0x20 gives 5, and a zero value stops at the cap of 31.
                for (; v != 1 && i < 31; v >>= 1, i++) ;
                if (bitNumber == i && entry is LocalizedBitfieldParameterEntry)
                {
                    header = $"{(entry as LocalizedBitfieldParameterEntry).Label.Value} [{bitMask} {bitNumber}]";
                    break;
                }
            }

			return header;
        }

		public override string ToString()
		{
			return $"{Header}: {Items.Count}" ;
		}

        /// <summary>
        /// Sets Code to 1 shifted left by BitNumber, capped at bit 31. BitNumber 4 gives 16, and
        /// any BitNumber of 31 or more gives 0x80000000.
        /// </summary>
        private void UpdateAlertCode()
        {
            uint rst = 1;
			int i=0;
			while ( i != BitNumber && i < 31)
			{
				rst <<= 1;
				i++;
			}
			Code = rst;
        }
    }
}
