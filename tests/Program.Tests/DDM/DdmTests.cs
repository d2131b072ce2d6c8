/*
 * Runs the DataDiagnosticsManager singleton from XML to report. Rules are parsed and compiled
 * against a T1 2023 English tax context, then evaluated post-calc for one current applicant at a
 * time, with both applicants in every request. Traced through the Rules, Anne (1) has no keyword
 * 100 and 1500 in keyword 200, so she gets T4MISSING and RANGE. Bob (2) has 10 and 500, so he gets
 * INRANGE. The tests then check that these diagnostics survive a serialize-and-recompile round
 * trip, that broken rules turn into one failure diagnostic, that a var takes its override value,
 * and how each report type groups and titles the results.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using BRINEMEX.DDM;
using BRINEMEX.DDM.Report;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using Xunit;

namespace Program.Tests.DDM
{
    public class DdmTests
    {
        // T4 box 14 (keyword 100) must be there; box 22 (keyword 200) above 1000 is out of range,
        // otherwise a negative one is refused and any other is noted.
        private const string Rules = @"<DataRules>
  <ruleset>
    <rule>
      <ifCondition>not(hasValue(/A[@id=$cc]/S[@k='100']))</ifCondition>
      <thenAction>addDiag('T4MISSING')</thenAction>
    </rule>
    <choose>
      <when rel=""amount(/A[@id=$cc]/S[@k='200']) &gt; 1000"">
        <rule><ifCondition>true()</ifCondition><thenAction>addDiag('RANGE')</thenAction></rule>
      </when>
      <otherwise>
        <rule>
          <ifCondition>amount(/A[@id=$cc]/S[@k='200']) &lt; 0</ifCondition>
          <thenAction>addDiag('NEGATIVE')</thenAction>
          <elseAction>addDiag('INRANGE')</elseAction>
        </rule>
      </otherwise>
    </choose>
  </ruleset>
</DataRules>";

        /// <summary>
        /// Descriptors give titles and types by id. NEGATIVE has none, because no test's data
        /// reaches it.
        /// </summary>
        private const string Descriptors = @"<diagnosticDescriptors>
  <diagnosticDescriptor ID='T4MISSING' diagnosticType='RequiredValueMissing'><title lang='en'>T4 box 14 is missing</title></diagnosticDescriptor>
  <diagnosticDescriptor ID='RANGE' diagnosticType='Warning'><title lang='en'>Box 22 is above 1000</title></diagnosticDescriptor>
  <diagnosticDescriptor ID='INRANGE' diagnosticType='Information'><title lang='en'>Box 22 checked</title></diagnosticDescriptor>
</diagnosticDescriptors>";

        /// <summary>
        /// Both applicants go into every request. The rules pick the current one through $cc.
        /// </summary>
        private static readonly IApplicant Anne = new Applicant(1, "Anne"), Bob = new Applicant(2, "Bob");

        private static readonly Dictionary<short, IStructureItem[]> Data = new Dictionary<short, IStructureItem[]>
        {
            [1] = new IStructureItem[] { new Item(200, 1500m) },
            [2] = new IStructureItem[] { new Item(100, 10m), new Item(200, 500m) },
        };

        /// <summary>
        /// One shared instance, so every test goes through the same manager.
        /// </summary>
        private static IDataDiagnosticsManager Ddm => DataDiagnosticsManager.Instance;

        /// <summary>
        /// A new T1 2023 English context for each compile.
        /// </summary>
        private static IDDMCompilationContext Context() =>
            Ddm.CompilationContextBuilder.SetTaxContext(TaxContext.Create(TaxTypeEnum.T1, 2023, LanguageEnum.en)).BuildContext();

        private static IDataRules Compile(string xml)
        {
            var context = Context();
            // Parsing and compiling use the same context.
            return Ddm.CompileRules(Ddm.ParseRules(XmlReader.Create(new StringReader(xml)), context), context);
        }

        /// <summary>
        /// The selector maps each applicant to its Data entry. SetCurrentApplicant picks whose
        /// diagnostics come back, as the per-applicant asserts show.
        /// </summary>
        private static IDiagnosticBag Evaluate(IDataRules rules, short applicant) =>
            Ddm.Evaluate(Ddm.RequestBuilder.SetRules(rules).AddApplicants(new[] { Anne, Bob }, a => Data[a.ApplicantID])
                .SetEvaluationMode(DDMEvaluationMode.PostCalc).SetCurrentApplicant(applicant).BuildRequest(), CancellationToken.None);

        [Fact]
        public void RulesCompiledFromXmlGiveTheDiagnosticsOfEachApplicantAndSurviveTheirCache()
        {
            var rules = Compile(Rules);
            Assert.True(rules.IsCompiled);
            // The diagnostics follow rule order: the missing-box rule first, then the range rule.
            Assert.Equal(new[] { "T4MISSING", "RANGE" }, Evaluate(rules, 1).Select(x => x.DescriptorId));
            Assert.Equal(new[] { "INRANGE" }, Evaluate(rules, 2).Select(x => x.DescriptorId));

            // The factory caches the loaded rules as XML and reads them back.
            var cache = new StringWriter();
            // Disposing the writer flushes it before the cache text is read.
            using (var writer = XmlWriter.Create(cache)) Ddm.SerializeRules(writer, rules);
            var again = Compile(cache.ToString());
            Assert.Equal(new[] { "T4MISSING", "RANGE" }, Evaluate(again, 1).Select(x => x.DescriptorId));
            Assert.Equal(new[] { "INRANGE" }, Evaluate(again, 2).Select(x => x.DescriptorId));
        }

        [Fact]
        public void RulesThatDoNotCompileEndInACatastrophicFailureButEmptyDefaultRulesDoNot()
        {
            // An unknown function keeps the rules from compiling.
            var broken = Compile(Rules.Replace("true()", "nosuchfunction()"));
            Assert.False(broken.IsCompiled);
            // Evaluating uncompiled rules yields a single DS001 in place of any rule's result.
            Assert.Equal(new[] { "DS001" }, Evaluate(broken, 2).Select(x => x.DescriptorId));

            var defaults = Ddm.BuildDefaultRules(TaxContext.Create(TaxTypeEnum.T1, 2023, LanguageEnum.en));
            // Default rules hold nothing, so they give no diagnostics.
            Assert.Empty(Evaluate(defaults, 2));
        }

        [Fact]
        public void AVarTakesTheValueOfItsRelevantWhenOverride()
        {
            // Box 22's limit is 1000, but 600 for applicant 2.
            var rules = Compile(@"<DataRules><ruleset>
  <var name=""limit"" value=""1000""><when rel=""$cc = 2"" value=""600""/></var>
  <rule>
    <ifCondition>amount(/A[@id=$cc]/S[@k='200']) &gt; $limit</ifCondition>
    <thenAction>addDiag('RANGE')</thenAction>
    <elseAction>addDiag('INRANGE')</elseAction>
  </rule>
</ruleset></DataRules>");
            Assert.True(rules.IsCompiled);
            // Anne: 1500 > 1000 gives RANGE. Bob: the override makes the limit 600, and 500 is not
            // above it, so he gets INRANGE.
            Assert.Equal(new[] { "RANGE" }, Evaluate(rules, 1).Select(x => x.DescriptorId));
            Assert.Equal(new[] { "INRANGE" }, Evaluate(rules, 2).Select(x => x.DescriptorId));
        }

        [Fact]
        public void AFrenchAmountArgumentIsShownAtItsValue()
        {
            var descriptors = Ddm.ReadDescriptors(XmlReader.Create(new StringReader(
                "<diagnosticDescriptors><diagnosticDescriptor ID='AMT' diagnosticType='Information'><title lang='fr'>Montant {0:N2}</title></diagnosticDescriptor></diagnosticDescriptors>"))).ToDictionary(x => x.ID);
            // addDiag gets two arguments, keyword 200's path and the text '12,50'.
            var rules = Compile("<DataRules><ruleset><rule><ifCondition>true()</ifCondition><thenAction>addDiag('AMT', /A[@id=$cc]/S[@k='200'], '12,50')</thenAction></rule></ruleset></DataRules>");
            var report = Ddm.GetReportBuilder(DDMReportType.Normalized, new DDMReportContext(TaxTypeEnum.T1, 2023, LanguageEnum.fr))
                .SetDescriptorSelector(d => descriptors[d.DescriptorId]).AddDiagnostics(Evaluate(rules, 2)).Build();
            // The French title shows 12,50 formatted with N2, not the 500 held in Bob's keyword
            // 200.
            Assert.Equal(new[] { "Montant 12,50" }, report.Diagnostics.Select(x => x.Title));
        }

        [Fact]
        public void MessageReportFilesEachApplicantsDiagnosticsUnderItsNameAndAnEmptyOneBlocksNothing()
        {
            var descriptors = Ddm.ReadDescriptors(XmlReader.Create(new StringReader(Descriptors))).ToDictionary(x => x.ID);
            var rules = Compile(Rules);
            var context = new DDMReportContext(TaxTypeEnum.T1, 2023, LanguageEnum.en);
            // The applicant selector names the applicant groups, and the descriptor selector
            // supplies titles and types.
            IDDMReport Message(IEnumerable<IDiagnostic> diagnostics) => Ddm.GetReportBuilder(DDMReportType.Message, context)
                .SetApplicantSelector(x => x == 1 ? "Anne" : "Bob")
                .SetDescriptorSelector(d => descriptors[d.DescriptorId])
                .AddDiagnostics(diagnostics)
                .Build();

            var report = Message(Evaluate(rules, 1).Concat(Evaluate(rules, 2)));
            // With Anne's missing-value diagnostic present, the report blocks calculation.
            Assert.False(report.CanCalc);
            Assert.Equal(new[] { "T4 box 14 is missing", "Box 22 is above 1000", "Box 22 checked" }, report.Diagnostics.Select(x => x.Title));
            var applicants = report.Children.Where(x => !x.Template).ToList();
            // Each applicant group's first child holds the applicant's name. Template children are
            // skipped.
            Assert.Equal(new[] { "Anne", "Bob" }, applicants.Select(a => a.Children.First().Values.Single().ObjectString));
            // Bob's group holds only his own non-template diagnostic.
            Assert.Equal(new[] { "INRANGE" }, applicants[1].Children.OfType<IDisplayableDiagnostic>().Where(x => !((IStructureItem)x).Template).Select(x => x.DescriptorID));

            var empty = Message(Enumerable.Empty<IDiagnostic>());
            // A report with no diagnostics blocks neither calculation nor filing, and it has no
            // groups.
            Assert.True(empty.CanCalc && empty.CanFile);
            Assert.Empty(empty.Children);

            var flat = Ddm.GetReportBuilder(DDMReportType.Normalized, context).SetDescriptorSelector(d => descriptors[d.DescriptorId])
                .AddDiagnostics(Evaluate(rules, 1)).Build();
            Assert.False(flat.CanCalc);
            Assert.Equal(new[] { "T4 box 14 is missing", "Box 22 is above 1000" }, flat.Diagnostics.Select(x => x.Title));
            // The normalized report lists diagnostics flat, with no groups.
            Assert.Empty(flat.Children);
        }
    }
}
