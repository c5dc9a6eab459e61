using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Level setup view model.
    /// </summary>
    public class LevelSetupViewModel : DevicePageBase   
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        public LevelSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Add the PMs used by the Level Setup page.
            this.Label.Reference = "STR_LevelSetup";
            // Added before the child pages are built, so the geometry page's AddParameter finds
            // and shares these instances.
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");            
            this.Parameters.AddParameter("PM_Tank-PipeDiameter");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_Tank-ProductType");

            // Initialize child pages.
            this.Pages.Add(new LevelSetupGeometryViewModel(this.UipTools, this));            
            this.Pages.Add(new LevelSetupEnvironmentViewModel(this.UipTools, this));
            this.Pages.Add(new LevelSetupVolumeViewModel(this.UipTools, this));
            this.Pages.Add(new LevelSetupScaledVariableViewModel(this.UipTools, this));
            this.Pages.Add(new GsAntennaViewModel(this.UipTools, this, false));
            // The first page added, geometry, becomes the default current page below.
            this.Pages.Add(new LevelSetupAdvancedViewModel(this.UipTools, this));
            
            // Set default page.
            this.CurrentPageInternal = this.Pages[0];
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
                return "LevelSetup";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Navigate to the indicated page and set the IsCurrent property to true.
        /// </summary>
        /// <param name="path">Path provided by the navigation tool help view</param>
        /// <param name="isBackAvailable">A value indicating whether back operation is available in the current page.</param>
        /// <param name="currentPage">The current page below which to set the 'IsCurrent' property to false</param>
        /// <param name="history">History of pages to end up at the page requested</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Set the path to the correct sub page
            string[] pathItems = path.Split('\\');

            // Only the second backslash-separated segment is used; it must equal a child page's
            // Name, such as Geometry or Antenna. A null path throws on Split.
            if (pathItems.Count() > 1)
            {
                // Find correct subindex
                foreach (var vm in this.Pages)
                {
                    // With no match, the current page stays as it was.
                    if (vm.Name == pathItems[1])
                    {
                        this.CurrentPageInternal = vm;
                        break;
                    }
                }
            }

            // The base receives an empty path; the sub page has already been chosen above.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Send the changes not sent yet and unlock communication asynchronously.
        /// </summary>
        /// <param name="str">The command parameter.</param>
        protected override void ApplyChangesCommandExecute(string str)
        {
            // Shown before the base call and hidden only in ApplyChangesCallback, so the dialog
            // stays open until that callback runs.
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Common method for apply changes callback.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Hidden before the base callback continues, pairing with the Show in
            // ApplyChangesCommandExecute.
            this.UipTools.Dialog.Progress.Hide();
            base.ApplyChangesCallback();
        }

        #endregion
    }
}
