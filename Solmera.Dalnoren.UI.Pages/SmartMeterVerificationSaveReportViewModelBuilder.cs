using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Builder class for SmartMeterVerificationSaveReportViewModelBuilder.
	/// </summary>
	public class SmartMeterVerificationSaveReportViewModelBuilder
		: PageBuilder<SmartMeterVerificationSaveReportViewModel>
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the SmartMeterVerificationSaveReportViewModelBuilder class.
		///  Sets the partial success states of Builder for all required parts.
		/// </summary>
		/// <param name="uipTools">The uip tools.</param>
		/// <param name="parentPage">The parent page.</param>
		/// <param name="unitHandler">The unit handler.</param>
		public SmartMeterVerificationSaveReportViewModelBuilder(UipUiTools uipTools, IPage parentPage, DynamicUnitParameterHandler unitHandler)
		{
			// Both required steps start as incomplete, and each Set method marks its own step
			// done.
			this.Parts["SetContactParameters"] = false;
			this.Parts["SetNotes"] = false;

			// The product is created right away so that the Set methods can fill in its
			// parameters.
			this.Product = new SmartMeterVerificationSaveReportViewModel(uipTools, parentPage, unitHandler);
		}

		#endregion Constructor

		/// <summary>
		/// Sets the SetContactParameters.
		/// </summary>
		/// <param name="contactNameParameter">The contact name parameter.</param>
		/// <param name="contactInformationParameter">The contact information parameter.</param>
		/// <param name="locationParameter">The location parameter.</param>
		/// <returns>Builder pattern class.</returns>
		public SmartMeterVerificationSaveReportViewModelBuilder SetContactParameters(string contactNameParameter, string contactInformationParameter, string locationParameter)
		{
			// Each parameter is registered before it is assigned, because the view model's setter
			// subscribes to it and clears its write protection immediately.
			this.Product.ContactNameParameter = this.AddParameter(contactNameParameter);
			this.Product.ContactInformationParameter = this.AddParameter(contactInformationParameter);
			this.Product.LocationParameter = this.AddParameter(locationParameter);
			this.Parts["SetContactParameters"] = true;

			return this;
		}

		/// <summary>
		/// Sets the SetNotes.
		/// </summary>
		/// <param name="notesParameter">The notes parameter.</param>
		/// <returns>Builder pattern class.</returns>
		public SmartMeterVerificationSaveReportViewModelBuilder SetNotes(string notesParameter)
		{
			this.Product.NotesParameter = this.AddParameter(notesParameter);
			this.Parts["SetNotes"] = true;

			return this;
		}

		/// <summary>
		/// Registers the name with DisplayAndPromptUpdate and returns the view model stored under
		/// that same name.
		/// </summary>
		private IParameterViewModel AddParameter(string parameterName)
		{
			this.Product.Parameters.AddParameter(parameterName, ParameterHandling.DisplayAndPromptUpdate);
			return this.Product.Parameters[parameterName];
		}
	}
}
