using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Dialog page that shows the bits of a bit field parameter, one line per bit with its text, and lets the
    /// user set or clear them (unless read-only): each change goes into the parameter's display value. The
    /// caller restores the value when the dialog is not closed with OK.
    /// </summary>
    public class BitfieldDetailsViewModel : DialogPageBase
    {
        /// <summary>
        /// The number of bits of a bit field parameter.
        /// </summary>
        private const int BitsCount = 32;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitfieldDetailsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="parameter">The bit field parameter.</param>
        /// <param name="isReadOnly">True to only show the bits; false to let the user change them.</param>
        public BitfieldDetailsViewModel(UipUiTools uipTools, IPage parentPage, BitfieldParameterViewModel parameter, bool isReadOnly)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_BitfieldDetails";
            this.Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
            this.IsReadOnly = isReadOnly;
            this.Bits = new ObservableCollection<BitfieldDetailsBit>();
            // Bits must be created first, since CreateBits adds to it.
            this.CreateBits();

            // Read-only gets one button that still returns Ok; no bit can change then, so the
            // caller has nothing to restore.
            if (isReadOnly)
            {
                this.Buttons.Add(new DialogButton(ResourceManager.FindString("STR_Close"), DialogResult.Ok.ToString()));
            }
            else
            {
                this.Buttons.Add(new DialogButton(ResourceManager.FindString("STR_Ok"), DialogResult.Ok.ToString()));
                this.Buttons.Add(new DialogButton(ResourceManager.FindString("STR_Cancel"), DialogResult.Cancel.ToString()));
            }
        }

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public override string Name
        {
            get { return "BitfieldDetails"; }
        }

        /// <summary>
        /// Gets the bit field parameter.
        /// </summary>
        public BitfieldParameterViewModel Parameter { get; }

        /// <summary>
        /// Gets a value indicating whether the bits can only be looked at.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Gets the bits, from bit 0 up.
        /// </summary>
        public ObservableCollection<BitfieldDetailsBit> Bits { get; }

        /// <summary>
        /// Gets the value shown: the entered value when valid, otherwise the device value.
        /// </summary>
        internal uint Value
        {
            get
            {
                // ValidatedDisplayValue is a uint only for a valid entry; otherwise the device
                // value is used, converted because it may be another numeric type. With no device
                // value, every bit shows clear.
                if (this.Parameter.ValidatedDisplayValue is uint)
                {
                    return (uint)this.Parameter.ValidatedDisplayValue;
                }

                return this.Parameter.DeviceValue == null ? 0u : Convert.ToUInt32(this.Parameter.DeviceValue, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Sets or clears a bit of the value shown.
        /// </summary>
        /// <param name="mask">The mask of the bit.</param>
        /// <param name="isSet">True to set the bit, false to clear it.</param>
        internal void SetBit(uint mask, bool isSet)
        {
            if (this.IsReadOnly)
            {
                return;
            }

            // For example, value 0x05 with mask 0x02 set gives 0x07; with mask 0x04 cleared it
            // gives 0x01.
            uint value = isSet ? this.Value | mask : this.Value & ~mask;
            // The change goes in as decimal invariant-culture text (7, not 0x7), like a typed
            // entry.
            this.Parameter.DisplayValue = value.ToString(CultureInfo.InvariantCulture);
        }

        private void CreateBits()
        {
            var descriptions = new Dictionary<uint, string>();
            var items = this.Parameter.ValidationInfo as ValueWithItemsParameterValidation<uint>;
            if (items != null && items.Items != null)
            {
                foreach (ParameterValidationEntry<uint> item in items.Items)
                {
                    // Value 0 holds no bit, so it can never describe one.
                    if (item == null || item.Value == 0)
                    {
                        continue;
                    }

                    var localized = item as LocalizedBitfieldParameterEntry;
                    // Keyed by value, so a later entry with the same value replaces an earlier
                    // one. Only single-bit values ever match a mask below; an entry like 0x03
                    // stays unshown.
                    descriptions[item.Value] = localized != null ? localized.Label.Value : ResourceManager.FindString(item.Name);
                }
            }

            for (int bit = 0; bit < BitsCount; bit++)
            {
                // The shift is on a uint, so bit 31 gives 0x80000000 with no sign trouble.
                uint mask = 1u << bit;
                string description;
                descriptions.TryGetValue(mask, out description);
                this.Bits.Add(new BitfieldDetailsBit(this, mask, ResourceManager.FindString("STR_Bit") + " " + bit, description ?? string.Empty));
            }
        }
    }

    /// <summary>
    /// A bit shown by <see cref="BitfieldDetailsViewModel"/>.
    /// </summary>
    public class BitfieldDetailsBit : ObservableObject
    {
        private readonly BitfieldDetailsViewModel owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitfieldDetailsBit"/> class.
        /// </summary>
        /// <param name="owner">The page that shows the bit.</param>
        /// <param name="mask">The mask of the bit.</param>
        /// <param name="name">The name of the bit ("Bit 3").</param>
        /// <param name="description">The text of the bit, or an empty string for a bit without meaning.</param>
        internal BitfieldDetailsBit(BitfieldDetailsViewModel owner, uint mask, string name, string description)
        {
            this.owner = owner;
            this.Mask = mask;
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Gets the mask of the bit.
        /// </summary>
        public uint Mask { get; }

        /// <summary>
        /// Gets the name of the bit.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the text of the bit.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets a value indicating whether the user may change the bit.
        /// </summary>
        public bool IsEditable
        {
            get { return !this.owner.IsReadOnly; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bit is set in the value shown.
        /// </summary>
        public bool IsSet
        {
            get
            {
                return (this.owner.Value & this.Mask) == this.Mask;
            }

            set
            {
                // Nothing is written when the bound value echoes the current state. When
                // read-only, SetBit changes nothing, but the event still fires, so the view
                // rereads the unchanged value and the check box reverts.
                if (value != this.IsSet)
                {
                    this.owner.SetBit(this.Mask, value);
                    this.RaisePropertyChanged(nameof(this.IsSet));
                }
            }
        }
    }
}
