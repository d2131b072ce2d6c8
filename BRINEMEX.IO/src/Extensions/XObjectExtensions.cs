/*
 * LINQ to XML helpers for annotation-preserving deep clones, XmlSerializer round trips and node
 * text access. The CloneWithAnnotations overloads recurse into each other. An element rebuilds its
 * attributes and child nodes, and each copy receives the listed annotation types through
 * CopyAnnotations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using BRINEMEX.IO.Tools;

namespace BRINEMEX.IO.Extensions
{
	public static class XObjectExtensions
	{
		public static XNode CloneWithAnnotations(this XNode source, params Type[] annotationTypes)
		{
			XElement element = source as XElement;
			if (element == null)
			{
				// Non-element nodes come back as is. Because they still have a parent, the new
				// XElement copies them, but without their annotations.
				return source;
			}
			return element.CloneWithAnnotations(annotationTypes);
		}

		public static XElement CloneWithAnnotations(this XElement source, params Type[] annotationTypes)
		{
			XElement retVal = null;
			if (source != null)
			{
				retVal = new XElement(source.Name, source.Attributes().Select(att => att.CloneWithAnnotations(annotationTypes)), source.Nodes().Select(node => node.CloneWithAnnotations(annotationTypes)));
				CopyAnnotations(source, retVal, annotationTypes);
			}
			return retVal;
		}

		public static XAttribute CloneWithAnnotations(this XAttribute source, params Type[] annotationTypes)
		{
			XAttribute retVal = null;
			if (source != null)
			{
				retVal = new XAttribute(source);
				CopyAnnotations(source, retVal, annotationTypes);
			}
			return retVal;
		}

		public static void CopyAnnotations(XObject source, XObject destination, params Type[] annotationTypes)
		{
			if (source != null && destination != null && annotationTypes != null && annotationTypes.Any())
			{
				foreach (Type annotationType in annotationTypes)
				{
					// Annotation(Type) yields only the first annotation of that type, and that
					// same instance is attached to the destination.
					var annotation = source.Annotation(annotationType);
					if (annotation != null)
					{
						destination.AddAnnotation(annotation);
					}
				}
			}
		}

		public static XElement ToXElement<T>(this object source, Encoding encoding = null)
		{
			XElement retVal = null;
			using (var ms = new MemoryStream())
			using (TextWriter writer = new StreamWriter(ms, encoding ?? new UTF8Encoding(false)))
			{
				// The writer and the decoding below use the same encoding (UTF-8 by default).
				var serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(writer, source);
				// The bytes are decoded with the writer's encoding and parsed, so typeof(T), not
				// the runtime type of source, decides the XML shape.
				retVal = XElement.Parse(new StreamReader(new MemoryStream(ms.ToArray()), encoding ?? Encoding.UTF8).ReadToEnd());
			}
			return retVal;
		}

		public static T Deserialize<T>(this XElement source)
		{
			T results = default(T);
			var serializer = new XmlSerializer(typeof(T));
			using (var reader = source.CreateReader())
			{
				results = (T)serializer.Deserialize(reader);
			}
			return results;
		}

		/// <summary>
		/// An element's Value joins all its descendant text. Any other node type, or null, throws
		/// NotImplementedException naming the node type.
		/// </summary>
		public static string GetValue(this XObject obj)
		{
			string retVal = null;
			switch (obj)
			{
				case XAttribute attribute:
					retVal = attribute.Value;
					break;
				case XElement element:
					retVal = element.Value;
					break;
				case XText text:
					retVal = text.Value;
					break;
				default:
					throw new NotImplementedException($"{obj?.NodeType}");
			}
			return retVal;
		}

		public static void SetRawValue(this XElement source, object value)
		{
			if (source != null)
			{
				// Only direct text nodes are removed, so CDATA sections and child elements stay,
				// and the new text is appended after them. A null value formats as empty text.
				source.Nodes().Where(n => n.NodeType == XmlNodeType.Text).Remove();
				source.Add(new XRawText($"{value}"));
			}
		}
	}
}
