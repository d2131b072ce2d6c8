/*
 * An XmlReader that delegates every call to the reader on top of a stack. When the outer document
 * contains an XmlDonneesFiscales element whose text content is itself XML, it parses that text and
 * pushes a reader over it, so callers see the embedded elements inline in place of the wrapper.
 * When the embedded reader runs out, it is popped and disposed, and reading continues on the outer
 * reader. Namespace URIs pass through an optional mapper. Close releases every reader on the stack
 * and the optional StreamReader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using BRINEMEX.Infrastructure.Extensions;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN
{
	internal class FENVALINXmlReader : XmlReader
	{
		/// <summary>
		/// Identity by default. The factory methods replace it only when a mapper is given. Only
		/// the NamespaceURI property is mapped, not LookupNamespace or namespaced GetAttribute.
		/// </summary>
		private Func<string, string> NamespaceMapper { get; set; } = uri => uri;

		private FENVALINXmlReader() { }

		public FENVALINXmlReader(Stream stream)
		{
			_Readers.Push(XmlReader.Create(stream));
		}
		public FENVALINXmlReader(Stream stream, bool detectEncodingFromByteOrderMarks)
		{
			// leaveOpen is true, so disposing this StreamReader in Close does not close the
			// caller's stream. UTF-8 is assumed unless a byte order mark overrides it.
			_BaseStreamReader = new StreamReader(stream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks, 1024, true);
			_Readers.Push(XmlReader.Create(_BaseStreamReader));
		}

		public static FENVALINXmlReader CreateFENVALINReader(Stream stream, Func<string, string> nsMapper = null)
		{
			return new FENVALINXmlReader(stream) { NamespaceMapper = nsMapper ?? (uri => uri) };
		}
		public static FENVALINXmlReader CreateFENVALINReader(Stream stream, bool detectEncodingFromByteOrderMarks, Func<string, string> nsMapper = null)
		{
			return new FENVALINXmlReader(stream, detectEncodingFromByteOrderMarks) { NamespaceMapper = nsMapper ?? (uri => uri) };
		}

		private readonly StreamReader _BaseStreamReader;
		/// <summary>
		/// The bottom entry reads the original stream. Each embedded payload being read adds one
		/// level, and payloads nested inside payloads add more.
		/// </summary>
		private readonly Stack<XmlReader> _Readers = new Stack<XmlReader>();
		/// <summary>
		/// Set when a payload reader is dropped: the outer reader already stands on the node after
		/// the wrapper, so the next Read checks that node without reading on.
		/// </summary>
		private bool _Popped;

		private XmlReader Current => _Readers.Peek();
		public override int AttributeCount => Current.AttributeCount;
		public override string BaseURI => Current.BaseURI;
		public override int Depth => Current.Depth;
		public override bool EOF => Current.EOF;
		public override bool IsEmptyElement => Current.IsEmptyElement;
		public override string LocalName => Current.LocalName;
		public override string NamespaceURI => NamespaceMapper.Invoke(Current.NamespaceURI);

		public override XmlNameTable NameTable => Current.NameTable;
		public override XmlNodeType NodeType => Current.NodeType;
		public override string Prefix => Current.Prefix;
		public override ReadState ReadState => Current.ReadState;
		public override string Value => Current.Value;

		public override string GetAttribute(int i) => Current.GetAttribute(i);
		public override string GetAttribute(string name) => Current.GetAttribute(name);
		public override string GetAttribute(string name, string namespaceURI) => Current.GetAttribute(name, namespaceURI);

		public override string LookupNamespace(string prefix) => Current.LookupNamespace(prefix);
		public override bool MoveToAttribute(string name) => Current.MoveToAttribute(name);
		public override bool MoveToAttribute(string name, string ns) => Current.MoveToAttribute(name, ns);
		public override bool MoveToElement() => Current.MoveToElement();
		public override bool MoveToFirstAttribute() => Current.MoveToFirstAttribute();
		public override bool MoveToNextAttribute() => Current.MoveToNextAttribute();

		public override bool Read()
		{
			// After a pop, the outer reader already stands on the node after the wrapper, so that
			// node is checked without reading on.
			if (_Popped || Current.Read())
			{
				_Popped = false;
				// ReadElementContentAsString moves the outer reader past the wrapper's end tag, so
				// the wrapper element itself is never exposed; the node it lands on may be another.
				while (this.NodeType == XmlNodeType.Element && this.LocalName == "XmlDonneesFiscales")
				{
					try
					{
						// Escaped or CDATA XML inside the wrapper arrives here as a plain string.
						// If it is empty or fails to parse, the loop examines whatever node the
						// outer reader landed on.
						string xml = Current.ReadElementContentAsString();
						if (!string.IsNullOrEmpty(xml))
						{
							XmlReader reader = XElement.Parse(xml).CreateReader();
							// Declarations and whitespace are skipped, and the new reader is
							// pushed while positioned on its root element, which becomes the
							// current node.
							while (reader.Read())
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									_Readers.Push(reader);
									return true;
								}
							}
						}
					}
					catch(Exception exn) /* just ignore any buggy attempts for it */
					{
						System.Diagnostics.Trace.WriteLine(exn);
					}
				}
				return true;
			}
			else if (_Readers.Count > 1)
			{
				XmlReader reader = null;
				// The embedded reader is exhausted. Dropping it and recursing lets the outer
				// reader's current node go through the same wrapper check.
				if (_Readers.TryPop(out reader))
				{
					reader.Dispose();
				}
				_Popped = true;
				return Read();
			}
			// Reached only when the bottom reader has no more nodes.
			return false;
		}

		public override bool ReadAttributeValue() => Current.ReadAttributeValue();
		public override void ResolveEntity() => Current.ResolveEntity();

		/// <summary>
		/// This empties the stack, so no property may be read after Close, because Stack.Peek on an
		/// empty stack throws InvalidOperationException.
		/// </summary>
		public override void Close()
		{
			XmlReader reader = null;
			while (_Readers.TryPop(out reader))
			{
				reader.Close();
				reader.Dispose();
			}
			_BaseStreamReader?.Dispose();
		}
	}
}
