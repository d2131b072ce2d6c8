/*
 * Collects the text and CDATA that follow the current element into one string, reading forward
 * until the first end element. Other node types are passed over.
 */
using System.Linq;
using System.Text;
using System.Xml;

namespace BRINEMEX.DDM.IO
{
    internal static class XmlReaderExtensions
    {
        public static string ReadTextContent(this XmlReader reader)
        {
            bool ready = false;
            StringBuilder sb = new StringBuilder();

            // An empty element, or a null reader, yields "" without moving the reader.
            if (reader != null && !reader.IsEmptyElement) {
                while (!ready && reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            sb.Append(reader.Value);
                            break;

                        // The loop stops at the first end element of any kind. With a nested
                        // child, that is the child's end, so text after the child is left unread.
                        case XmlNodeType.EndElement:
                            ready = true;
                            break;
                    }
                }
            }

            return sb.ToString();
        }
    }
}
