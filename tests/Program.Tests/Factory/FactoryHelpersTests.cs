/*
 * Exercises factory helpers one small case at a time: masking an applicant, summarizing filing
 * results against their services, turning HTML-style tags into braced markup, building interview
 * pages and moving a structure builder's pointer. The page tests share a FactoryContext from
 * Interview. Interview writes a one-keyword dictionary into a temporary folder, loads it and sets
 * the keyword's help summary by reflection. Keyword100 builds a new raw structure item for keyword
 * 100 on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Factory.Builders;
using BRINEMEX.Factory.Helpers;
using BRINEMEX.Factory.Source;
using BRINEMEX.Factory.Source.Nxgl;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Keywords.KLinq;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Portable.Online;
using Program.Tests.Keywords;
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

            // Only the applicant list of the returned filing is checked: the name becomes four
            // asterisks and the date is dropped, not masked.
            var applicant = FilingFactory.AnonymizeReference(filing).Applicants.Single();

            Assert.Equal("****", applicant.Name);
            Assert.Null(applicant.Date);
        }

        [Fact]
        public void FilingSummarySkipsAResultWithoutItsService()
        {
            var services = new[] { new xTaxService { Jurisdiction = FilingService.Federal, Name = "T1General" } };
            // The event's param names an Efile service, but the only service listed is T1General,
            // so the result has no service to belong to.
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
            // Each tag maps to its own braced name (header to head, p to para), and every closing
            // tag keeps its slash.
            Assert.Equal("{head}Title{/head}{para}One{/para}", ArticleFactory.FormatForXigl("<header>Title</header><p>One</p>"));
        }

        /// <summary>A factory context whose keyword dictionary holds keyword 100 with the given help summary.</summary>
        private static FactoryContext Interview(string summary)
        {
            // A new folder per call keeps calls from reading each other's file; it is deleted
            // right after Load, so the page build uses only what was loaded.
            var dir = Path.Combine(Path.GetTempPath(), "kw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            DictionaryFile.Write(dir, "dt1w1_23.dtE", new DictionaryFile.Keyword { Id = 100, Name = "WAGES", Type1 = 4 });
            var dict = KDictionary.Load(TaxTypeEnum.T1, 2023, LanguageEnum.English, dir);
            // Summary is set on the loaded keyword after Load, so each case controls the help text
            // directly.
            typeof(KKeyword).GetProperty("Summary").SetValue(dict.GetKeyword(100), summary);
            Directory.Delete(dir, true);
            return new FactoryContext(new GlobalKeywordDictionary(new[] { dict }, dict), null);
        }

        private static IStructureItem Keyword100 => StructureFactory.CreateRaw(IDT.FromSingle(IdentifierType.Structure, PartType.Integer, PartKey.Z, 100));

        /// <summary>
        /// Both summaries open a help marker, one with a square and one with an angle bracket, and
        /// never close it; the only input must then be a plain label.
        /// </summary>
        [Theory]
        [InlineData("Wages [FED12")]
        [InlineData("Tax <Q7")]
        public void AHelpMarkerWithoutItsClosingBracketAddsNoBox(string summary)
        {
            var page = InterviewFactory.BuildPage(Keyword100, Interview(summary));

            var fieldset = page.Layouts.OfType<ILayoutFieldset>().Single();
            Assert.Equal(InputType.Label, fieldset.Inputs.Single().Type);
        }

        [Fact]
        public void AnItemThatFailsOnTheIdentPageLeavesNoGroupOrSectionOpen()
        {
            var context = new FactoryContext(null, null); // no keyword dictionary: keyword items fail
            var group = StructureFactory.CreateRaw(IDT.FromSingle(IdentifierType.Structure, PartType.Integer, PartKey.Structure, 10), children: new[] { Keyword100 });
            var after = StructureFactory.CreateRaw(IDT.FromSingle(IdentifierType.Structure, PartType.Integer, PartKey.Field, 200));

            var page = InterviewFactory.BuildPage("Ident", new[] { group, after }, context);

            // The page's one section holds a single inner section. Both top-level ids must appear
            // in it, in order, so the failing group was closed and the next item was not nested in
            // it.
            var items = ((ILayoutSection)page.Layouts.Single()).Layouts.OfType<ILayoutSection>().Single().Layouts;
            Assert.Equal(new[] { group.ID, after.ID }, items.Select(l => l.ID));
            Assert.Null(context.Current);
        }

        [Fact]
        public void AValueAddedAtTheRootLeavesTheBuilderOnTheRoot()
        {
            var root = StructureFactory.CreateRaw("page");
            var builder = new StructureBuilder(ref root);
            var input = new BuildInput { ID = 2 };
            input.SetInputType(InputType.Text);

            // The first value has ID 1 and the second is a text input with ID 2; after both,
            // Pointer must be the root object itself.
            builder.AddValue(StructureFactory.AnyValueParam(ValType.String, 1, InputType.Text, true, true, null, null));
            builder.AddValue(input);

            Assert.Same(root, builder.Pointer);
        }
    }
}
