using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.Factory
{
    class ResultFactory
    {
        public ResultFactory()
        {
        }
    }

    /// <summary>
    /// Turns calculated-results XML, made of S structure elements holding V value elements, into a
    /// live structure tree.
    /// </summary>
    public static class ResultsParser
    {
        const string xmlStructure = "S";
        const string xmlValue = "V";
        const string attid = "id";
        const string attvisible = "vis";
        const string attenabled = "enb";
        const string attinstance = "i";
        const string attfield = "f";
        const string atttype = "t";

        /// <summary>
        /// Used for null or empty input so callers always get a hidden root instead of a parse
        /// error.
        /// </summary>
        const string EmptyResults = "<S id=\"Results\" vis=\"false\" />";

        /// <summary>
        /// Converts a ReturnResults stream into the structure tree.
        /// </summary>
        public static IStructureItem CreateStructure(string xmlString)
        {
            // Malformed XML after cleaning makes XElement.Parse throw.
            var x = string.IsNullOrEmpty(xmlString)
                ? XElement.Parse(EmptyResults)
                : XElement.Parse(Clean(xmlString));

            return CreateStructure(x);
        }

        static IStructureLive CreateStructure(XElement xml)
        {
            // When xml is null the message build reads xml.Name and throws NullReferenceException
            // rather than ResultFormatException.
            if (xml == null || xml.Name != xmlStructure)
            {
                throw new ResultFormatException("Schema element name mismatch: " + xml.Name);
            }

            // MUST be present or node is rejected
            var id = XmlFormatter.StringValue(xml.Attribute(attid));

            // MAY be absent, but must has valid value if present 
            var instance = XmlFormatter.ShortValue(xml.Attribute(attinstance));

            // true if vis not present
            var visible = XmlFormatter.BooleanTrueValue(xml.Attribute(attvisible)); 

            // construct ID
            var Id = IDT.FromSingle(IdentifierType.LibraryNode, PartType.System, PartKey.System, id, instance);

            // build children value nodes
            var value = new List<IValueLive>();                        
            foreach(var xs in xml.Elements(xmlValue))
            {
                // MUST be omitted (to clear node) or valid 
                var attfieldval = XmlFormatter.ByteValue(xs.Attribute(attfield)); 

                // MUST be omitted (to clear node) or valid 
                var type = xs.Attribute(atttype) != null 
                    ? EnumFormatter.InputEnum(XmlFormatter.StringValue(xs.Attribute(atttype)))
                    : InputType.Unknown;

                // DEFAULTS to true - Used to determine if item is checked off
                var enabled = XmlFormatter.BooleanTrueValue(xs.Attribute(attenabled)); 
                
                // DEFAULTS to false - Used only for fields
                var dc = XmlFormatter.BooleanValue(xs.Attribute(attenabled)); 
                
                // Value holds the concatenated text of the element and its descendants.
                var val = xs.Value;

                // A value without the f attribute rejects the whole results document.
                if(attfieldval == null) 
                {
                    throw new ResultFormatException("Value element must specify an id.");
                }

                var vd = StructureFactory.AnyValueParam(EnumFormatter.ValueEnum(type), attfieldval.Value, type, dc, enabled, val, null);

                value.Add(vd);
            }

            // build child structure nodes
            var st = new StructureLive(Id, null, null, value.ToArray());
            // Children are parsed depth first, so a bad element anywhere rejects the whole tree.
            foreach (var xs in xml.Elements(xmlStructure))
            {
                st.AddChild(CreateStructure(xs));
            }

            // always last or repeat states cause header to become invisible after children are added
            st.IsVisible = visible;

            // indicate template
            st.Template = instance != null && instance == 0;

            return st;
        }

        /// <summary>
        /// Swaps HTML fragments that would break XML parsing for a space or a {br/} marker before
        /// the string is parsed.
        /// </summary>
        static string Clean(string xmlString)
        {
            return xmlString
                .Replace("&nbsp;", " ")
                .Replace("</div>", "{br/}")
                .Replace("<hr>", "{br/}");
        }
    }
}
