using System;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Environment child page of level setup; shows an unsupported message when the device has the
    /// selected product type's option disabled.
    /// </summary>
    public class LevelSetupEnvironmentViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Stays false until a product type change is handled; the initial device value is not
        /// evaluated.
        /// </summary>
        private bool isUnsupportedMessageShown;
        /// <summary>
        /// Starts hidden and becomes visible only when the product type changes to liquid.
        /// </summary>
        private bool isProcessConditionsVisible;
        private bool disposed;        

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupEnvironmentViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        public LevelSetupEnvironmentViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Add the PMs used by the Environment page.
            this.Label.Reference = "STR_Environment";

            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");
            this.Parameters.AddParameter("PM_Tank-PipeDiameter");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-ProductType");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-MaxLevelRate");
            this.Parameters.AddParameter("PM_Tank-TankEnvironment");
            this.Parameters.AddParameter("PM_Tank-ProductDielecRange");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");

            // Add translations to the product dielectric range enumerated listbox items.            
            ValueWithItemsParameterValidation<uint> validation = (ValueWithItemsParameterValidation<uint>)this.Parameters["PM_Tank-ProductDielecRange"].ValidationInfo;
            // The direct cast above throws if the validation info is of another type; an empty
            // item list is left untouched.
            if (validation.Items.Count > 0)
            {
                // Only the first entry's text is replaced; its value is kept, so the stored
                // setting does not change.
                validation.Items[0] = new LocalizedEnumeratedParameterEntry(validation.Items[0].Value, ResourceManager.FindString("STR_Default"));
            }

            // Subscribe to product type property changed.
            ((INotifyPropertyChanged)this.Parameters["PM_Tank-ProductType"]).PropertyChanged += this.ProductTypeChanged;

            // Set initial values.
            this.isProcessConditionsVisible = false;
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
                return "Environment";
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsUnsupportedMessageShown.
        /// </summary>
        public bool IsUnsupportedMessageShown
        {
            get
            {
                return this.isUnsupportedMessageShown;
            }

            private set
            {
                Set("IsUnsupportedMessageShown", ref this.isUnsupportedMessageShown, value);
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether IsProcessConditionsVisible.
        /// </summary>
        public bool IsProcessConditionsVisible
        {
            get
            {
                return this.isProcessConditionsVisible;
            }

            set
            {
                Set("IsProcessConditionsVisible", ref this.isProcessConditionsVisible, value);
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
                // Unsubscribe product type property changed.
                ((INotifyPropertyChanged)this.Parameters["PM_Tank-ProductType"]).PropertyChanged -= this.ProductTypeChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Product type property changed event handler.
        /// </summary>
        /// <param name="sender">
        /// The value source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void ProductTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes are handled; other notifications from the parameter are
            // ignored.
            if (e.PropertyName != "DisplayValue")
            {
                return; 
            }

            // Senders of another type are ignored, leaving both flags as they were.
            EnumeratedParameterViewModel epvm = sender as EnumeratedParameterViewModel;

            if (epvm != null)
            {
                switch (epvm.DisplayValue)
                {
                    case "0": // liquid
                        // The direct cast throws if the device options are not R5408DeviceOptions.
                        this.IsUnsupportedMessageShown = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionLiquidEnabled;
                        this.IsProcessConditionsVisible = true;
                        break;
                    case "1": // solid
                        this.IsUnsupportedMessageShown = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionSolidEnabled;
                        this.IsProcessConditionsVisible = false;
                        break;
                    // Any other product type keeps both flags unchanged, including a message shown
                    // for an earlier type.
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
