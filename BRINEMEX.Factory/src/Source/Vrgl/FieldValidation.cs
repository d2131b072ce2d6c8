/*
 * Holds one validation rule for a field: its kind, a value, an optional parameter, a diagnostic
 * descriptor ID and a relevance. A rule is filled either from an XML rule element, whose DiagID
 * and Value children supply the descriptor and value, or by static helpers that build date, mask
 * and regex rules in code.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using BRINEMEX.DDM;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Source.Vrgl
{
    internal class FieldValidation : IValidationProperty
    {
        public FieldValidation ( ValueValidationType type )
        {
            this.Type = type;
            // Param stays null unless an initializer or setter assigns it; the XML constructor
            // never reads one.
            this.Param = null;
        }
        public FieldValidation ( ValueValidationType type, XmlReader xmlReader ) : this ( type )
        {
            if ( xmlReader == null )
            {
                throw new ArgumentNullException();
            }
            // Reads only the children of the current rule element and takes each child's text content.
            Int32 ruleDepth = xmlReader.Depth;
            Boolean isEmptyRule = xmlReader.IsEmptyElement;
            // For an empty element the loop is skipped and the reader stays on it; otherwise the
            // loop stops on the rule's end tag, where depth falls back to ruleDepth.
            while ( !isEmptyRule && xmlReader.Read() && xmlReader.Depth > ruleDepth )
            {
                if ( xmlReader.NodeType == XmlNodeType.Element )
                {
                    switch ( xmlReader.LocalName )
                    {
                        case "DiagID":
                            this.DescriptorID = xmlReader.ReadString();
                            break;
                        case "Value":
                            // Values read from XML are kept as strings, unlike the DateTime that
                            // CreateDateValidation stores.
                            this.Value = xmlReader.ReadString();
                            break;
                    }
                }
            }
        }

        internal static FieldValidation CreateDateValidation ( ValueValidationType validationType, Int32 year, Int32 month, Int32 day, String descriptorID = null, String param = null )
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for an impossible date
            // such as month 13.
            return new FieldValidation( validationType )
            { Value = new DateTime( year, month, day ), DescriptorID = descriptorID, Param = param };
        }
        internal static FieldValidation CreateMaskValidation ( String mask, String descriptorID = null, String param = null )
        {
            return new FieldValidation( ValueValidationType.Mask )
            { Value = mask, DescriptorID = descriptorID, Param = param };
        }
        internal static FieldValidation CreateRegexValidation ( String pattern, String descriptorID = null, String param = null )
        {
            // Constructing the Regex throws ArgumentException for an invalid pattern, so a bad
            // pattern fails here rather than when the rule is used.
            return new Regex( pattern ) != null ?
                new FieldValidation( ValueValidationType.RegEx ) { Value = pattern, DescriptorID = descriptorID, Param = param } :
                null;
        }

        #region IValidationProperty Members

        public ValueValidationType Type { get; private set; }
        public Object Value { get; set; }
        public String Param { get; set; }
        public String DescriptorID { get; set; }
        public IRelevance Relevance { get; set; }

        #endregion
    }
}
