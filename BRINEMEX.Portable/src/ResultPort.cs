/*
 * Static helpers, one of them an extension method, that turn interface-typed calculation and
 * filing results into the concrete portable classes, member by member. Each list copier walks its
 * source in order and hands every item to a single-item copier. The two CopyFields/CopyField pairs
 * call each other, so field trees of any depth are rebuilt. Lists and dictionaries are rebuilt as
 * new instances. Values such as a field's Value or a diagnostic's Arguments are assigned directly
 * rather than passed through a copier.
 */
namespace BRINEMEX.Portable
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Calc;
    using Common;
    using Result;
    using Infrastructure.DDM;
    using Infrastructure.Interfaces;
    using Infrastructure.Interfaces.Modules;

    public static class ResultPort
    {
        /// <summary>
        /// Extension method that fills a new xReturnData. The IDs and HasTaxReturn are assigned as
        /// they are. Diagnostics, globals and pages go through their copiers. Buffers is rebuilt
        /// entry by entry into a new dictionary, so later changes to either dictionary do not show
        /// up in the other.
        /// </summary>
        public static xReturnData CopyResultData(this IReturnData s)
        {
            var d = new xReturnData();

            d.ApplicantID = s.ApplicantID;
            d.PlanID = s.PlanID;

            d.Diags = CopyCalcDiags(s.GetDiags);
            d.Globals = CommonPort.CopyGlobalValues(s.GetGlobals);
            d.HasTaxReturn = s.HasTaxReturn;
            d.Pages = CopyPages(s.GetPages);

            d.Buffers = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in s.Buffers)
            {
                d.Buffers.Add(pair.Key, pair.Value);
            }

            return d;
        }
        /// <summary>
        /// Returns null for null input. Otherwise it returns a new list with one CopyPage result
        /// per source page, kept in order. An empty source gives an empty list.
        /// </summary>
        public static List<xPage> CopyPages(IEnumerable<IPage> source)
        {
            if (source == null)
            {
                return null;
            }

            var list = new List<xPage>();
            foreach (IPage s in source)
            {
                list.Add(CopyPage(s));
            }
            return list;
        }
        /// <summary>
        /// Form types are collected into a new list with ToList. Fields go through CopyFields,
        /// which gives null when the page has no field sequence.
        /// </summary>
        public static xPage CopyPage(IPage s) => new xPage()
        {
            ID = s.ID,
            Instance = s.Instance,
            PrintReason = s.PrintReason,
            FormTypes = s.GetFormTypes.ToList(),
            Fields = CopyFields(s.GetFields)
        };
        /// <summary>
        /// Overload for calculation fields. Null input stays null, which is what stops the
        /// recursion with CopyField at leaf fields.
        /// </summary>
        public static List<xField> CopyFields(IEnumerable<IField> source)
        {
            if (source == null)
            {
                return null;
            }

            var list = new List<xField>();
            foreach (IField s in source)
            {
                list.Add(CopyField(s));
            }
            return list;
        }
        /// <summary>
        /// Children comes from calling CopyFields on the child sequence, so the copy runs
        /// depth-first. Example: a field with two childless children makes CopyField run three
        /// times, and each leaf ends up with null or empty Children, matching its source.
        /// </summary>
        public static xField CopyField(IField s) => new xField()
        {
            ID = s.ID,
            Instance = s.Instance,
            Code = s.Code,
            Type = s.Type,
            Value = s.Value,
            Children = CopyFields(s.GetChildren)
        };        
        /// <summary>
        /// Returns null for null input. Otherwise it copies each diagnostic in order through
        /// CopyCalcDiag.
        /// </summary>
        public static List<xCalcDiagnostic> CopyCalcDiags(IEnumerable<IDiagnostic> source)
        {
            if (source == null)
            {
                return null;
            }

            var list = new List<xCalcDiagnostic>();
            foreach (IDiagnostic s in source)
            {
                list.Add(CopyCalcDiag(s));
            }
            return list;
        }
        /// <summary>
        /// Location goes through CommonPort.CopyLocation, and Actions is collected into a new
        /// array. Arguments is assigned directly.
        /// </summary>
        public static xCalcDiagnostic CopyCalcDiag(IDiagnostic s)
        {
            xCalcDiagnostic d = new xCalcDiagnostic();

            d.ApplicantID = s.ApplicantID;
            d.DescriptorId = s.DescriptorId;
            d.Jurisdiction = s.Jurisdiction;
            d.Location = CommonPort.CopyLocation(s.GetLocation);

            d.Actions = s.GetActions.ToArray();
            d.Arguments = s.Arguments;
            
            return d;
        }
        
        /// <summary>
        /// A null return copies to null. A null form sequence stays null, and an empty one becomes
        /// an empty list.
        /// </summary>
        public static xTaxReturn CopyReturn(ITaxReturn s)
        {
            if(s == null)
            {
                return null;
            }

            var d = new xTaxReturn();

            d.ApplicantID = s.ApplicantID;
            d.PlanID = s.PlanID;

            // This check is needed because CopyForms iterates without testing its source for null.
            if(s.GetTaxForms == null)
            {
                d.TaxForms = null;
            }
            else
            {
                d.TaxForms = CopyForms(s.GetTaxForms);
            }

            return d;
        }

        /// <summary>
        /// Precondition: the source must not be null. CopyReturn makes sure of this before calling.
        /// </summary>
        public static List<xTaxForm> CopyForms(IEnumerable<ITaxForm> source)
        {
            var list = new List<xTaxForm>();

            foreach(ITaxForm s in source)
            {
                list.Add(CopyForm(s));
            }
            return list;
        }
        public static xTaxForm CopyForm(ITaxForm s) => new xTaxForm()
        {
            ID = s.ID,
            Page = s.Page,
            Instance = s.Instance,
            Markup = s.Markup,
            Name = s.Name,
            Orientation = s.Orientation,
            PageJurPrint = s.PageJurPrint,
            PageJurEFile = s.PageJurEFile,
            PageJur = s.PageJur,
            FormType = s.FormType,
            Fields = CopyFields(s.GetFields)
        };

        /// <summary>
        /// Overload for tax-form fields; the ITaxField element type selects it. Null input returns
        /// null, which ends the recursion at leaves.
        /// </summary>
        public static List<xTaxField> CopyFields(IEnumerable<ITaxField> source)
        {
            if (source == null)
                return null;

            var list = new List<xTaxField>();

            foreach (ITaxField s in source)
            {
                list.Add(CopyField(s));
            }
            return list;
        }
        /// <summary>
        /// Recurses through Children in the same way as the IField version, and also copies Link
        /// and Position, the latter through LayoutPort.CopyPosition.
        /// </summary>
        public static xTaxField CopyField(ITaxField s) => new xTaxField()
        {
            ID = s.ID,
            Instance = s.Instance,
            Link = s.Link,
            Type = s.Type,
            Code = s.Code,
            Value = s.Value,
            Children = CopyFields(s.GetChildren),
            Position = LayoutPort.CopyPosition(s.GetPosition)
        };

        /// <summary>
        /// A null summary gives null. Otherwise the copied results are wrapped in a new xReport.
        /// </summary>
        public static xReport CopyReport(IFilingSummary s)
        {
            if (s == null)
            {
                return null;
            }

            var d = new xReport();
            d.Results = CopyResults(s.GetResults);
            return d;
        }
        /// <summary>
        /// No null check, so GetResults must not be null. A null element gives a null entry in the
        /// list, because CopyResult returns null for it.
        /// </summary>
        public static List<xResult> CopyResults(IEnumerable<IFilingResult> source)
        {
            var list = new List<xResult>();

            foreach (IFilingResult s in source)
            {
                list.Add(CopyResult(s));
            }
            return list;
        }
        public static xResult CopyResult(IFilingResult s)
        {
            if (s == null)
            {
                return null;
            }

            var d = new xResult();
            d.Balance = s.Balance;
            d.Confirmation = s.Confirmation;
            d.Date = s.Date;
            d.Hash = s.Hash;
            d.Ident = s.Ident;
            d.Jurisdiction = s.Jurisdiction;
            d.Service = s.Service;
            d.Message = s.Message;
            d.Name = s.Name;
            d.Snapshot = s.Snapshot;
            d.Success = s.Success;
            d.Transaction = s.Transaction;
            d.Transmitted = s.Transmitted;
            d.Type = s.Type;
            d.Stream = s.Stream;

            // Rebuilt by reading each key and indexing back into the source. Example: source keys
            // "A" and "B" give a new two-entry dictionary that is separate from the source.
            d.ErrorCodes = new Dictionary<string, string>();
            foreach (String key in s.ErrorCodes.Keys)
            {
                d.ErrorCodes.Add(key, s.ErrorCodes[key]);
            }

            return d;
        }
    }
}
