using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builds a register list page and groups its registers into blocks by the prefix of their
    /// names.
    /// </summary>
    public class RegistersViewModelBuilder : PageBuilder<RegistersViewModel>
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistersViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="pageName">The page name.</param>
        public RegistersViewModelBuilder(UipUiTools uipTools, IPage parentPage, string pageName)
        {
            // Part flags start false and are set by their matching methods; DisableEditing and the
            // unit setters have no flag.
            Parts["SetRegisters"] = false;
            Parts["SetDisplayMasks"] = false;
            Parts["SetPageLabelReference"] = false;
            Product = new RegistersViewModel(uipTools, parentPage, pageName);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Sets the registers.
        /// </summary>
        /// <param name="registerList">The register list.</param>
        /// <returns>Calling Builder</returns>
        public RegistersViewModelBuilder SetRegisters(List<IRegister> registerList)
        {
            Product.Registers = registerList;

            foreach (IRegister reg in Product.Registers)
            {
                // Only names with exactly one dash define a block, taken from the part before it.
                // For example "A-B" gives block "A", while "A" or "A-B-C" add none.
                string[] result = reg.Info.Name.Split(new char[] { '-' });
                // The Contains check keeps each block once, in the order first seen.
                if ((result.Count() == 2) && !Product.Blocks.Contains(result[0]))
                {
                    Product.Blocks.Add(result[0]);
                }
            }

            // The first block is preselected; when no name has two parts, SelectedBlock is left
            // unchanged.
            if (Product.Blocks.Any())
            {
                Product.SelectedBlock = Product.Blocks.First();
            }

            Parts["SetRegisters"] = true;
            return this;
        }

        /// <summary>
        /// Sets the display masks.
        /// </summary>
        /// <param name="masks">The masks.</param>
        /// <returns>Calling Builder</returns>
        public RegistersViewModelBuilder SetDisplayMasks(IDictionary<string, string> masks)
        {
            Product.SetDisplayMasks(masks);
            Parts["SetDisplayMasks"] = true;
            return this;
        }

        /// <summary>
        /// Set the reading parameters as not editable.
        /// </summary>
        /// <returns>Calling Builder</returns>
        public RegistersViewModelBuilder DisableEditing()
        {
            Product.IsEditable = false;
            return this;
        }

        /// <summary>
        /// Sets the page label reference.
        /// </summary>
        /// <param name="labelReference">The label reference.</param>
        /// <returns>Calling Builder</returns>
        public RegistersViewModelBuilder SetPageLabelReference(string labelReference)
        {
            // Replaces the label reference the view model was created with.
            Product.Label.Reference = labelReference;
            Parts["SetPageLabelReference"] = true;
            return this;
        }

        /// <summary>
        /// set the specific parameters updated event.
        /// </summary>
        /// <param name="parameterNames">Uit unit display value.</param>
        /// <returns>Calling Builder.</returns>
        public RegistersViewModelBuilder SetPresentationUnitsRefreshTriggers(IEnumerable<string> parameterNames)
        {
            Product.PresentationUnitsRefreshTriggers = parameterNames;
            return this;
        }

        /// <summary>
        /// Sets the dynamic units hadler.
        /// </summary>
        /// <param name="unitHandler">The unit handler.</param>
        /// <returns>Calling Builder</returns>
        public RegistersViewModelBuilder SetDynamicUnitsHadler(DynamicUnitParameterHandler unitHandler)
        {
            Product.UnitHandler = unitHandler;
            return this;
        }
        #endregion
    }
}
