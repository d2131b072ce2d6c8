/*
 * Text node whose value is written unescaped through WriteRaw, so markup inside it reaches the
 * output verbatim.
 */
using System.Xml;
using System.Xml.Linq;

namespace BRINEMEX.IO.Tools
{
    public class XRawText : XText
    {
        public XRawText(string text) : base(text) { }
        public XRawText(XText text) : base(text) { }

        public override void WriteTo(XmlWriter writer) { writer.WriteRaw(Value); }
    }
}
