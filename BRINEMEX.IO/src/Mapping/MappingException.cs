/*
 * An exception that records where in an XML source a mapping failed, along with a settable
 * severity. The constructors copy line number and position only when a source is given and reports
 * line info; otherwise LineInfo stays false and both numbers stay 0. The class implements
 * IXmlLineInfo itself, so it can be passed on wherever a node position is expected.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace BRINEMEX.IO.Mapping
{
	[Serializable]
    public class MappingException : Exception, IXmlLineInfo
    {
		/// <summary>
		/// XObject implements IXmlLineInfo explicitly, hence the cast before delegating to the
		/// line-info constructor.
		/// </summary>
		public MappingException(XObject source, string message) : this((IXmlLineInfo)source, message)
		{
			
		}
		public MappingException(XObject source, string message, Exception innerException) : this((IXmlLineInfo)source, message, innerException)
		{
			
		}

		public MappingException(IXmlLineInfo source, string message) : base(message)
        {
            if (source?.HasLineInfo() == true)
            {
                LineNumber = source.LineNumber;
                LinePosition = source.LinePosition;
                LineInfo = true;
            }
        }

        public MappingException(IXmlLineInfo source, string message, Exception innerException) : base(message, innerException)
        {
            if (source?.HasLineInfo() ?? false)
            {
                LineNumber = source.LineNumber;
                LinePosition = source.LinePosition;
                LineInfo = true;
            }
        }

        protected MappingException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Adds the position flags, numbers and severity to the serialized data before the base
            // exception's own fields are written.
            info.AddValue("LineInfo", LineInfo);
            info.AddValue("LineNumber", LineNumber);
            info.AddValue("LinePosition", LinePosition);
            info.AddValue("XmlSeverityType", XmlSeverityType);
            base.GetObjectData(info, context);
        }

        public bool LineInfo { get; set; }

        public int LineNumber { get; set; }

        public int LinePosition { get; set; }

        public bool HasLineInfo()
        {
            // Reflects only whether a source with line info was given or LineInfo was set
            // afterwards.
            return LineInfo;
        }

        public XmlSeverityType XmlSeverityType { get; set; }
    }
}
