/*
 * Collects the inputs for a proof test report. The constructor creates the report creator and
 * marks three parts as not yet supplied. Each chained method copies its arguments onto that
 * product, flags its own part as done in Parts, and returns the builder so calls can be chained.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using Solmera.Dalnoren.UI;

    public class ProofTestWizardReportCreatorBuilder : PageBuilder<ProofTestWizardReportCreator>
    {
        public ProofTestWizardReportCreatorBuilder(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo)
        {
            // Each key matches a method below, and its part stays false until that method has run.
            Parts["ProofTestVerificationResults"] = false;
            Parts["SetContactInformation"] = false;
            Parts["SetNotes"] = false;

            Product = new ProofTestWizardReportCreator(uipTools, parentPage, deviceInfo);
        }

        public ProofTestWizardReportCreatorBuilder ProofTestVerificationResults(
            IEnumerable<SummaryEntryItem> testResults)
        {
            Product.TestResults = testResults;
            Parts["ProofTestVerificationResults"] = true;
            return this;
        }

        public ProofTestWizardReportCreatorBuilder SetContactInformation(string performedByNameChangedName,
            string contactInformation, string location, string approvedByNameChangedName)
        {
            // The four values are copied as given, and null or empty strings pass through
            // unchecked.
            Product.PerformedByName = performedByNameChangedName;
            Product.ContactInformation = contactInformation;
            Product.Location = location;
            Product.ApprovedByName = approvedByNameChangedName;
            Parts["SetContactInformation"] = true;
            return this;
        }


        public ProofTestWizardReportCreatorBuilder SetNotes(string notes)
        {
            Product.Notes = notes;
            Parts["SetNotes"] = true;

            return this;
        }
    }
}
