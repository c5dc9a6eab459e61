using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.FENVANOR
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Solmera.Dalnoren.Framework;

    using Solmera.Dalnoren.UI;

    /// <summary>
    /// The antenna view model.
    /// </summary>
    public class GsAntennaViewModel : WizardPageBase
    {
        #region Private fields

        /// <summary>
        /// Shows if the antenna options are visible
        /// </summary>
        private bool isAntennaOptionsVisible;

        /// <summary>
        /// The head note
        /// </summary>
        private string headNote = string.Empty;

        /// <summary>
        /// The connection note
        /// </summary>
        private string connectionNote = string.Empty;

        /// <summary>
        /// The antenna type
        /// </summary>
        private DeviceControlAntennaType antennaType;

        /// <summary>
        /// The seal type
        /// </summary>
        private DeviceControlSealType sealType;

        /// <summary>
        /// Shows if the head note is visible
        /// </summary>
        private bool isHeadNoteVisible;

        /// <summary>
        /// Shows if the connection note is visible
        /// </summary>
        private bool isConnectionNoteVisible;

        /// <summary>
        /// Shows if the instance is disposed
        /// </summary>
        private bool disposed;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GsAntennaViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="isOptional">if set to <c>true</c> [is optional].</param>
        public GsAntennaViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // Every parameter is registered before UpdateAntennaList runs, because that method
            // reads PM_Tank-AntennaType and PM_SystemInfo-AntennaTypeSupport through the indexer.
            this.Label.Reference = "STR_Antenna";
            this.Parameters.AddParameter("PM_Tank-HoldOffDist");
            this.Parameters.AddParameter("PM_LevelMeasInfo-UsedHoldOffDist", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-UserAnt_TCL");
            this.Parameters.AddParameter("PM_Tank-UserAnt_AntennaGain");
            this.Parameters.AddParameter("PM_Tank-UserAnt_ThreshAtFlange");
            this.Parameters.AddParameter("PM_Tank-UserAnt_ThreshRange");
            this.Parameters.AddParameter("PM_SystemInfo-AntennaTypeSupport");
            // The antenna choices are trimmed once here and again on every refresh.
            this.UpdateAntennaList();
            ((INotifyPropertyChanged)this.Parameters["PM_Tank-AntennaType"]).PropertyChanged +=
                this.AntennaTypeChanged;

            // The options start hidden and become visible only when AntennaTypeChanged sees the
            // display value "31".
            this.isAntennaOptionsVisible = false;
        }

        #region Public properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get
            {
                return "Antenna";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is is antenna options visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is is antenna options visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsAntennaOptionsVisible
        {
            get
            {
                return this.isAntennaOptionsVisible;
            }

            set
            {
                this.Set("IsAntennaOptionsVisible", ref this.isAntennaOptionsVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the antenna.
        /// </summary>
        /// <value>
        /// The type of the antenna.
        /// </value>
        public DeviceControlAntennaType AntennaType
        {
            get
            {
                return this.antennaType;
            }

            set
            {
                this.Set("AntennaType", ref this.antennaType, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the seal.
        /// </summary>
        /// <value>
        /// The type of the seal.
        /// </value>
        public DeviceControlSealType SealType
        {
            get
            {
                return this.sealType;
            }

            set
            {
                this.Set("SealType", ref this.sealType, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is head note visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is head note visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsHeadNoteVisible
        {
            get
            {
                return this.isHeadNoteVisible;
            }

            set
            {
                this.Set("IsHeadNoteVisible", ref this.isHeadNoteVisible, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connection note visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connection note visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnectionNoteVisible
        {
            get
            {
                return this.isConnectionNoteVisible;
            }

            set
            {
                this.Set("IsConnectionNoteVisible", ref this.isConnectionNoteVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the head note.
        /// </summary>
        /// <value>
        /// The head note.
        /// </value>
        public string HeadNote
        {
            get
            {
                return this.headNote;
            }

            set
            {
                this.Set("HeadNote", ref this.headNote, value);
            }
        }

        /// <summary>
        /// Gets or sets the connection note.
        /// </summary>
        /// <value>
        /// The connection note.
        /// </value>
        public string ConnectionNote
        {
            get
            {
                return this.connectionNote;
            }

            set
            {
                this.Set("ConnectionNote", ref this.connectionNote, value);
            }
        }
        #endregion

        /// <summary>
        /// Translates the page content.
        /// </summary>
        public override void Translate()
        {
            // The notes are built from looked-up resource strings, so they are rebuilt after the
            // base translation to follow the current strings.
            base.Translate();
            this.UpdateAntennaNotes();
        }

        /// <summary>
        /// This function will automatically execute when IDisposable.Dispose is called.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so the handler is not detached twice and base.Dispose
            // runs only once.
            if (this.disposed)
            {
                return;
            }

            // This detaches the handler attached in the constructor, and only on managed disposal.
            if (disposing)
            {
                ((INotifyPropertyChanged)this.Parameters["PM_Tank-AntennaType"]).PropertyChanged -= this.AntennaTypeChanged;
            }

            // The flag is set before the base call, so the update methods that check it return
            // early from then on.
            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the values.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // The list is trimmed before the notes are rebuilt, and both read the current
            // PM_Tank-AntennaType.
            this.UpdateAntennaList();
            this.UpdateAntennaNotes();
        }

        /// <summary>
        /// Forces the page to refresh all the values.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateAntennaList();
            this.UpdateAntennaNotes();
        }

        /// <summary>
        /// Applies the changes synchronous.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Changes are written first, so the read-back below reports the hold-off distance in
            // use after the write.
            base.Parameters.ApplyChanges(false);

            List<string> paramsToRead = new List<string>(new string[]
                                                         {
                                                             "PM_LevelMeasInfo-UsedHoldOffDist"
                                                         });
            this.UipTools.Device.ReadParameters(paramsToRead, QueuePriority.Low);

            this.ApplyThresholdContext();

            // Communication is unlocked only after all reads have been queued.
            this.UnlockCommunication();

            // The callback is skipped if the page was disposed while the changes were applied.
            if (!this.disposed && operationCallback != null)
            {
                operationCallback();
            }
        }
        
        /// <summary>
        /// Applies the threshold context.
        /// </summary>
        private void ApplyThresholdContext()
        {
            List<string> paramsToRead = new List<string>(new string[]
                                                                    {
                                                                            "PM_AmplThresh-MinAmplThreshold", 
                                                                            "PM_LevelMeasInfo-AntennaThreshAtFlange", 
                                                                            "PM_LevelMeasInfo-AntennaThreshRange", 
                                                                    });
            // The cast throws InvalidCastException if the device information is of any other type.
            var swRevision = ((SolmeraFieldDeviceInfo)this.UipTools.Device.DeviceInformation).GswRevision;
            var deviceIniInfo = new IniFileInfo("File_" + swRevision + ".ini", DeviceFileLocationType.Application);
            var softwareFeaturesIni = new IniFileInfo(0, 'C', 4, DeviceFileLocationType.Application);
            // The two distance thresholds are read only when the device file compares equal to or
            // above the reference built on the line above.
            if (deviceIniInfo.CompareTo(softwareFeaturesIni) >= 0)
            {
                paramsToRead.Add("PM_LevelMeasInfo-AntennaThreshAtDist1");
                paramsToRead.Add("PM_LevelMeasInfo-AntennaThreshAtDist2");
            }

            this.UipTools.Device.ReadParameters(paramsToRead, QueuePriority.Low);
        }

        /// <summary>
        /// Antenna type has changed event handler
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event
        /// data.
        /// </param>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // DisplayValueText notifications are skipped, and any other property change
            // re-evaluates the options visibility, the types and the notes.
            if (e.PropertyName != "DisplayValueText")
            {
                // This is an exact string match, so a display value such as " 31" or "031" keeps
                // the options hidden.
                this.IsAntennaOptionsVisible = this.Parameters["PM_Tank-AntennaType"].DisplayValue == "31";
                this.UpdateAntennaType();
                this.UpdateAntennaNotes();
            }
        }

        /// <summary>
        /// Updates the type of the antenna.
        /// </summary>
        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                var antennaInfoProvider = new DeviceControlInformationProvider();
                // Both lookups use the raw display value string with a null second argument.
                this.AntennaType = antennaInfoProvider.ProvideAntennaType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);

                this.SealType = antennaInfoProvider.ProvideSealType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);
            }
        }

        /// <summary>
        /// This removes every antenna type whose bit is clear in the support mask. For example,
        /// mask 0x0B (binary 1011) keeps types 0, 1 and 3 and removes 2. Types with a value of 32
        /// or more have no bit and are always kept.
        /// </summary>
        private void UpdateAntennaList()
        {
            if (this.disposed)
            {
                return;
            }

            // If the validation info is not a uint item list, or the support value is not a uint
            // (for example not yet read), the list is left as it is.
            var validation = this.Parameters["PM_Tank-AntennaType"].ValidationInfo as ValueWithItemsParameterValidation<uint>;
            if (validation != null)
            {
                var antennaTypeSupport = this.Parameters["PM_SystemInfo-AntennaTypeSupport"].DeviceParameter.Value.DeviceValue;
                if (antennaTypeSupport is uint)
                {
                    uint antennaTypeSupportUint = (uint)antennaTypeSupport;
                    // Removals are collected first and applied after the loop, so Items is not
                    // changed while it is being enumerated.
                    var removeItems = new List<ParameterValidationEntry<uint>>();
                    foreach (var antennaType in validation.Items)
                    {
                        // A 32-bit mask has bits 0 to 31 only, so larger values are never tested.
                        if (antennaType.Value < 32)
                        {
                            bool isSet = this.IsBitSet(antennaTypeSupportUint, (int)antennaType.Value);
                            if (!isSet)
                            {
                                removeItems.Add(antennaType);
                            }
                        }
                    }

                    foreach (var item in removeItems)
                    {
                        validation.Items.Remove(item);
                    }

                    // The current value comes from the display text, falling back to the raw
                    // device value when the text does not parse as a uint.
                    bool displayValueParsed = uint.TryParse(this.Parameters["PM_Tank-AntennaType"].DisplayValue, out var value);
                    if (!displayValueParsed && this.Parameters["PM_Tank-AntennaType"].DeviceParameter.Value.DeviceValue is uint)
                    {
                        value = (uint)this.Parameters["PM_Tank-AntennaType"].DeviceParameter.Value.DeviceValue;
                        displayValueParsed = true;
                    }

                    // Entry 0 is handled only when the list is non-empty and the current value is
                    // known.
                    if (validation.Items.Count > 0 & displayValueParsed)
                    {
                        var itemFirst = validation.Items[0];
                        // Entry 0 is offered only while it is the current value, and it is then
                        // re-added at the end of the list rather than the front. With mask 0x0B
                        // and current value 3, entry 0 disappears.
                        if (itemFirst.Value == 0)
                        {
                            validation.Items.Remove(itemFirst);                          
                            if (value == 0)
                            {
                                validation.Items.Add(itemFirst);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bit 0 is the least significant bit. For example, value 0x0A gives true at position 1 and
        /// false at position 2.
        /// </summary>
        private bool IsBitSet(uint value, int bitPposition)
        {
            return (value & (1 << bitPposition)) != 0;
        }

        /// <summary>
        /// The notes depend only on the numeric antenna type. If the display value does not parse,
        /// the previous notes and visibility stay unchanged.
        /// </summary>
        private void UpdateAntennaNotes()
        {
            if (this.disposed)
            {
                return;
            }

            if (uint.TryParse(this.Parameters["PM_Tank-AntennaType"].DisplayValue, out uint antennaType))
            {
                // Types 2 and 3 get a process connection note with different size strings, and
                // every other type clears and hides it.
                switch (antennaType)
                {
                    case 2:
                        this.ConnectionNote = ResourceManager.FindString("STR_ProcessConnection") + " " + ResourceManager.FindString("STR_3div4in");
                        this.IsConnectionNoteVisible = true;
                        break;
                    case 3:
                        this.ConnectionNote = ResourceManager.FindString("STR_ProcessConnection") + " " + ResourceManager.FindString("STR_1inOrLarger");
                        this.IsConnectionNoteVisible = true;
                        break;
                    default:
                        this.ConnectionNote = string.Empty;
                        this.IsConnectionNoteVisible = false;
                        break;
                }

                // Types 2 and 3 share one head note code. Any type other than 1 to 4 clears and
                // hides the note.
                switch (antennaType)
                {
                    case 1:
                        this.HeadNote = "3408***********SAA**";
                        this.IsHeadNoteVisible = true;
                        break;
                    case 2:
                    case 3:
                        this.HeadNote = "3408***********SBA**";
                        this.IsHeadNoteVisible = true;
                        break;
                    case 4:
                        this.HeadNote = "3408***********SCA**";
                        this.IsHeadNoteVisible = true;
                        break;
                    default:
                        this.HeadNote = string.Empty;
                        this.IsHeadNoteVisible = false;
                        break;
                }
            }
        }
    }
}
