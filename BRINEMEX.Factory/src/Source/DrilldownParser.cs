/*
 * Turns a drilldown-rules XML tree into identifier nodes. The root's children become page nodes
 * keyed by a hashed FormID, and each page's children become table or field nodes. Tables recurse
 * into further tables or fields. Each field collects its TargetField children as identifier paths
 * built by GetPath. Parsing is strict and top-down: the first element or missing attribute that
 * does not fit the expected shape aborts the whole call with an exception, so no partial list is
 * returned.
 */
namespace BRINEMEX.Factory.Source
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using BRINEMEX.Factory.Objects;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities.Tools;

    public static class DrilldownParser
    {
        private const string ElemDrilldown = "DrilldownRules";
        private const string ElemSourcePage = "SourcePage";
        private const string ElemSourceTable = "SourceTable";
        private const string ElemSourceField = "SourceField";
        private const string ElemTarget = "TargetField";
        /// <summary>
        /// ElemTarget names an element, but ElemForm, ElemCell and ElemTable are used only as
        /// attribute names.
        /// </summary>
        private const string ElemForm = "FormID";
        private const string ElemCell = "CellID";
        private const string ElemTable = "TableID";

        /// <summary>
        /// Null input gives an empty list; a wrong root name, or any unexpected child at any level,
        /// throws FormatException.
        /// </summary>
        public static IEnumerable<IdentifierNode> BuildDrilldownNodes(XElement xml)
        {
            // The list is created before the null check so that a null argument returns it empty.
            var collection = new List<IdentifierNode>();
            if (xml == null)
            {
                return collection;
            }

            if (xml.Name != ElemDrilldown)
            {
                throw new FormatException();
            }

            // Only child elements are visited, so text and attributes on the root are ignored, and
            // a root with no children gives an empty list.
            foreach (var page in xml.Elements())
            {
                var node = BuildPageNode(page);
                collection.Add(node);
            }

            return collection;
        }
        
        private static IdentifierNode BuildPageNode(XElement xml)
        {
            if (xml.Name != ElemSourcePage)
            {
                throw new FormatException();
            }

            var form = xml.Attribute(ElemForm);
            if (form == null)
            {
                throw new FormatException();
            }

            // The FormID text is not checked for content here; whatever HashFormID returns for it
            // is used as the page's ID part.
            string id = form.Value;
            var children = new List<IdentifierNode>();

            foreach (var node in xml.Elements())
            {
                var n = BuildFieldOrTableNode(node);
                children.Add(n);
            }

            // Page IDs are hashed with HashFormID, while table and cell IDs below must parse as
            // integers.
            return new IdentNode(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Field, HashKeys.HashFormID(id)), children);
        }


        private static IdentifierNode BuildFieldOrTableNode(XElement xml)
        {
            // n starts null, but every branch either assigns it or throws, so null is never
            // returned.
            IdentNode n = null;

            if (xml.Name == ElemSourceTable)
            {
                var table = xml.Attribute(ElemTable);
                if (table == null)
                {
                    throw new FormatException();
                }

                string id = table.Value;
                var children = new List<IdentifierNode>();

                // Tables may nest other tables or fields to any depth.
                foreach (var node in xml.Elements())
                {
                    var c = BuildFieldOrTableNode(node);
                    children.Add(c);
                }

                // int.Parse throws FormatException for text such as "12a" and OverflowException
                // beyond the Int32 range, while "12" gives 12.
                n = new IdentNode(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Table, int.Parse(id)), children);
            }
            else if (xml.Name == ElemSourceField)
            {
                var field = xml.Attribute(ElemCell);
                if (field == null)
                {
                    throw new FormatException();
                }

                string id = field.Value;
                var children = new List<IdentifierPath>();

                foreach (var node in xml.Elements())
                {
                    // Every child of a field must be a TargetField, or BuildTargetNode throws.
                    var target = BuildTargetNode(node);
                    children.Add(target);
                }

                // Fields carry target paths rather than child nodes.
                n = new IdentNode(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Field, int.Parse(id)), null, targets: children);

                // assume no sub-level
            }
            else
            {
                throw new FormatException();
            }

            return n;
        }


        private static IdentifierPath BuildTargetNode(XElement xml)
        {
            if (xml.Name != ElemTarget)
            {
                throw new FormatException();
            }

            // Only FormID, TableID and CellID attributes are allowed; any other throws. FormID and
            // CellID are required and TableID is optional.
            var attrib = xml.Attributes();
            string form = null, tab = null, 
                field = null;

            foreach (var element in attrib)
            {
                // Name.ToString() includes any namespace, as in "{ns}FormID", so a namespaced
                // attribute falls to the default case and throws.
                switch(element.Name.ToString())
                {
                    case ElemForm:
                        form = element.Value;
                        break;
                    case ElemTable:
                        tab = element.Value;
                        break;
                    case ElemCell:
                        field = element.Value;
                        break;
                    default:
                        throw new FormatException();
                }
            }

            // An empty attribute passes this check; an empty CellID or TableID then fails
            // int.Parse, while an empty FormID goes to HashFormID as it is.
            if (form == null || field == null)
            {
                throw new FormatException();
            }

            return GetPath(form, tab, field);
        }


        private static IdentifierPath GetPath(string formId, string tableId, string cellId)
        {
            // The path is always form, then table if given, then cell, in that order.
            var builder = new IdentPathBuilder(ExpressionStart.OnForm);
            // For example, FormID "F1", TableID "3" and CellID "7" give a three-part path, and
            // without TableID the path has two parts.
            builder.Append(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Field, HashKeys.HashFormID(formId)));

            if (tableId != null)
            {
                builder.Append(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Table, int.Parse(tableId)));
            }
            builder.Append(IDT.FromSingle(IdentifierType.FormID, PartType.ID, PartKey.Field, int.Parse(cellId)));

            return builder.Complete();
        }
    }
}
