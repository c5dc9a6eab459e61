using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// This class defines a view model for a page displaying changes in a single bitfield parameter.
    /// </summary>
    public class SmvChangesBitfieldDetailsViewModel : DialogPageBase
    {
        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmvChangesBitfieldDetailsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The PAP TOols to use.</param>
        /// <param name="parentPage">The parent page for this page.</param>
        /// <param name="bitfieldChange">Configuration change.</param>
        public SmvChangesBitfieldDetailsViewModel(UipUiTools uipTools, IPage parentPage, SmartMeterVerificationConfigurationChange bitfieldChange)
            : base(uipTools, parentPage)
        {
            // Setting static values.
            this.Label.Reference = "STR_BitfieldDetails";

            // Copy change.
            this.Change = bitfieldChange;

            // Compute bit changes.
            this.BitChanges = new List<Tuple<string, string, bool, bool>>();
            // BitChanges must already exist here, because RefreshBitChanges clears and refills it
            // rather than creating it.
            this.RefreshBitChanges();

            // Standard OK button.
            string okButtonTag = string.Format("{0}", DialogResult.Ok);
            this.Buttons.Add(new DialogButton(ResourceManager.FindString("STR_Close"), okButtonTag));
        }
        #endregion

        #region --Properties--

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get
            {
                return "BitfieldDetails";
            }
        }

        /// <summary>
        /// Gets the configuration change object.
        /// </summary>
        public SmartMeterVerificationConfigurationChange Change { get; }

        /// <summary>
        /// Gets the changes description on a per-bit basis.
        /// </summary>
        public List<Tuple<string, string, bool, bool>> BitChanges { get; }
        #endregion

        #region --Methods--

        /// <summary>
        /// Refreshes the <see cref="BitChanges"/> property.
        /// </summary>
        private void RefreshBitChanges()
        {
            // Prepare names of bits.
            const int bitsCount = 32;
            string[] bitsNames = new string[bitsCount];
            for (int i = 0; i < bitsCount; ++i)
            {
                // Every one of the 32 bits gets a generic localized name. For example, bit 5
                // becomes the STR_Bit text followed by " 5".
                bitsNames[i] = ResourceManager.FindString("STR_Bit") + " " + i;
            }

            // Prepare descriptions of bits with definitions.
            List<ParameterValidationEntry<uint>> items = ((ValueWithItemsParameterValidation<uint>)this.Change.Parameter.ValidationInfo).Items;
            string[] bitsDescriptions = new string[bitsCount];
            for (int i = 0; i < bitsDescriptions.Length; ++i)
            {
                bitsDescriptions[i] = string.Empty;
            }

            // The cast just above requires ValidationInfo to be a
            // ValueWithItemsParameterValidation<uint>; any other type throws InvalidCastException.
            // Bits with no matching item keep an empty description.
            foreach (ParameterValidationEntry<uint> item in items)
            {
                uint value = item.Value;
                int bitPosition = 0;
                // The bit position is found by shifting right until the value is 1, so 8 maps to
                // bit 3. With several bits set, the highest one wins: 12 also maps to 3. Zero
                // never reaches 1, so the cap stops it at bit 31. The cap also keeps the index
                // within the array.
                while (value != 1 && bitPosition < (bitsCount - 1))
                {
                    value = (value >> 1);
                    bitPosition++;
                }

                // A localized label is preferred over the raw item name. When several items map to
                // the same bit, the last one wins.
                LocalizedBitfieldParameterEntry bitEntry = item as LocalizedBitfieldParameterEntry;
                if (bitEntry != null)
                {
                    bitsDescriptions[bitPosition] = bitEntry.Label.Value;
                }
                else
                {
                    bitsDescriptions[bitPosition] = item.Name;
                }
            }

            // Compute bit changes.
            uint oldValue = Convert.ToUInt32(this.Change.OldValue);
            uint newValue = Convert.ToUInt32(this.Change.NewValue);

            this.BitChanges.Clear();
            for (int j = 0; j < bitsCount; ++j)
            {
                // An unsigned shift keeps bit 31 usable: for j = 31 the mask is 0x80000000, and
                // the comparison stays exact.
                uint testBit = 1u << j;
                bool oldBitSet = (oldValue & testBit) == testBit;
                bool newBitSet = (newValue & testBit) == testBit;
                // Tuple order is bit name, description, old state, new state.
                this.BitChanges.Add(new Tuple<string, string, bool, bool>(bitsNames[j], bitsDescriptions[j], oldBitSet, newBitSet));
            }
        }
        #endregion
    }
}
