using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Builder class, which constructs instances of the ProofTestSaveReportViewModel class.
    /// Implements legacy builder pattern - constructs, configures and
    /// returns ProofTestSaveReportViewModel instances (default product), but could also
    /// build other types (therefore Product property contains a ProofTestSaveReportViewModel
    /// instance which is configured; but this property could also be used
    /// to build other types if required).
    /// </summary>
    public class ProofTestSaveReportViewModelBuilder : PageBuilder<ProofTestSaveReportViewModel>
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the ProofTestSaveReportViewModelBuilder class
        /// </summary>
        /// <param name="uipTools">Instance of UipUiTools class which provides access
        /// to common functionalities of UIP.</param>
        public ProofTestSaveReportViewModelBuilder(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo smvDeviceInfo)
        {
            // Initialize attributes, individual attributes set new by the SetXYZ methods of the builder.
            Parts[nameof(SetContactParameters)] = false;
            // Flags record which optional setters ran. Both start false until their SetXYZ method
            // is called.
            Parts[nameof(SetNotes)] = false;

            Product = new ProofTestSaveReportViewModel(uipTools, parentPage, smvDeviceInfo);
        }
        #endregion

        /// <summary>
        /// Each name is registered as a required parameter. The internal setters then subscribe the
        /// change handler and lift write protection.
        /// </summary>
        public ProofTestSaveReportViewModelBuilder SetContactParameters(string performedByParameter, string contactInformationParameter, 
            string approvedByParameter, string locationParameter)
        {
            Product.PerformedByParameter = AddParameter(performedByParameter);
            Product.ContactInformationParameter = AddParameter(contactInformationParameter);
            Product.ApprovedByParameter = AddParameter(approvedByParameter);
            Product.LocationParameter = AddParameter(locationParameter);
            Parts[nameof(SetContactParameters)] = true;

            return this;
        }
        
        public ProofTestSaveReportViewModelBuilder SetNotes(string notesParameter)
        {
            Product.NotesParameter = AddParameter(notesParameter);
            Parts[nameof(SetNotes)] = true;
            
            return this;
        }

        #region private methods

        private IParameterViewModel AddParameter(string parameterName)
        {
            // The parameter is registered first and then read back by name, so the view model
            // receives the collection's own instance.
            Product.Parameters.AddParameter(parameterName, ParameterHandling.Required);
            return this.Product.Parameters[parameterName];
        }

        #endregion
    }
}
