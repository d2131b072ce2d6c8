/*
 * Compiles a diag element into a descriptor id, optional applicant and jurisdiction value
 * templates, and its arg children. Apply writes nothing to the output. Instead it evaluates the
 * templates and arguments against the current source node and hands the resulting diagnostic to
 * the context's OnDiagnostic. Serialize rebuilds the element from the same parts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.IO.Mapping.DSL
{
  /// <summary>
  /// mapping:diag
  ///
  /// ACTION:
  ///
  /// Document/Diagnostics/diag
  /// 
  /// DescriptorId == diag.id
  /// </summary>
  public class DiagElem : IMappingAction
  {
    public static DiagElem Compile(XObject source, IMappingCompiler compiler, MappingContext context)
    {
      var element = MapHelper.GetNamedElement(source, MappingName.Diagnostics.diag);
      var diagElem = new DiagElem
      {
        DescriptorId = MapHelper.GetMandatoryAttribute(element, MappingName.Diagnostics.ID),
        Applicant = MapHelper.GetOptNamedAttribute(source, MappingName.Diagnostics.A) is XAttribute applicantAttr ? AttributeValueTemplate.Compile(applicantAttr, context) : null,
        Jurisdiction = MapHelper.GetOptNamedAttribute(source, MappingName.Diagnostics.J) is XAttribute jurisdicsAttr ? AttributeValueTemplate.Compile(jurisdicsAttr, context) : null,
      };

      // Only direct arg children are compiled; other child nodes are ignored.
      foreach (var arg in element.Elements(MappingName.Diagnostics.arg))
      {
        diagElem.Arguments.Add(DiagArgElem.Compile(arg, compiler, context));
      }

      return diagElem;
    }

    public string DescriptorId { get; set; }
    public AttributeValueTemplate Applicant { get; set; }
    public AttributeValueTemplate Jurisdiction { get; set; }
    public List<DiagArgElem> Arguments { get; set; } = new List<DiagArgElem>();

    public XElement Serialize()
    {
      // XElement skips null content, so absent applicant or jurisdiction templates add no
      // attributes.
      return new XElement(MappingName.Diagnostics.diag,
        MapHelper.SerializeMandatoryAttribute(MappingName.Diagnostics.ID, DescriptorId),
        Applicant?.Serialize(),
        Jurisdiction?.Serialize(),
        from a in Arguments
        select a.Serialize()
      );
    }
    
    public void Apply(XElement source, IMappingInterpreter mapper, MappingContext context)
    {
      // Absent templates leave null here, and MappingDiagnostic then supplies its own defaults.
      int? applicantId = Applicant?.EvaluateToInteger(source, context);
      TaxJurisdiction? jurisdiction = Jurisdiction?.EvaluateToEnum<TaxJurisdiction>(source, context);
      // Arguments keep their order; one that produced no text becomes a null entry.
      var arguments = (from arg in Arguments select arg.Apply(source, mapper, context)?.ToString()).ToArray();

      IDiagnostic diagnostic = new MappingDiagnostic(DescriptorId, applicantId, jurisdiction, arguments);
      context.OnDiagnostic(diagnostic);
    }

    /// <summary>
    /// Private diagnostic record that has no location and no actions.
    /// </summary>
    private class MappingDiagnostic : IDiagnostic
    {
      public MappingDiagnostic(string descriptorID)
        : this(descriptorID, default(int?), default(TaxJurisdiction?), default(object[]))
      { }

      public MappingDiagnostic(string descriptorID, int? applicantID, TaxJurisdiction? jurisdiction, params object[] arguments)
      {
        // A null descriptor id falls back to the fixed id "DS002", and a null applicant falls back
        // to 1; a null jurisdiction stays null.
        DescriptorId = descriptorID ?? "DS002";
        ApplicantID = applicantID ?? 1;
        Jurisdiction = jurisdiction;
        // Null argument arrays, such as the one from the single-argument constructor, become empty
        // so that Arguments is never null.
        Arguments = arguments ?? new object[] { };
      }

      public string DescriptorId { get; }
      public int ApplicantID { get; }
      public TaxJurisdiction? Jurisdiction { get; }
      public object[] Arguments { get; }

      public ILocation GetLocation => null;
      public IEnumerable<IDiagnosticAction> GetActions => Enumerable.Empty<IDiagnosticAction>(); 
    }
  }
}
