/*
 * Models one alert row and, through Items, its sub-alerts, raising property changes through Set
 * for the view. Setting BitNumber also recomputes Code as the single-bit mask for that bit.
 * FillSubAlerts expands a detail word into one child per set bit. GetBitRelatedText labels a bit
 * from the localized entries of a bitfield parameter's validation info, falling back to an
 * unknown-bit text.
 */
using System.Collections.Generic;

using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class SimpleAlert : ObservableObject
    {
        #region Constructors and Destructor

        public SimpleAlert()
        {
            // Items starts as an empty list rather than null, so ToString and bindings can read
            // Count when there are no sub-alerts.
            items = new List<SimpleAlert>();
        }

        #endregion

        #region Properties

        public List<SimpleAlert> Items
        {
            get
            {
                return items;
            }

            private set
            {
                Set("Items", ref items, value);
            }
        }

        public uint Category
        {
            get
            {
                return category;
            }
            set
            {
                Set("Category", ref category, value);
            }
        }

        public uint BitNumber
        {
            get
            {
                return bitNumber;
            }
            set
            {
                // Code depends on BitNumber, so it is recomputed after every assignment, including
                // the one in an object initializer.
                Set("BitNumber", ref bitNumber, value);
                UpdateAlertCode();
            }
        }

        public uint Code
        {
            get
            {
                return code;
            }

            private set
            {
                Set("Code", ref code, value);
            }
        }

        public uint Details
        {
            get
            {
                return details;
            }
            set
            {
                Set("Details", ref details, value);
            }
        }

        public string Header
        {
            get
            {
                return header;
            }
            set
            {
                Set("Header", ref header, value);
            }
        }

        #endregion

        #region Public method

        public void FillSubAlerts(uint details,
                               IParameterViewModel parameter)
        {

            List<uint> activeSubBitsNumbers = new List<uint>();

            uint data = details;
            // Bit 0 is checked first; for example, details 5 (binary 101) yields sub-alerts for
            // bits 0 and 2.
            for (uint bitNumber = 0; bitNumber < 32; bitNumber++)
            {
                if ((data & 1) == 1)
                {
                    activeSubBitsNumbers.Add(bitNumber);
                }

                data >>= 1;
            }

            List<SimpleAlert> subAlerts = new List<SimpleAlert>();

            foreach (uint activeSubBitNumber in activeSubBitsNumbers)
            {
                var subAlert = new SimpleAlert
                {
                    Category = 0,
                    BitNumber = activeSubBitNumber,
                    Details = 0,
                    Header = (string)GetBitRelatedText(parameter, activeSubBitNumber)
                };

                subAlerts.Add(subAlert);
            }

            // When no bit is set, Items keeps its previous list instead of being replaced.
            if (subAlerts.Count > 0)
            {
                Items = subAlerts;
            }
        }

        public string GetBitRelatedText(IParameterViewModel parameter, uint bitNumber)
        {
            string unknown = ResourceManager.FindString("STR_Unknown");
            string bit = ResourceManager.FindString("STR_Bit");
            // Default text used when no labeled entry matches, built from the unknown and bit
            // strings plus the bit number.
            string text = string.Format("{0} [{1} {2}]", unknown, bit, bitNumber);

            // The cast requires the parameter's validation info to be a
            // ValueWithItemsParameterValidation<uint>; any other type throws InvalidCastException.
            var validation = (ValueWithItemsParameterValidation<uint>)parameter.ValidationInfo;

            foreach (ParameterValidationEntry<uint> item in validation.Items)
            {
                uint entryValue = item.Value;
                int paramBit = 0;
                // Finds the entry's bit position by shifting right until the value reaches 1,
                // capped at 31 shifts. For example, 8 gives 3, while 0 runs to the cap and gives
                // 31.
                while (entryValue != 1 && paramBit < 31)
                {
                    entryValue >>= 1;
                    paramBit++;
                }

                if (bitNumber == paramBit)
                {
                    // A matching entry without a localized label is passed over, the search
                    // continues, and the first labeled match wins.
                    LocalizedBitfieldParameterEntry bitEntry = item as LocalizedBitfieldParameterEntry;
                    if (bitEntry != null)
                    {
                        text = string.Format("{0} [{1} {2}]", bitEntry.Label.Value, bit, bitNumber);
                        break;
                    }
                }
            }

            return text;
        }

        public override string ToString()
        {
            return Header + ": " + Items.Count.ToString();
        }

        #endregion

        #region Private Methods

        private void UpdateAlertCode()
        {
            uint code = 1;

            // Shifts 1 left BitNumber times, stopping at 31 shifts so the mask stays within 32
            // bits. BitNumber 3 gives 8, and any BitNumber above 31 gives 0x80000000.
            for (int i = 0; i != BitNumber && i < sizeof(uint) * 8 - 1; i++)
            {
                code <<= 1;
            }

            Code = code;
        }

        #endregion

        #region Private Members

        private List<SimpleAlert> items;

        private uint category;

        private uint bitNumber;

        private uint code;

        private uint details;

        private string header;

        #endregion
    }
}
