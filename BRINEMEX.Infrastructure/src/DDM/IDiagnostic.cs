using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Raw diagnostic raised by rule evaluation; text comes later from the descriptor named by
    /// DescriptorId.
    /// </summary>
    public interface IDiagnostic
    {
        int ApplicantID { get; }

        string DescriptorId { get; }

        /// <summary>
        /// Values substituted into the descriptor's localized text.
        /// </summary>
        object[] Arguments { get; }

        /// <summary>
        /// Null when the diagnostic is not tied to one jurisdiction.
        /// </summary>
        TaxJurisdiction? Jurisdiction { get; }

        ILocation GetLocation { get; }

        IEnumerable<IDiagnosticAction> GetActions { get; }
    }

    public interface IDiagnosticAction
    {
        string ID { get; }

        string Description { get; }

        /// <summary>
        /// Automatic actions can be applied without the user choosing them.
        /// </summary>
        bool IsAutomatic { get; }

        System.Action<IDiagnostic> Action { get; }

        void Execute();
    }

    /// <summary>
    /// Classifies raw diagnostics into analyzed ones with a severity level.
    /// </summary>
    public interface IDiagnosticAnalyzer
    {
        IAnalyzedDiagnostic Analyze(IDiagnostic diagnostic);

        IEnumerable<IAnalyzedDiagnostic> Analyze(IEnumerable<IDiagnostic> diagnostics);

        /// <summary>
        /// Gets the type of the diagnostic, one of DiagnosticType.Level1Block / DiagnosticType.Level2Block / DiagnosticType.Alert / DiagnosticType.Info
        /// </summary>
        /// <paramref name="diagnostic"/>
        DiagnosticType GetDiagnosticType(IDiagnostic diagnostic);
    }

    public interface IDiagnosticBuilder
    {
        IDiagnosticBuilder SetApplicantId(int applicantId);

        IDiagnosticBuilder SetDescriptorId(string descriptorId);

        IDiagnosticBuilder SetJurisdiction(TaxJurisdiction? jurisdiction);

        IDiagnosticBuilder SetLocation(ILocation location);

        IDiagnosticBuilder AddArguments(params object[] arguments);

        IDiagnostic Build();
    }

    /// <summary>
    /// Static definition shared by all diagnostics with this ID, with text per language.
    /// </summary>
    public interface IDiagnosticDescriptor
    {
        string ID { get; }

        DiagnosticType Type { get; }

        IEnumerable<string> Tags { get; }

        IDictionary<LanguageEnum, string> Titles { get; }

        IDictionary<LanguageEnum, string> Summaries { get; }

        IDictionary<LanguageEnum, string> Details { get; }
    }

    public interface IDiagnosticDescriptorBuilder
    {
        IDiagnosticDescriptorBuilder SetID(string id);

        /// <summary>
        /// Type and tags arrive as text, tags in one delimited string, as read from XML.
        /// </summary>
        IDiagnosticDescriptorBuilder SetType(string type);

        IDiagnosticDescriptorBuilder SetTags(string delimitedTags);

        /// <summary>
        /// Language defaults to null here; which language that selects is up to the implementation.
        /// </summary>
        IDiagnosticDescriptorBuilder AddTitle(string title, string language = null);

        IDiagnosticDescriptorBuilder AddSummary(string summary, string language = null);

        IDiagnosticDescriptorBuilder AddDetails(string details, string language = null);

        IDiagnosticDescriptor Build();
    }

    /// <summary>
    /// Diagnostic with text already resolved for a single language, ready to show.
    /// </summary>
    public interface IDisplayableDiagnostic
    {
        int ApplicantID { get; }

        DiagnosticType Type { get; }

        TaxJurisdiction? Jurisdiction { get; }

        string DescriptorID { get; }

        IEnumerable<string> DescriptorTags { get; }

        string Title { get; }

        string Summary { get; }

        string Details { get; }

        ILocation Location { get; }
    }

    /// <summary>
    /// <see langword="true"/> when a diagnostic has been created without an underlying database object. This is used
    /// to represent generic "diagnostics" that need to be displayed to the user, but don't really have an existence
    /// beyond that. In these cases there isn't any point in constructing a heavyweight IDiagnostic type, when a simple
    /// primitive class will suffice. Once a diagnostic has been "upgraded" (typically because it needs to be stored) it
    /// has an ID (which will be non-null) attached.
    /// 
    /// It's _probably_ wasteful to store diagnostics as this, since they're essentially transient. However, a sufficiently
    /// smart persistence layer could theoretically analyze these & disregard them eventually maybe. 
    /// </summary>
    public interface ISimpleDiagnostic
    {
        /// <summary>
        /// Applicant and jurisdiction are nullable, unlike in IDiagnostic.
        /// </summary>
        short? ApplicantID { get; }

        string DescriptorId { get; }

        string Location { get; }

        /// <summary>
        /// Raw byte value of a TaxJurisdiction.
        /// </summary>
        byte? Jurisdiction { get; }

        object[] Arguments { get; }
    }
}
