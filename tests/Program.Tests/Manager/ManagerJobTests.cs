/*
 * End-to-end tests of the manager's job entry points, ManagerSDK and ManagerAPI, run on the
 * library that ManagerHost builds. Each test gets its own ManagerHost. Its constructor sets the
 * shared configuration to T1 2020 with a fresh temporary folder, and its Dispose restores that
 * configuration. The Collection attribute keeps these tests from running in parallel with other
 * tests in the same collection, since they all change that global configuration. A return is
 * created from a path and then addressed by its FilingID in later calls. ManagerHost.EnterName
 * writes the applicant's name to keyword 101, which moves the diagnostics and the calculated page
 * from empty to filled.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Manager;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;
using Xunit;

namespace Program.Tests.Manager
{
    /// <summary>
    /// The jobs as a host calls 005 (ManagerSDK, ManagerAPI) over the local providers
    /// of 014 (calculation, return through 013, filing, carry-forward), on the library ManagerHost
    /// builds.
    /// </summary>
    [Collection("Library store")]
    public class ManagerJobTests : IDisposable
    {
        /// <summary>
        /// Created for each test before any manager call, since CreateReturn takes its type and
        /// year from the configuration the host sets.
        /// </summary>
        private readonly ManagerHost host = new ManagerHost();

        public void Dispose() => host.Dispose();

        /// <summary>
        /// An empty options array shared by the render and tax-return calls.
        /// </summary>
        private static readonly ReturnOptions[] NoOptions = new ReturnOptions[0];

        [Fact]
        public void ReturnIsCreatedCalculatedDiagnosedSavedClosedAndOpened()
        {
            var sdk = new ManagerSDK();
            var path = Path.Combine(host.Dir, "smith.u20");
            // The type and year come from the host's configuration, T1 and 2020, not from the file
            // name.
            var request = sdk.CreateReturn(path);
            Assert.Equal((TaxTypeEnum.T1, ManagerHost.Year), (request.TaxType, request.TaxYear));
            // A new return reports DS004 and then DM001. The name is required and is still empty
            // at this point.
            Assert.Equal(new[] { "DS004", "DM001" }, sdk.RunDDM(request, DDMEvaluationMode.AllApplicants).Diagnostics.Select(d => d.DescriptorId));

            ManagerHost.EnterName(request.FilingID, "Ann Smith");
            // This run comes after the name is entered and passes cache: false; with it the
            // diagnostics list is empty.
            Assert.Empty(sdk.RunDDM(request, DDMEvaluationMode.AllApplicants, cache: false).Diagnostics);
            // Pages joins page id, field id and value. Here the single page T1A holds field 101
            // with the entered name.
            Assert.Equal("T1A:101=Ann Smith", ManagerHost.Pages(sdk.RunCalc(request, cache: false)));
            Assert.True(sdk.SaveReturn(request.FilingID));
            Assert.True(sdk.CloseReturn(request.FilingID));
            // Once the filing is unloaded, a second CloseReturn returns false rather than
            // throwing.
            new ManagerAPI().UnloadFiling(request.FilingID);
            Assert.False(sdk.CloseReturn(request.FilingID));

            // Opened again, the return is read from its file.
            var opened = sdk.OpenReturn(path);
            // The reopened return keeps its FilingID, so the id is read back from the saved file.
            Assert.Equal(request.FilingID, opened.FilingID);
            Assert.Equal("T1A:101=Ann Smith", ManagerHost.Pages(sdk.RunCalc(opened)));
            Assert.True(sdk.CloseReturn(opened.FilingID));
            // jones.u20 was never created. Any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => sdk.OpenReturn(Path.Combine(host.Dir, "jones.u20")));
        }

        /// <summary>
        /// The required name left empty is reported in each mode an applicant is diagnosed in,
        /// also after the tax-return mode's result is cached.
        /// </summary>
        [Fact]
        public void AnEmptyRequiredFieldIsReportedInTheApplicantModes()
        {
            var sdk = new ManagerSDK();
            var request = sdk.CreateReturn(Path.Combine(host.Dir, "smith.u20"));

            // The tax-return mode runs first, so the two later modes run after its result is
            // cached. Each mode must still report DM001.
            Assert.Contains("DM001", sdk.RunDDM(request, DDMEvaluationMode.ApplicantTaxReturn).Diagnostics.Select(d => d.DescriptorId));
            Assert.Contains("DM001", sdk.RunDDM(request, DDMEvaluationMode.AllApplicants).Diagnostics.Select(d => d.DescriptorId));
            Assert.Contains("DM001", sdk.RunDDM(request, DDMEvaluationMode.ApplicantFiling).Diagnostics.Select(d => d.DescriptorId));
        }

        [Fact]
        public void FilingKeyedApiServesPagesDataDiagnosticsReturnAndFiling()
        {
            var id = new ManagerSDK().CreateReturn(Path.Combine(host.Dir, "smith.u20")).FilingID;
            var api = new ManagerAPI();

            // A new return has applicant 1 with plan 1, and it has a single table-of-contents
            // entry.
            Assert.Equal(1, api.GetApplicants(id).Single().ApplicantID);
            Assert.Equal(1, api.GetPlans(id, 1).Single().PlanID);
            var toc = api.GetToc(id, 1, 1).Single();
            Assert.Equal("About you", toc.Label);
            // Appending ";" to the printed toc id lets ParsePath read it as a page path.
            var page = IDT.ParsePath(IDT.Print(toc.ID) + ";");
            Assert.Equal("#K*101", IDT.Print(api.GetXiglData(id, 1, 1, page).Single().ID));
            // Before the name is entered, the page shows DS004 in filing mode. After the name is
            // entered the same query is empty.
            Assert.Contains("DS004", api.GetDdm(id, 1, 1, page, DDMEvaluationMode.ApplicantFiling).Select(d => d.DescriptorID));

            Assert.True(ManagerHost.EnterName(id, "Ann Smith"));
            Assert.Equal("Ann Smith", api.GetApplicant(id, 1).Name);
            // A null page returns the data of every page, and that data includes the name.
            Assert.Contains(api.GetData(id, 1, 1, null), d => IDT.Print(d.ID) == "#K*101" && (string)d.Values.Single().Value == "Ann Smith");
            Assert.Empty(api.GetDdm(id, 1, 1, page, DDMEvaluationMode.ApplicantFiling));
            // A help search for "name" answers with the keyword number 101.
            Assert.Equal("101", api.SearchHelp(TaxTypeEnum.T1, ManagerHost.Year, LanguageEnum.en, "name"));

            // The tax return, its PDF and its e-filing wait for a licence (none is registered here);
            // an unknown service or filing is refused first.
            Assert.Equal(ExceptionCodes.ActivationDemoKey.Name, Assert.Throws<KnownException>(() => api.GetTaxReturn(id, 1, 1, NoOptions)).Name);
            Assert.Equal(ExceptionCodes.ActivationDemoKey.Name, Assert.Throws<KnownException>(() => api.GetTaxPDF(id, 1, 1, null, NoOptions)).Name);
            Assert.Equal(ExceptionCodes.ActivationDemoKey.Name, Assert.Throws<KnownException>(() => api.SubmitFiling(id, 1, 1, "CRA_T1General", new OnlineOption[0])).Name);
            // An unknown service throws NotImplementedException before any licence check.
            Assert.Throws<NotImplementedException>(() => api.SubmitFiling(id, 1, 1, "CRA_T2General", new OnlineOption[0]));
            // An unknown filing id gives FilingNotFound.
            Assert.Equal(ExceptionCodes.FilingNotFound.Name, Assert.Throws<KnownException>(() => api.GetApplicants(Guid.NewGuid())).Name);
        }

        /// <summary>
        /// Each taxpayer's calculated return (GetTaxReturn waits for a licence) rendered
        /// by the return provider 003's start-up registers (014 over 013's PdfWrapper), from a
        /// print queue that holds the taxpayer's values, and e-filed by the filing provider.
        /// </summary>
        [Fact]
        public void EachCalculatedReturnIsRenderedFromItsValuesAndFiled()
        {
            var sdk = new ManagerSDK();
            var locator = CommonServiceLocator.ServiceLocator.Current;
            var renderer = locator.GetInstance<IReturnProvider>();
            // The single service comes from the service.xml that ManagerHost writes: CRA,
            // T1General.
            var service = new ManagerAPI().GetTaxServices(TaxTypeEnum.T1, ManagerHost.Year).Single();
            // Two taxpayers are used so that each rendering and each queue must carry that
            // return's own name, not the other's.
            foreach (var name in new[] { "Ann Smith", "Bob Jones" })
            {
                var request = sdk.CreateReturn(Path.Combine(host.Dir, name + ".u20"));
                ManagerHost.EnterName(request.FilingID, name);
                var data = sdk.RunCalc(request, cache: false).GetReturnData.Single();

                Assert.Equal("T1A", renderer.RenderReturn(request, data, NoOptions).GetTaxForms.Single().ID);
                // The print queue 013 renders from.
                var field = PrintQueuePort.ConvertToCalcData(PrintQueuePort.ConvertToPrintQueue(data, TaxTypeEnum.T1), TaxTypeEnum.T1).Pages.Single().Fields.Single();
                Assert.Equal((101, name), (field.ID, field.Value));
                // The e-filing gets no global values and no options.
                Assert.True(locator.GetInstance<IOnlineProvider>().ElectronicSubmission(request, FilingType.EFile, service, data, Enumerable.Empty<IGlobalValue>(), new OnlineOption[0]).Success);
            }
        }

        [Fact]
        public void ReturnIsCarriedForwardIntoTheNextYear()
        {
            var sdk = new ManagerSDK();
            var id = sdk.CreateReturn(Path.Combine(host.Dir, "smith.u20")).FilingID;
            ManagerHost.EnterName(id, "Ann Smith");
            var old = Path.Combine(host.Dir, "smith.xml");
            using (var stream = File.Create(old))
                new DataContractSerializer(typeof(xFiling)).WriteObject(stream, new ManagerAPI().ExportFiling(id));

            // Carrying forward to 2021 yields data whose PrevFilingID links back to the 2020
            // filing.
            var next = sdk.CarryForwardFrom(TaxTypeEnum.T1, ManagerHost.Year + 1, old);
            Assert.Equal((short)(ManagerHost.Year + 1), next.TaxYear);
            Assert.Equal(id, next.PrevFilingID);
            // CreateReturn takes the year from the configuration, so the year is raised first. The
            // next test's ManagerHost sets it back to 2020.
            ConfigValues.Instance.TaxYear = ManagerHost.Year + 1;
            var request = sdk.CreateReturn(Path.Combine(host.Dir, "smith.u21"));
            new ManagerAPI().ImportFiling(request.FilingID, next);
            // The name entered in 2020 reaches the 2021 calculated page.
            Assert.Equal("T1A:101=Ann Smith", ManagerHost.Pages(sdk.RunCalc(request)));

            // A return is not carried back.
            Assert.Throws<InvalidDataException>(() => sdk.CarryForwardFrom(TaxTypeEnum.T1, ManagerHost.Year, old));
        }

        /// <summary>A filing with a removed plan and a removed applicant is exported.</summary>
        [Fact]
        public void AFilingIsExportedAfterAPlanAndAnApplicantAreRemoved()
        {
            var id = new ManagerSDK().CreateReturn(Path.Combine(host.Dir, "smith.u20")).FilingID;
            var api = new ManagerAPI();
            ManagerHost.EnterName(id, "Ann Smith");
            // Because of &&, AddApplicant runs only if AddPlan succeeded. Plan 2 goes to applicant
            // 1, and applicant 3 is new.
            Assert.True(api.AddPlan(id, 1, 2) && api.AddApplicant(id, 3));
            Assert.True(api.DeletePlan(id, 1, 2) && api.DeleteApplicant(id, 3));

            var exported = api.ExportFiling(id);
            // Removed entries stay in the export with IsRemoved set: applicant 1 is kept and
            // applicant 3 is removed.
            Assert.Equal(new[] { false, true }, exported.Applicants.Select(a => a.IsRemoved));
            // The removed plan is also still listed, so the single plan that was not removed is
            // selected by filtering.
            Assert.Equal("#K*101", IDT.Print(exported.Applicants[0].Plans.Single(p => !p.IsRemoved).Data.Single().ID));
        }

        /// <summary>
        /// 005's requests: the filing's type and year, the language of the host's thread; what
        /// the core refuses.
        /// </summary>
        [Fact]
        public void RequestsFollowTheThreadsLanguageAndTheCoreRefusesWhatItChecks()
        {
            var id = new ManagerSDK().CreateReturn(Path.Combine(host.Dir, "smith.u20")).FilingID;
            var api = new ManagerAPI();
            // The thread's culture is saved and restored in finally, so later code in this test
            // and in other tests keeps the original culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The request's language comes from the thread's culture, here fr-CA giving fr,
                // and the toc label is then French.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-CA");
                var request = api.GetDataRequest(id);
                Assert.Equal((TaxTypeEnum.T1, ManagerHost.Year, LanguageEnum.fr), (request.TaxType, request.TaxYear, request.Language));
                Assert.Equal("À propos de vous", api.GetToc(id, 1, 1).Single().Label);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // With the culture restored, the request language is English again.
            Assert.Equal(LanguageEnum.en, api.GetDataRequest(id).Language);

            // Only applicant 1 exists, so asking for applicant 2 throws.
            Assert.Equal(ExceptionCodes.InvalidApplicantNotFound.Name, Assert.Throws<KnownException>(() => api.GetApplicant(id, 2)).Name);
            // Deleting applicant 1 returns false rather than throwing.
            Assert.False(api.DeleteApplicant(id, 1));
            // An unknown page name throws Fail, while the ident-node lookup for the same name
            // returns null.
            Assert.Equal(ExceptionCodes.Fail.Name, Assert.Throws<KnownException>(() => api.GetPage(TaxTypeEnum.T1, ManagerHost.Year, LanguageEnum.en, "Nowhere")).Name);
            Assert.Null(api.GetIdentNodes(TaxTypeEnum.T1, ManagerHost.Year, "Nowhere"));
        }
    }
}
