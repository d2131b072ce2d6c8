/*
 * Turns XPath function arguments into nullable integers, reading a node-set argument through the
 * string value of its first node.
 */
using System.Linq;
using System.Xml.XPath;

using BRINEMEX.Infrastructure;

namespace Modules.TX.Map.EFILE.Extensions
{
    public static class ArgumentArrayExtensions {
        public static int? GetIntegerAt( this object[] args, int index )
            => ConvertToInteger( args?.ElementAtOrDefault( index ) );

        static int? ConvertToInteger( object arg ) {
            int? value = null;
            if( arg is XPathNodeIterator nodes ) {
                value = Conversion.ConvertToInteger( ConvertToString( nodes ) );
            } else {
                value = Conversion.ConvertToInteger( arg );
            }
            return value;
        }

        static string ConvertToString( XPathNodeIterator nodes ) {
            string value = null;
            // An empty node set yields null; otherwise only the first node's value is used.
            if( nodes != null && nodes.Count > 0 && nodes.MoveNext() ) {
                value = nodes.Current.Value;
            }
            return value;
        }
    }
}
