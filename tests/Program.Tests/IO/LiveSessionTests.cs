/*
 * Exercises LiveSession and SessionManager against the sample library store, inside the "Library
 * store" collection so these tests do not run alongside the store's other tests. xUnit creates a
 * new instance for each test and disposes it afterwards, so the StoreFactoryTests field brackets
 * every test. The SessionManager tests wire stub providers and a vetoing EventManager to check
 * which exception reaches the caller.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.IO;
using BRINEMEX.IO.Domain;
using BRINEMEX.Manager;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using Modules.WinContext;
using Program.Tests.Factory;
using Xunit;

namespace Program.Tests.IO
{
    /// <summary>
    /// The live model of one plan as SessionManager opens it, on the sample library's store
    /// (Factory/SampleLibrary, built in compiler mode).
    /// </summary>
    [Collection("Library store")]
    public class LiveSessionTests : System.IDisposable
    {
        // Saves the configuration now and puts it back after each test, as the store's tests do.
        readonly StoreFactoryTests configuration = new StoreFactoryTests();

        public void Dispose() => configuration.Dispose();

        static LiveSession Open()
        {
            // Configure runs before the session is built, so the session opens on the
            // compiler-mode store.
            StoreFactoryTests.Configure(compiler: true);
            return new LiveSession(TaxTypeEnum.T1, 2024, 1, 1, new IStructureData[] { Shared.Record("#K*101", "Ann") }, null);
        }

        [Fact]
        public void FixedPageIsNotRemoved()
        {
            var live = Open();
            var page = live.GetToc(LanguageEnum.en).Single();

            // The single TOC page is fixed: RemovePage answers false, and the table of contents
            // still holds that one page.
            Assert.False(live.RemovePage(page.Link.GetTocPath()));
            Assert.Single(live.GetToc(LanguageEnum.en));
        }

        /// <summary>A host's events that veto every filing and plan opened.</summary>
        class Veto : EventManager, IEventManager
        {
            /// <summary>
            /// These methods are declared new, so they hide EventManager's members. Re-listing
            /// IEventManager on Veto maps the interface's methods to these versions, so
            /// SessionManager's calls through the interface reach them.
            /// </summary>
            public new bool? OnOpenFiling(IDataRequest request, ISessionManager session, IFiling filing, out string message)
            {
                message = "closed";
                return false;
            }

            public new bool? OnOpenPlan(IDataRequest request, ISessionManager session, IPlan plan, out string message)
            {
                message = "closed";
                return false;
            }
        }

        [Fact]
        public void VetoedFilingAbsentFromStorageIsReportedClosed()
        {
            var manager = new SessionManager(new SessionProvider(), new DataProvider.DataProvider(), new SecurityProvider(), null, new Veto(), null, null);

            // A fresh filing ID is not in storage. The veto's message becomes the exception
            // message.
            var e = Assert.Throws<FilingClosedException>(() => manager.GetFiling(new DataRequest(System.Guid.Empty, System.Guid.NewGuid())));
            Assert.Equal("closed", e.Message);
        }

        [Fact]
        public void VetoedPlanStaysClosedWhenAskedAgain()
        {
            var sessions = new SessionProvider();
            var manager = new SessionManager(sessions, new DataProvider.DataProvider(), new SecurityProvider(), null, new Veto(), null, null);
            var request = new DataRequest(System.Guid.Empty, System.Guid.NewGuid()) { ApplicantID = 1, PlanID = 1 };
            var filing = new Filing(request.FilingID, TaxTypeEnum.T1, 2024);
            var plan = new Plan(1, 1);
            plan.SetEvents(new IEventData[0]);
            filing.AddApplicant(new Applicant(1, plan));
            // The filing is put in the current session's storage, so GetPlan finds it. The
            // exception then comes from the plan veto, not from a missing filing.
            sessions.Current.StoreFiling(filing);

            Assert.Throws<FilingClosedException>(() => manager.GetPlan(request));
            // The second call must throw as well: the first attempt does not leave the vetoed plan
            // open.
            Assert.Throws<FilingClosedException>(() => manager.GetPlan(request));
        }

        [Fact]
        public void FailedInitializationOfAPlanIsRaised()
        {
            var manager = new SessionManager(new SessionProvider(), new DataProvider.DataProvider(), new SecurityProvider(), null, new EventManager(), null, null);

            // With no veto, initializing a plan of an unknown filing raises KnownException
            // carrying FilingNotFound's code.
            var e = Assert.Throws<KnownException>(() => manager.InitializePlan(new DataRequest(System.Guid.Empty, System.Guid.NewGuid()), new IStructureData[0]));
            Assert.Equal(ExceptionCodes.FilingNotFound.Code, e.Code);
        }
    }
}
