using System;
using System.ComponentModel;
using System.Collections.Generic;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Antenna page view model.
    /// </summary>
    public class GsAntennaViewModel : WizardPageBase
    {
        #region Fields

        /// <summary>
        /// Set from antenna type changes; starts true, so the extension length is shown before any
        /// change arrives.
        /// </summary>
        private bool isAntennaExtensionVisible;
        private bool isAntennaOptionsVisible;
        /// <summary>
        /// Set once in Dispose; it blocks a second unsubscribe and also skips the callback in
        /// ApplyChangesSync.
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GsAntennaViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        /// <param name="isOptional">
        /// A flag indicating whether skip is available.
        /// </param>
        public GsAntennaViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_Antenna";

            this.Parameters.AddParameter("PM_Tank-HoldOffDist");
            // Registered read-only; ApplyChangesSync rereads it from the device after the editable
            // values are sent.
            this.Parameters.AddParameter("PM_LevelMeasInfo-UsedHoldOffDist", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-UserAnt_TCL");
            this.Parameters.AddParameter("PM_Tank-UserAnt_AntennaGain");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_Tank-UserAnt_ThreshAtFlange");
            this.Parameters.AddParameter("PM_Tank-UserAnt_ThreshRange");
            
            // Subscribe to antenna type property changed to monitor antenna extension length visibility 
            // and antenna massage visibility.
            ((INotifyPropertyChanged)this.Parameters["PM_Tank-AntennaType"]).PropertyChanged += this.AntennaTypeChanged;

            // Until the first antenna type notification, the extension length is shown and the
            // options are hidden, whatever type the device holds.
            this.isAntennaExtensionVisible = true;
            this.isAntennaOptionsVisible = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Antenna";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAntennaExtensionVisible.
        /// </summary>
        public bool IsAntennaExtensionVisible
        {
            get
            {
                return this.isAntennaExtensionVisible;
            }

            set
            {
                this.Set("IsAntennaExtensionVisible", ref this.isAntennaExtensionVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAntennaOptionsVisible.
        /// </summary>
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

        #endregion

        #region Methods

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing">
        /// The flag indicating whether all managed and unmanaged resources are released.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so the handler is removed and the base disposed
            // only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribe antenna type property changed.
                ((INotifyPropertyChanged)this.Parameters["PM_Tank-AntennaType"]).PropertyChanged -= this.AntennaTypeChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Send the changes not sent yet and unlock communication asynchronously.
        /// </summary>
        /// <param name="operationCallback">
        /// the user callback.
        /// </param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Pending edits are sent first, so the reads below see the device state after these
            // edits.
            this.Parameters.ApplyChanges(false);

            List<string> names = new List<string>() 
            { 
                "PM_LevelMeasInfo-UsedHoldOffDist"
            };

            this.UipTools.Device.ReadParameters(names, QueuePriority.UserAndWait);
            this.ApplyThresholdContext();
            
            // Unlocked only after the writes and both reads, in that order.
            this.UnlockCommunication();

            // The callback is skipped if the page was disposed while applying.
            if (!this.disposed && operationCallback != null)
            {
                operationCallback();
            }
        }
        
        /// <summary>
        /// Instantly applies the threshold context for relevant devices using threshold functionality.
        /// </summary>
        private void ApplyThresholdContext()
        {
            // These three values are not registered on this page; they are read straight from the
            // device after each apply.
            List<string> names = new List<string>()
            {
                "PM_AmplThresh-MinAmplThreshold",
                "PM_LevelMeasInfo-AntennaThreshAtFlange",
                "PM_LevelMeasInfo-AntennaThreshRange"
            };

            this.UipTools.Device.ReadParameters(names, QueuePriority.UserAndWait);
        }

        /// <summary>
        /// Antenna type property changed event handler.
        /// </summary>
        /// <param name="sender">
        /// The value source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for every property change except DisplayValueText, so one edit may run it more
            // than once; the result depends only on the current DisplayValue.
            if (e.PropertyName != "DisplayValueText")
            {
                this.IsAntennaExtensionVisible = true;

                // Each listed code sets both flags; any code not listed hides both the extension
                // length and the options.
                switch (this.Parameters["PM_Tank-AntennaType"].DisplayValue)
                {
                    case "1211":
                    case "1221":
                    case "1311":
                    case "1321":
                    case "1411":
                    case "1421":
                        this.IsAntennaExtensionVisible = true;
                        this.IsAntennaOptionsVisible = false;
                        break;
                    case "2611":
                    case "3211":
                    case "3311":
                    case "3411":
                        this.IsAntennaExtensionVisible = false;
                        this.IsAntennaOptionsVisible = false;
                        break;
                    case "9990":
                    case "9995":
                        this.IsAntennaExtensionVisible = false;
                        this.IsAntennaOptionsVisible = true;
                        break;
                    default:
                        this.IsAntennaExtensionVisible = false;
                        this.IsAntennaOptionsVisible = false;
                        break;
                }
            }
        }

        #endregion
    }
}
