/*
 * Adds XSLT parameters in the empty namespace and returns the same list so calls can be chained. A
 * null list is skipped without error, and a null string value is sent as an empty string.
 */
namespace Modules.T2.Conversions.NOA.Extensions
{
    using System;
    using System.Xml.Xsl;

    public static class XsltArgumentListExtensions
    {
        public static XsltArgumentList AddGlobalParam(this XsltArgumentList arguments, string name, object value)
        {
            arguments?.AddParam(name, String.Empty, value);
            return arguments;
        }

        public static XsltArgumentList AddGlobalParam(this XsltArgumentList arguments, string name, string value)
        {
            arguments?.AddParam(name, String.Empty, value ?? String.Empty);
            return arguments;
        }
    }
}
