using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.DDM
{
    /// <summary>
    /// Severity bits run from lowest to highest, so a larger value means a more severe class.
    /// Values can be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum DiagnosticClassType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        Information = 1 << 0, //"informatia" %nf_tt14%
        Analysis = 1 << 1, //"analysis" %nf_tt14%
        Optimization = 1 << 2, //"optimization" %nf_tt13%
        Warning = 1 << 3, //"warning" %nf_tt15%
        BlockingElectronicFiling = ErrorBlocksElectronicFiling,
        ErrorBlocksElectronicFiling = 1 << 4, //"error" %nf_tt16%
        ErrorBlocksFiling = 1 << 5, //"hyper_error" %nf_tt17%
        BlockingFiling = ErrorBlocksFiling,
        ErrorBlocksCalc = 1 << 6, //"atmostf_er" %nf_tt18%
        BlockingCalc = ErrorBlocksCalc,
        Calculation = ErrorBlocksCalc,
        FatalError = 1 << 7, //"super_error" %nf_tt19%
    }

    public enum DiagnosticCategory
    {
        Miscellaneous,
        Value,
        Keyword,
        Group,
        Page,
        Calc,
        System,
    }

    /// <summary>
    /// Member order sets the byte values. Inserting a member renumbers every member after it.
    /// </summary>
    public enum DiagnosticType : byte
    {
        // Other spellings alias a member's value. Some stand before their member, so that
        // Enum.ToString() under Mono still prints the member's own name.
        //value
        Error = DIAGE,
        DIAGE = 0, //error:maroon:red
        DIAGW_RSI_ERROR, //tip:teal:eink:dim1:dim2
        DIAGW,	//warn:red
        Warning = DIAGW,

        //keyword - wherever func Line(value) most likely
        MISSINGE,	//error:maroon
        MISSINGW_RSI_ERROR, //tip:teal:eink:dim1
        DIAGW_GIFI_ERROR,
        MISSINGW_GIFI_ERROR,

        //group
        DIAGF,		//failed:red
        DIAGA,		//alert:orange
        DIAGO,		//ok:blue
        Optimization = DIAGO,

        //system, page
        FATALERROR,	//missing: teal
        Information = INFO,
        INFO = 11,		//info: green

        //virtual pages only: e.g. TaxTips (TIP)
        TaxTip = TAXTIP,
        TAXTIP = 12,     //tip: teal
        // Names the other parts use that this list lacked (new values).
        ElementViolatesStructureRule = 13,
        MissingElementReferenceAmounts = 14,
        MissingElementReferenced = 15,
        MissingRequiredGIFIAmount = 16,
        MissingRequiredGIFICode = 17,
        None = 18,
        Note = 19,
        Other = 20,
        RecordInvalidForJurisdiction = 21,
        RequiredValueMissing = 22,
        RuleViolation = 23,
        SecurityProfileViolation = 24,
        StructureRecordCountError = 25,
    }

    /// <summary>
    /// DDM-diagnostic
    /// </summary>
    public interface IAnalyzedDiagnostic : IDiagnostic
    {
        /// <summary>
        /// Primary tag
        /// </summary>
        DiagnosticType Type { get; }

        /// <summary>
        /// Secondary tags
        /// </summary>
        IEnumerable<string> DescriptorTags { get; }
    }
}
