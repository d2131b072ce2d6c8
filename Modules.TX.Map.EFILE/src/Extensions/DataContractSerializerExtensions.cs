/*
 * Converts objects to and from XElement with a DataContractSerializer.
 */
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Modules.TX.Map.EFILE.Extensions
{
    public static class DataContractSerializerExtensions {
        public static TResult ReadFromXElement<TResult>( this DataContractSerializer serializer, XElement source ) {
            var result = default( TResult );
            using( var reader = source.CreateReader() ) {
                // The cast throws if the deserialized object is not a TResult.
                result = (TResult)serializer.ReadObject( reader );
            }
            return result;
        }

        public static XElement WriteToXElement<T>( this DataContractSerializer serializer, T source, XmlWriterSettings settings ) {
            var sb = new StringBuilder();
            // The writer is flushed and disposed before the StringBuilder is read, so the parsed
            // text is the complete output.
            using( var writer = XmlWriter.Create( sb, settings ) ) {
                serializer.WriteObject( writer, source );
                writer.Flush();
            }
            // Re-parsing the text gives a standalone element; the settings must produce
            // well-formed XML.
            return XElement.Parse( sb.ToString() );
        }
    }
}
