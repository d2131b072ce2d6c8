/*
 * Converts structure, value, global, note and table-of-contents items from the interfaces into the
 * concrete x classes, using CommonPort for identifiers and expressions. Structures take one of two
 * paths. CopyStructures and CopyStructure keep the full model; when given an IRelevanceContext,
 * they drop structure items and validation rules that fail it, passing the same context down the
 * tree. ExportStructures and ExportStructure produce a slimmer xData tree of string values, with
 * postal codes and SIN numbers formatted. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Portable.Data;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Common;
using System.Linq;

namespace BRINEMEX.Portable
{
    public static class DataPort
    {
        /// <summary>
        /// Returns null, not an empty list, when source is null. CopyData relies on this to end its
        /// recursion, leaving Children null on items without children.
        /// </summary>
        public static List<xData> CopyDatas(this IEnumerable<IStructureData> source)
        {
            if (source == null) return null;

            List<xData> list = new List<xData>();
            foreach (var item in source)
                list.Add(CopyData(item));
            return list;
        }

        /// <summary>
        /// s must not be null. Children recurse through CopyDatas and notes go to CopyNotes without
        /// a context. Values go to CopyVals, which needs a non-null GetValues.
        /// </summary>
        public static xData CopyData(IStructureData s)
        {
            return new xData
            {
                ID = CommonPort.CopyIdentifier(s.GetID),
                Children = CopyDatas(s.GetChildren),
                Values = CopyVals(s.GetValues),
                Notes = CopyNotes(s.GetNotes),
                IsRemoved = s.GetIsRemoved,
                Page = s.GetPage
            };
        }

        /// <summary>
        /// Copies only ID, IsRemoved and Page, and gives Children, Notes and Values new empty
        /// lists, so the result holds no child, note or value until something adds them.
        /// </summary>
        public static xData SetupData(IStructureData s)
        {
            return new xData
            {
                ID = CommonPort.CopyIdentifier(s.GetID),
                Children = new List<xData>(),
                IsRemoved = s.GetIsRemoved,
                Notes = new List<xNote>(),
                Page = s.GetPage,
                Values = new List<xVal>()
            };
        }

        /// <summary>
        /// Iterates source directly, so unlike CopyNotes it does not accept a null source.
        /// </summary>
        public static List<xVal> CopyVals(IEnumerable<IValueData> source)
        {
            List<xVal> list = new List<xVal>();
            foreach (var item in source)
                list.Add(CopyVal(item));
            return list;
        }

        public static xVal CopyVal(IValueData s)
        {
            return new xVal
            {
                ID = s.ID,
                Type = s.Type,
                Value = s.Value
            };
        }

        public static List<xGlobal> CopyGlobals(this IEnumerable<IGlobalItem> source)
        {
            List<xGlobal> list = new List<xGlobal>();
            foreach (var item in source)
                list.Add(CopyGlobal(item));
            return list;
        }

        public static xGlobal CopyGlobal(IGlobalItem s)
        {
            return new xGlobal
            {
                Expression = CommonPort.CopyExpression(s.Expression),
                Key = s.Key,
                Shared = s.Shared,
                Type = s.Type,
                Val = s.Val
            };
        }

        /// <summary>
        /// With no context every item is copied. With a context, only items whose
        /// Relevance.CheckContext(context) returns true are kept, and CopyStructure passes the same
        /// context down, so a failing item is dropped together with its whole subtree.
        /// </summary>
        public static List<xStructure> CopyStructures(this IEnumerable<IStructureItem> source, IRelevanceContext context = null)
        {
            List<xStructure> list = new List<xStructure>();
            foreach (var item in context == null ? source : source.Where(q => q.Relevance.CheckContext(context)))
                list.Add(CopyStructure(item, context));
            return list;
        }

        /// <summary>
        /// Static decides where the live fields come from. A non-static item is read as
        /// IStructureLive for IsRemoved, IsVisible, Page and Notes, so each non-static item must
        /// implement that interface. Static items get IsRemoved false, IsVisible true and Page
        /// null, and their Notes stays unassigned.
        /// </summary>
        public static xStructure CopyStructure(IStructureItem s, IRelevanceContext context = null)
        {
            xStructure r = new xStructure();

            r.ID = CommonPort.CopyIdentifier(s.ID);
            r.Values = CopyValues(s.Values, context);
            r.Children = CopyStructures(s.Children, context);
            r.Expressions = CommonPort.CopyExpressions(s.Expressions);
            r.IsRelevant = s.IsRelevant;
            r.MaxOccurs = s.MaxOccurs;
            r.Template = s.Template;
            r.Static = s.Static;

            if(!s.Static)
            {
                var s1 = s as IStructureLive;
                r.IsRemoved = s1.IsRemoved;
                r.IsVisible = s1.IsVisible;
                r.Page = s1.Page;
                r.Notes = CopyNotes(s1.Notes, context);
            }
            else
            { 
                r.IsRemoved = false;
                r.IsVisible = true;
                r.Page = null;
            }
            
            return r;
        }

        public static List<xValue> CopyValues(IEnumerable<IValueItem> source, IRelevanceContext context = null)
        {
            List<xValue> list = new List<xValue>();
            foreach (var item in source)
                list.Add(CopyValue(item, context));
            return list;
        }

        /// <summary>
        /// Validation stays null unless both a context and a rule list exist. When both exist, Mock
        /// rules are always kept, and any other rule is kept only when its Relevance is not Null
        /// and passes CheckContext. Example: given one Mock rule and one non-Mock rule whose
        /// Relevance.Null is true, only the Mock rule is copied.
        /// </summary>
        public static xValue CopyValue(IValueItem s, IRelevanceContext context = null)
        {
            return new xValue
            {
                ID = s.ID,
                Input = s.Input,
                IsEnabled = s.IsEnabled,
                IsVisible = s.IsVisible,
                Value = s.Object,
                Type = s.Type,
                Validation = context == null || s.Validation == null ? null : CommonPort.CopyValidationPropertys( s.Validation.Where(q => q.Type == ValueValidationType.Mock || (!q.Relevance.Null && q.Relevance.CheckContext(context))))
            };
        }

        /// <summary>
        /// The context is passed on to CopyNote, which does not use it, so notes are never filtered
        /// by relevance.
        /// </summary>
        public static List<xNote> CopyNotes(IEnumerable<IStructureNote> source, IRelevanceContext context = null)
        {
            List<xNote> list = new List<xNote>();
            if (source != null)
            {
                foreach (var item in source)
                    list.Add(CopyNote(item, context));
            }
            return list;
        }

        public static xNote CopyNote(IStructureNote s, IRelevanceContext context = null)
        {
            return new xNote
            {
                DateCreated = s.DateCreated,
                DateModified = s.DateModified,
                Flag = s.Flag,
                IsRemoved = s.IsRemoved,
                ModifiedBy = s.ModifiedBy,
                Note = s.Note,
                Priority = s.Priority
            };
        }

        public static List<xData> ExportStructures(this IEnumerable<IStructureItem> source)
        {
            List<xData> list = new List<xData>();
            foreach (var item in source)
                list.Add(ExportStructure(item));
            return list;
        }

        /// <summary>
        /// Unlike CopyStructure, this chooses the live fields by a type test on IStructureLive
        /// rather than by the Static flag, and it leaves Notes unset. ExportValues turns the values
        /// into strings.
        /// </summary>
        public static xData ExportStructure(IStructureItem s)
        {
            xData r = new xData();
            r.Children = ExportStructures(s.Children);
            r.ID = CommonPort.CopyIdentifier(s.ID);
            r.Values = ExportValues(s.Values);

            if(s is IStructureLive)
            {
                var s1 = s as IStructureLive;
                r.IsRemoved = s1.IsRemoved;
                r.Page = s1.Page;
            }
            else
            {
                r.IsRemoved = false;
                r.Page = null;
            }

            return r;
        }

        public static List<xVal> ExportValues(this IEnumerable<IValueItem> source)
        {
            List<xVal> list = new List<xVal>();
            foreach (var item in source)
                list.Add(ExportValue(item));
            return list;
        }

        /// <summary>
        /// The raw ObjectString is stored first and is replaced only for PostalCode and SIN inputs.
        /// Their formatters return the input unchanged unless it has exactly the expected length.
        /// </summary>
        public static xVal ExportValue(IValueItem s)
        {
            xVal r = new xVal();

            r.ID = s.ID;
            r.Value = s.ObjectString;
            r.Type = s.Type;

            if (s.Input == InputType.PostalCode)
                r.Value = FormatPostalCode(s.ObjectString);
            else if (s.Input == InputType.SIN)
                r.Value = FormatSIN(s.ObjectString);

            return r;
        }

        private static string FormatPostalCode(string postalCode)
        {
            string r = postalCode;
            // Only a 6-character string is split into two groups of three, so "A1B2C3" becomes
            // "A1B 2C3". Null and any other length pass through.
            if (postalCode != null && postalCode.Length == 6)
            {
                r = r.Substring(0, 3) + " " + r.Substring(3, 3);
            }

            return r;
        }

        private static string FormatSIN(string sin)
        {
            string r = sin;
            // Only a 9-character string is split into three groups joined by hyphens, so
            // "123456789" becomes "123-456-789". Null and other lengths come back unchanged.
            if (sin != null && sin.Length == 9)
            {
                r = r.Substring(0, 3) + "-" + r.Substring(3, 3) + "-" + r.Substring(6, 3);
            }

            return r;
        }

        public static List<xToc> CopyItems(this IEnumerable<ITocItem> source)
        {
            List<xToc> list = new List<xToc>();
            foreach (var item in source)
                list.Add(CopyItem(item));
            return list;
        }

        /// <summary>
        /// Children are copied recursively through CopyItems. Label, Tooltip, Page, Value,
        /// IsRelevant, IsEnabled and IsVisible are set only when s is an ITocLive; otherwise they
        /// keep the defaults of a new xToc.
        /// </summary>
        public static xToc CopyItem(ITocItem s)
        {
            xToc r = new xToc();

            r.ID = CommonPort.CopyIdentifier(s.ID);
            r.Type = s.Type;
            r.Index = s.Index;
            r.Template = s.Template;
            r.MaxOccurs = s.MaxOccurs;
            r.Children = CopyItems(s.Children);
            r.Expressions = CommonPort.CopyExpressions(s.Expressions);

            if (s is ITocLive)
            {
                var s1 = s as ITocLive;
                r.Label = s1.Label;
                r.Tooltip = s1.Tooltip;
                r.Page = s1.Page;
                r.Value = s1.Value;
                r.IsRelevant = s1.IsRelevant;
                r.IsEnabled = s1.IsEnabled;
                r.IsVisible = s1.IsVisible;
            }

            return r;
        }
    }
}
