using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Data model for the overview/primaryvariables page.
    /// </summary>
    public class PrimaryVariablesHartViewModel : AllVariablesHartViewModel
    {
        private bool allVariablesShown;

        internal PrimaryVariablesHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage, "PrimaryVariables")
        {
            // Overrides the label set by the all-variables base page.
            this.Label.Reference = "STR_PrimaryVariables";
        }

        /// <summary>
        /// Gets or sets a value indicating whether all variables are shown instead of the plant background.
        /// </summary>
        public bool AllVariablesShown
        {
            get
            {
                return this.allVariablesShown;
            }

            set
            {
                // The setting is written and LogoShown is raised only when Set reports a real
                // change; LogoShown is derived and has no notification of its own.
                if (Set("AllVariablesShown", ref this.allVariablesShown, value))
                {
                    ((GeneralUipSettings)this.UipTools.Settings).ShowAllVariables = this.allVariablesShown;
                    this.RaisePropertyChanged("LogoShown");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the plant background should be shown.
        /// </summary>
        public bool LogoShown
        {
            get
            {
                return !this.allVariablesShown;
            }
        }

        /// <inheritdoc />
        public override void Load()
        {
            // Restores the saved choice before the base load, going through the setter so that
            // LogoShown follows it.
            this.AllVariablesShown = ((GeneralUipSettings)this.UipTools.Settings).ShowAllVariables;
            base.Load();
        }
    }
}
