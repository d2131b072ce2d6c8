using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Factory.Source;
using BRINEMEX.Factory.Source.Nxgl;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Portable.Online;
using Xunit;

namespace Program.Tests.Factory
{
    public class FactoryHelpersTests
    {
        [Fact]
        public void AnonymizedFilingKeepsNoBirthDate()
        {
            var filing = new xFiling { TaxType = TaxTypeEnum.T1, TaxYear = 2024, Applicants = new List<xApplicant>
            {
                new xApplicant { ApplicantID = 1, Name = "Ann Smith", Ident = "046454286", Date = "1980-01-01", Plans = new List<xPlan>() }
            } };

            var applicant = FilingFactory.AnonymizeReference(filing).Applicants.Single();

            Assert.Equal("****", applicant.Name);
            Assert.Null(applicant.Date);
        }

        [Fact]
        public void FilingSummarySkipsAResultWithoutItsService()
        {
            var services = new[] { new xTaxService { Jurisdiction = FilingService.Federal, Name = "T1General" } };
            var events = new[] { EventFactory.CreateNew(EventType.filerResult, EventStatus.Succes, "Ann", param: "Efile") };

            var summary = EventFactory.ResultSummary(services, events, FilingType.Efile);

            Assert.Empty(summary.GetResults);
        }

        [Fact]
        public void ListTagsBecomeBracedMarkup()
        {
            Assert.Equal("{ul}{li}One{/li}{/ul}", StringParser.CleanString("<ul><li>One</li></ul>"));
        }

        [Fact]
        public void ArticleBlocksKeepTheirClosingMarkup()
        {
            Assert.Equal("{head}Title{/head}{para}One{/para}", ArticleFactory.FormatForXigl("<header>Title</header><p>One</p>"));
        }
    }
}
