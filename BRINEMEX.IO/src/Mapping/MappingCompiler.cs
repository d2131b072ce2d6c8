/*
 * Turns a mapping XML element into a CompiledMapping. The element is reloaded with line
 * information and checked against the embedded schema. Every attribute and element is then
 * annotated with objects from the factory, and the root is wrapped and registered in Collection.
 * Schema problems and reused names stop compilation with MappingException.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml;

namespace BRINEMEX.IO.Mapping {
	public class MappingCompiler : IMappingCompiler {
		public MappingCompiler() : this(new MappingFactory()) {
		}

		public MappingCompiler(IMappingFactory factory) : this(factory, new MappingCollection()) {
		}

		public MappingCompiler(IMappingFactory factory, MappingCollection collection) {
			Factory = factory;
			Collection = collection;
		}

		public IMappingFactory Factory { get; }

		public MappingCollection Collection { get; }

		public CompiledMapping Compile(XElement mapping) {
			var context = new MappingContext(Factory.FunctionFactory);

			return Compile(mapping, context);
		}

		public CompiledMapping Compile(XElement mapping, MappingContext context) {
			// Reloading through a reader gives a copy with line info for error positions, so
			// annotations go on the copy, not on the caller's element. Namespace declarations are
			// still read from the original.
			using (var xmlReader = mapping.CreateReader()) {
				var tmp = XElement.Load(xmlReader, LoadOptions.SetLineInfo);
				var source = new XDocument(tmp);

				context.AddNamespaceDeclarations(mapping);

				//Validate using schema...
				XmlSchemaSet schemaSet = MappingCore.GetEmbeddedSchemaSet();
				source.Validate(schemaSet, OnValidate);

				return _Compile(source.Root, context);
			}
		}


		/// <summary>
		/// Skips reloading, namespace registration and schema validation, but still annotates the
		/// element and registers the mapping.
		/// </summary>
		public CompiledMapping CompileInternal(XElement mapping, MappingContext context) {
			return _Compile(mapping, context);
		}	
		/// <summary>
		/// Throws on every validation event, warnings included, so validation stops at the first
		/// one reported.
		/// </summary>
		private static void OnValidate(object sender, ValidationEventArgs e) {
			throw new MappingException(sender as IXmlLineInfo, e.Message) {
				XmlSeverityType = e.Severity
			};
		}

		private CompiledMapping _Compile(XElement source, MappingContext context) {
			_AnnotateElement(source, context);

			var result = new CompiledMapping(source);

			// A named mapping must not share its name with one already in Collection; unnamed
			// mappings are never checked.
			if ((null != result.Name) && Collection.Any(cm => cm.Name == result.Name)) {
				throw new MappingException(source.Attribute(MappingName.name), "Map name already used '" + result.Name + "'");
			}

			Collection.AddMapping(result);
			return result;
		}

		private void _AnnotateAttributes(IEnumerable<XAttribute> attributes, MappingContext context) {
			foreach (var attribute in attributes) {
				_AnnotateAttribute(attribute, context);
			}
		}

		private void _AnnotateAttribute(XAttribute attribute, MappingContext context) {
			var result = Factory.Create(attribute, this, context);

			if (null != result) {
				attribute.AddAnnotation(result);
			}
		}

		private void _AnnotateElements(IEnumerable<XElement> elements, MappingContext context) {
			foreach (var element in elements) {
				_AnnotateElement(element, context);
			}
		}

		/// <summary>
		/// Attributes are annotated before their element, then the children depth-first. Each
		/// factory call receives this compiler and the shared context.
		/// </summary>
		private void _AnnotateElement(XElement element, MappingContext context) {
			_AnnotateAttributes(element.Attributes(), context);

			var result = Factory.Create(element, this, context);

			if (null != result) {
				element.AddAnnotation(result);
			}
			_AnnotateElements(element.Elements(), context);
		}
	}
}
