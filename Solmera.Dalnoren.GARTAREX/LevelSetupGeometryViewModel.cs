using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Level setup (geometry) view model.
    /// </summary>
    public class LevelSetupGeometryViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Set to 0 while a forced refresh runs and back to 1 once a refresh callback arrives.
        /// </summary>
        private double tankHeightDisplayValueDelay;
        /// <summary>
        /// False for the duration of a forced refresh; both refresh callbacks set it back to true.
        /// </summary>
        private bool calculateTankHeight;
        private bool disposed;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupGeometryViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        public LevelSetupGeometryViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {            
            // Parameters go through the private AddParameter, which reuses the parent page's
            // instance when the parent already holds that name.
            this.Label.Reference = "STR_Geometry";
            this.AddParameter("PM_Sip-SipConfig");
            this.AddParameter("PM_Tank-ReferenceHeight");
            this.AddParameter("PM_Tank-ReferenceOffset");
            this.AddParameter("PM_Tank-BottomOffset");
            this.AddParameter("PM_Tank-PipeDiameter");
            this.AddParameter("PM_Tank-AntennaType");
            this.AddParameter("PM_Tank-MountingType");
            this.AddParameter("PM_Tank-TankShape");
            this.AddParameter("PM_Tank-TankTopShape");
            this.AddParameter("PM_Tank-TankBottomShape");
            this.AddParameter("PM_Tank-TankEndShape");
            this.AddParameter("PM_Tank-TankShapeHeight");
            this.AddParameter("PM_Tank-TankShapeWidth");
            this.AddParameter("PM_Tank-TankShapeLength");
            this.AddParameter("PM_Tank-TopShapeHeight");
            this.AddParameter("PM_Tank-BottomShapeHeight");
            this.AddParameter("PM_Tank-EndShapeLength");
            this.AddParameter("PM_Tank-AntennaExtensionLength");

            // Subscribe to tank shape property changed to update tank top and bottom shape parameters combo box items.
            ((INotifyPropertyChanged)this.Parameters["PM_Tank-TankShape"]).PropertyChanged += this.TankShapeChanged;

            // Update controls.
            this.UpdateControls();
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
                return "Geometry";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether TankHeightDisplayValueDelay.
        /// </summary>
        public double TankHeightDisplayValueDelay
        {
            get
            {
                return this.tankHeightDisplayValueDelay;
            }

            set
            {
                this.Set("TankHeightDisplayValueDelay", ref this.tankHeightDisplayValueDelay, value);
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether CalculateTankHeight.
        /// </summary>
        public bool CalculateTankHeight
        {
            get
            {
                return this.calculateTankHeight;
            }

            set
            {
                this.Set("CalculateTankHeight", ref this.calculateTankHeight, value);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Force refresh values read from device with optional user callback.
        /// </summary>
        /// <param name="operationCallback">
        /// The callback to be executed at the end of operation.
        /// </param>
        /// <returns>
        /// A value indicating whether values refresh has been initiated.
        /// </returns>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            // Cleared before the base call starts the refresh; the refresh callbacks restore the
            // delay to 1 and re-enable tank height calculation.
            this.TankHeightDisplayValueDelay = 0d;
            this.CalculateTankHeight = false;

            return base.ForceRefreshValues(operationCallback);
        }

        /// <summary>
        /// Common actions refresh values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Restored before the base callback runs, so anything it triggers already sees
            // calculation enabled.
            this.TankHeightDisplayValueDelay = 1d;
            this.CalculateTankHeight = true;
            
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Common actions for force refresh values callback.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.TankHeightDisplayValueDelay = 1d;
            this.CalculateTankHeight = true;

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Send the changes not sent yet and unlock communication asynchronously.
        /// </summary>
        /// <param name="operationCallback">
        /// the user callback.
        /// </param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Read from the reference height parameter before ApplyChanges sends the pending
            // edits.
            bool sipConfigUpdated = this.Parameters["PM_Tank-ReferenceHeight"].DisplayValueUpdated;

            this.Parameters.ApplyChanges(false);

            if (sipConfigUpdated)
            {
                // Blocks the calling thread for two seconds; the range values are reread only when
                // reference height was flagged updated.
                Thread.Sleep(2000);

                var parameterList = new List<string> {
                        "PM_RangeInfo-LevelAtLRV", 
                        "PM_RangeInfo-LevelAtURV", 
                        "PM_RangeInfo-UllageAtLRV", 
                        "PM_RangeInfo-UllageAtURV"
                };
                // Invalidation comes before the read, and both run before communication is
                // unlocked.
                this.UipTools.Device.InvalidateParameters(parameterList);
                this.UipTools.Device.ReadParameters(parameterList, QueuePriority.UserAndWait);
            }

            this.UnlockCommunication();

            if (operationCallback != null)
            {
                operationCallback();
            }
        }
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
                // Unsubscribe tank shape property changed.
                ((INotifyPropertyChanged)this.Parameters["PM_Tank-TankShape"]).PropertyChanged -= this.TankShapeChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Update tank top and bottom shape parameters combo box items based on having pecullier or pyramid bottom shape.
        /// </summary>
        private void UpdateControls()
        {
            // Set only for tank shapes 0 and 3, the cases that replace the bottom shape item list.
            bool updateCombobox = false;
            
            // Initialize to true and set to false in case the corresponding combo box value is updated.
            bool tankTopShapeNotUpdated = true;
            bool tankBottomShapeNotUpdated = true;
            List<ParameterValidationEntry<uint>> tankBottomShapes = new List<ParameterValidationEntry<uint>>();

            // Any other tank shape leaves the bottom shape list as last assigned and raises no
            // notifications.
            switch (this.Parameters["PM_Tank-TankShape"].DisplayValue)
            {
                case "0":
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(0, "Dome"));
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(1, "Flat"));
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(2, "Conical"));
                    // Tank shape 0 offers all four bottom shapes, values 0 to 3.
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(3, "Flat_Inclined"));
                    ((ValueWithItemsParameterValidation<uint>)this.Parameters["PM_Tank-TankBottomShape"].ValidationInfo).Items = tankBottomShapes;
                    updateCombobox = true;

                    break;
                case "3": // Pecullier
                    // Update Tank Bottom Shape list
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(1, "Flat"));
                    // Value 2 is labelled Pyramid here instead of Conical, and value 0 is not
                    // offered.
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(2, "Pyramid"));
                    tankBottomShapes.Add(new LocalizedEnumeratedParameterEntry(3, "Flat_Inclined"));
                    ((ValueWithItemsParameterValidation<uint>)this.Parameters["PM_Tank-TankBottomShape"].ValidationInfo).Items = tankBottomShapes;
                    updateCombobox = true;

                    // Update Tank Top Shape
                    if (!this.Parameters["PM_Tank-TankTopShape"].DisplayValue.Equals("1"))
                    {
                        // Tank shape 3 forces top shape 1; the assignment clears the flag, so no
                        // extra notification is raised below.
                        this.Parameters["PM_Tank-TankTopShape"].DisplayValue = "1";
                        tankTopShapeNotUpdated = false;
                    }

                    // Update Tank Bottom Shape
                    if (this.Parameters["PM_Tank-TankBottomShape"].DisplayValue.Equals("0"))
                    {
                        // Bottom shape 0 is not in this list, so it is moved to 1; other values
                        // are kept.
                        this.Parameters["PM_Tank-TankBottomShape"].DisplayValue = "1";
                        tankBottomShapeNotUpdated = false;
                    }

                    break;
                default:
                    break;
            }

            // Update the combo box controls with the corresponding values.
            if (updateCombobox && tankTopShapeNotUpdated) // Not updated yet
            {
                // Raised so controls reread a value that was not reassigned above, now against the
                // replaced item list.
                this.Parameters["PM_Tank-TankTopShape"].RaisePropertyChanged("DisplayValue");
            }

            if (updateCombobox && tankBottomShapeNotUpdated) // Not updated yet
            {
                this.Parameters["PM_Tank-TankBottomShape"].RaisePropertyChanged("DisplayValue");
            }
        }

        /// <summary>
        /// Tank shape property changed event handler.
        /// </summary>
        /// <param name="sender">
        /// The value source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void TankShapeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes rebuild the lists; other notifications from the tank shape
            // parameter are ignored.
            if (e.PropertyName != "DisplayValue")
            {
                return;
            }

            this.UpdateControls();
        }
        
        /// <summary>
        /// Add a parameter to the page.
        /// </summary>
        /// <remarks>
        /// If the parameter already exists in a device parameter collection (has been already added in the parent page), 
        /// the existing parameter is shared, so only the same parameter on read&lt;-&gt;write communication channel is involved.
        /// Otherwise, a new parameter is instantiated.
        /// </remarks>
        /// <param name="name">The parameter name.</param>
        private new void AddParameter(string name)
        {
            // Hides the base AddParameter; every call in the constructor takes Normal handling
            // through this path.
            this.AddParameter(name, ParameterHandling.Normal);
        }

        /// <summary>
        /// Add a parameter to the page.
        /// </summary>
        /// <remarks>
        /// If the parameter already exists in a device parameter collection (has been already added in the parent page) 
        /// the existing parameter is shared, so only the same instance is updated.
        /// Otherwise, a new parameter is instantiated.
        /// </remarks>
        /// <param name="name">The parameter name.</param>
        /// <param name="handling">The parameter handling.</param>
        private void AddParameter(string name, ParameterHandling handling)
        {
            bool addedFromParent = false;

            // Add from parent page if not already existing.
            if (this.ParentPage != null)
            {
                DevicePageBase parentDevicePage = this.ParentPage as DevicePageBase;
                // Sharing needs the parent to be a DevicePageBase holding the name; otherwise, or
                // if its entry is null, a new parameter is created.
                if (parentDevicePage != null && parentDevicePage.Parameters.Parameters.ContainsKey(name))
                {
                    IParameterViewModel parentPageParameter = parentDevicePage.Parameters.Parameters[name];
                    if (parentPageParameter != null)
                    {
                        // When shared, the handling argument is not applied; the parent's instance
                        // is added as it is.
                        this.Parameters.AddParameter(parentPageParameter);
                        addedFromParent = true;
                    }
                }
            }

            if (!addedFromParent)
            {
                this.Parameters.AddParameter(name, handling);
            }
        }
        #endregion
    }
}
