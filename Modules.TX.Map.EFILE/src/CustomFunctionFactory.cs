/*
 * Adds an XPath extension function, ExpandParagraph, that a mapping can call with three integer
 * arguments to pull paragraph text from an IPrintQueueParagraphData extension object placed on the
 * mapping context.
 */
using System;
using System.Xml.XPath;

using BRINEMEX.IO.Mapping;

using Modules.TX.Map.EFILE.Extensions;
using Modules.TX.Map.EFILE.Infrastructure;

namespace Modules.TX.Map.EFILE
{
    public static class CustomFunctionFactory {
        public const string NamespaceName = "http://onvio.ca/conversions/v1/mapping/functions";

        public static IMappingCompiler Functions( IMappingCompiler compiler ) {
            // The function returns a string and is declared with three arguments.
            compiler.Factory.FunctionFactory.RegisterFunction( NamespaceName, "ExpandParagraph", ExpandParagraphImpl, XPathResultType.String, new XPathResultType[ 3 ] );
            return compiler;
        }

        static string ExpandParagraphImpl( MappingContext context, object[] args ) {
            string result = null;
            // Missing or non-numeric arguments become 0.
            var source = args.GetIntegerAt( 0 ) ?? 0;
            var index = args.GetIntegerAt( 1 ) ?? 0;
            var instance = args.GetIntegerAt( 2 ) ?? 0;
            // The extension object is looked up under the key "IPrintQueueParagraphData"; if it is
            // absent the result is empty.
            string paragraphs = context.GetExtensionObject<IPrintQueueParagraphData>( "IPrintQueueParagraphData" )?.GetParagraphData( source, index, instance );
            if( !string.IsNullOrEmpty( paragraphs ) )
                result = paragraphs.StartsWith( "<", StringComparison.InvariantCulture ) ? "<![CDATA[" + paragraphs + "]]>" : paragraphs;
            return result ?? string.Empty;
        }
    }
}
