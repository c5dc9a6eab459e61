using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Builder class for Smart Meter Verification Report creator.
	/// </summary>
	public class SmartMeterVerificationReportCreatorBuilder
		: PageBuilder<SmartMeterVerificationReportCreator>
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the SmartMeterVerificationReportCreatorBuilder class.
		/// </summary>
		/// <param name="uipTools">The UipTools.</param>
		/// <param name="parentPage">The parent page.</param>
		/// <param name="unitHandler">The unit handler.</param>
		public SmartMeterVerificationReportCreatorBuilder(UipUiTools uipTools, IPage parentPage, DynamicUnitParameterHandler unitHandler)
		{
			// set the required parts
			this.Parts["SetMeterVerificationResults"] = false;
			// Each part flag starts false and is set to true only by its matching setter, so the
			// flags record which setters have been called.
			this.Parts["SetContactInformation"] = false;
			this.Parts["SetNotes"] = false;

			// set product
			this.Product = new SmartMeterVerificationReportCreator(uipTools, parentPage, unitHandler);
		}
		#endregion Constructor

		/// <summary>
		/// Sets the SetMeterVerificationResults.
		/// </summary>
		/// <param name="record">The SMV record.</param>
		/// <param name="testResults">The test results.</param>
		/// <returns>Builder pattern class.</returns>
		public SmartMeterVerificationReportCreatorBuilder SetMeterVerificationResults(SmartMeterVerificationRecord record, IEnumerable<SummaryEntryItem> testResults)
		{
			// Both values go straight onto the product. The part is marked set even if record or
			// testResults is null.
			this.Product.Record = record;
			this.Product.TestResults = testResults;

			this.Parts["SetMeterVerificationResults"] = true;

			return this;
		}

		/// <summary>
		/// Sets the SetContactInformation.
		/// </summary>
		/// <param name="contactName">The contact name.</param>
		/// <param name="contactInformation">The contact information.</param>
		/// <param name="location">The location.</param>
		/// <returns>Builder pattern class.</returns>
		public SmartMeterVerificationReportCreatorBuilder SetContactInformation(string contactName, string contactInformation, string location)
		{
			this.Product.ContactName = contactName;
			this.Product.ContactInformation = contactInformation;
			this.Product.Location = location;

			this.Parts["SetContactInformation"] = true;

			return this;
		}

		/// <summary>
		/// Sets the SetNotes.
		/// </summary>
		/// <param name="notes">The notes.</param>
		/// <returns>Builder pattern class.</returns>
		public SmartMeterVerificationReportCreatorBuilder SetNotes(string notes)
		{
			// Notes may be null or empty and still count as set.
			this.Product.Notes = notes;
			this.Parts["SetNotes"] = true;

			return this;
		}
	}
}
