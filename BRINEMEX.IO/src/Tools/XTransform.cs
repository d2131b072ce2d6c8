/*
 * Compiles an XSLT stylesheet, given as a string or a stream, into an XslCompiledTransform once
 * and then applies it to XDocuments. The result is either a new XDocument or a string. The
 * resolver given at construction is used to read the stylesheet and its imports, and is the
 * default resolver for transforms unless another is passed.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace BRINEMEX.IO.Tools
{
    public class XTransform
    {
        public XslCompiledTransform XSL { get; } = new XslCompiledTransform();

        public XTransform(string xsl, XsltSettings xsltSettings, XmlResolver documentResolver)
        {
            if (xsl == null) { throw new ArgumentNullException(nameof(xsl)); }

            DocumentResolver = documentResolver;
            // DTDs in the stylesheet are parsed, and external references go through
            // documentResolver. With a null resolver they are not fetched.
            var readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, XmlResolver = documentResolver };
            using (var reader = new System.IO.StringReader(xsl))
            using (var xsltReader = XmlReader.Create(reader, readerSettings))
            {
                XSL.Load(xsltReader, xsltSettings, documentResolver);
            }
        }
        public XTransform(System.IO.Stream xsl, XsltSettings xsltSettings, XmlResolver documentResolver)
        {
            if (xsl == null) { throw new ArgumentNullException(nameof(xsl)); }

            DocumentResolver = documentResolver;
            var readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, XmlResolver = documentResolver };
            // Disposing the StreamReader also closes the caller's stream.
            using (var reader = new System.IO.StreamReader(xsl))
            using (var xsltReader = XmlReader.Create(reader, readerSettings))
            {
                XSL.Load(xsltReader, xsltSettings, documentResolver);
            }
        }
        public XmlResolver DocumentResolver { get; private set; }

        public XDocument Transform(XDocument source) { return Transform(source, null); }
        public XDocument Transform(XDocument source, XsltArgumentList arguments) { return Transform(source, arguments, DocumentResolver); }
        public XDocument Transform(XDocument source, XsltArgumentList arguments, XmlResolver resolver)
        {
            var result = new XDocument();
            // The writer is configured from a clone of the stylesheet's own output settings and
            // fills the new XDocument through its writer.
            using (var xsltWriter = XmlWriter.Create(result.CreateWriter(), XSL.OutputSettings.Clone()))
            {
                // The writer is disposed before returning, so all output has been flushed into
                // result.
                XSL.Transform(source.CreateReader(), arguments, xsltWriter, resolver);
            }
            return result;
        }

        public string TransformToText(XDocument source) { return TransformToText(source, null); }
        public string TransformToText(XDocument source, XsltArgumentList arguments) { return TransformToText(source, arguments, DocumentResolver); }
        public string TransformToText(XDocument source, XsltArgumentList arguments, XmlResolver resolver)
        {
            var result = new StringBuilder();
            var xslSettings = XSL.OutputSettings.Clone();
            // StringWriter reports UTF-16, so an emitted XML declaration names that encoding
            // whatever xsl:output says.
            using (var writer = new System.IO.StringWriter(result))
            using (var xsltWriter = XmlWriter.Create(writer, xslSettings))
            {
                // The same stylesheet output settings apply here, so a text-method stylesheet
                // produces plain text.
                XSL.Transform(source.CreateReader(), arguments, xsltWriter, resolver);
            }
            return result.ToString();
        }
    }
}
